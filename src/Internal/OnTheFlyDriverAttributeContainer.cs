/*
 * Pairs a master driver attribute with its dependent attributes for one owning channel. Configure
 * writes only the master to the driver. Query reads the master first and then each dependent in
 * order, all while holding a lock on the instrument memento. The static NoneToRegister and
 * NoneToUnregister properties each hand out one shared instance for callers that have nothing to
 * register.
 */
using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    public sealed class OnTheFlyDriverAttributeContainer : IOnTheFlyDriverAttributeContainer
    {
        #region Constructor

        public OnTheFlyDriverAttributeContainer(
            IChannel channel,
            IDriverAttribute masterAttribute,
            IEnumerable<IDriverAttribute> dependentAttributes)
        {
            MasterAttribute = masterAttribute;
            DependantAttributes = dependentAttributes;
            OwningChannel = channel;
        }

        #endregion

        #region Public Properties

        public static IDictionary<IAttribute, IOnTheFlyDriverAttributeContainer> NoneToRegister
        {
            get
            {
                return _noAttributesToRegister;
            }
        }

        public static IEnumerable<IAttribute> NoneToUnregister
        {
            get
            {
                return _noAttributesToUnregister;
            }
        }

        public IChannel OwningChannel { get; private set; }

        #endregion

        #region Internal Properties

        internal IDriverAttribute MasterAttribute { get; private set; }

        internal IEnumerable<IDriverAttribute> DependantAttributes { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Dependents are only queried, never configured, here. instrumentMemento is unused and no
        /// lock is taken on this path.
        /// </summary>
        public void ConfigureDriverAttributes(IDriverOperations driverOperations, IInstrumentMemento instrumentMemento)
        {
            MasterAttribute.Configure(driverOperations, new BaseChannelParameters(OwningChannel));
        }

        public void QueryDriverAttributes(IDriverOperations driverOperations, IInstrumentMemento instrumentMemento)
        {
            IChannelParameters channelParameters = new BaseChannelParameters(OwningChannel);
            // Locking the memento stops any other code that locks the same memento from running
            // while the master and then the dependents are read.
            lock (instrumentMemento)
            {
                MasterAttribute.Query(driverOperations, channelParameters);
                foreach (IDriverAttribute dependentAttribute in DependantAttributes)
                {
                    dependentAttribute.Query(driverOperations, channelParameters);
                }
            }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Created once and returned by NoneToRegister to every caller.
        /// </summary>
        private static readonly IDictionary<IAttribute, IOnTheFlyDriverAttributeContainer> _noAttributesToRegister =
            new Dictionary<IAttribute, IOnTheFlyDriverAttributeContainer>();

        private static readonly IEnumerable<IAttribute> _noAttributesToUnregister = Enumerable.Empty<IAttribute>();

        #endregion
    }
}
