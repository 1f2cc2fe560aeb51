using System;
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Pairs a compliance name with the boolean array attribute that holds one compliance flag per
    /// sweep point. It is the sweep counterpart of <see cref="ComplianceConfiguration"/>, which
    /// tracks compliance over time instead.
    /// </summary>
    internal sealed class SweepComplianceConfiguration
    {
        private SweepComplianceConfiguration(string name, IArrayAttribute<bool> compliance)
        {
            Name = name;
            Compliance = compliance;
        }

        public string Name { get; }

        /// <summary>
        /// One flag per acquired sweep point, in acquisition order; read-only to the user and
        /// filled as data is collected.
        /// </summary>
        public IArrayAttribute<bool> Compliance { get; }

        /// <summary>
        /// Creates a configuration whose flag array starts empty.
        /// </summary>
        /// <param name="name">The display name of the compliance.</param>
        /// <param name="helpIdentifier">The help identifier of the flag array.</param>
        public static SweepComplianceConfiguration Create(string name, string helpIdentifier)
        {
            var compliance = AttributeFactory.CreateArrayAttribute<bool>(
                AttributeAccessBehavior.AlwaysReadOnly,
                UpdateBehavior.DataCollection,
                new HelpSource(helpIdentifier),
                Array.Empty<bool>());
            return new SweepComplianceConfiguration(name, compliance);
        }

        /// <summary>
        /// Drops every flag, so the next sweep starts from an empty array.
        /// </summary>
        public void Clear()
        {
            Compliance.CurrentValue = Array.Empty<bool>();
        }

        public IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            return new List<IAttribute>
            {
                Compliance
            };
        }
    }
}
