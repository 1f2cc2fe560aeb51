/*
 * Holds the measured results for an SMU sweep channel: a point collection and a compliance
 * configuration. ClearMeasurements empties both. CollectSynchronizedAttributes hands the point
 * collection and the compliance attributes to callers as one list.
 */
using System.Collections.Generic;
using NationalInstruments.Core;
using NationalInstruments.Controls;
using Vps=NationalInstruments.InstrumentFramework.Vps ;
using NationalInstruments.InstrumentFramework.Resources;
using NationalInstruments.InstrumentFramework.Vps.Resources;
using NationalInstruments.InstrumentFramework.Internal;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class SmuSweepMeasurementStrategy
    {
        public SmuSweepMeasurementStrategy(SweepChannel sweepChannel)
        {
            // The point collection is always read-only, updates as collected data, and starts from
            // an empty PointCollection.
            SmuSweepPointCollection = AttributeFactory.CreatePointCollectionAttribute(AttributeAccessBehavior.AlwaysReadOnly, UpdateBehavior.DataCollection, new HelpSource("Vps.SweepChannel.AmperageWaveform"), new PointCollection());
            InCompliance = SweepComplianceConfiguration.Create(Vps.Resources.Strings.Compliance, "Vps.SweepChannel.InComplianceArray");
        }
        public IPointCollectionAttribute SmuSweepPointCollection { get; }

        public SweepComplianceConfiguration InCompliance { get; }

        public void ClearMeasurements()
        {
            SmuSweepPointCollection.Clear();
            InCompliance.Clear();
        }

        public IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            List<IAttribute> attributeList = new List<IAttribute>()
            {
                SmuSweepPointCollection
            };
            // The list keeps a fixed order: the point collection first, then every attribute the
            // compliance configuration reports.
            attributeList.AddRange(InCompliance.CollectSynchronizedAttributes());

            return attributeList;
        }
    }
}
