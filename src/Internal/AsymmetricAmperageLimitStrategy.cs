/*
 * Implements compliance limit behavior for the asymmetric case, where a channel has separate low
 * and high amperage limits instead of one. It builds the settings UI, with a read-only summary in
 * tier one and a compliance group holding both limits and the range controls in tier two. It also
 * reads and writes the two limits through the driver and recomputes their setpoints from the
 * chosen limit range. Query reads the driver at once but defers the attribute writes to a batched
 * setter.
 */
using NationalInstruments.Core;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Implements the behavior for when compliance limit symmetry is set to asymmetric.
    /// </summary>
    internal sealed class AsymmetricAmperageLimitStrategy : IComplianceLimitSymmetryStrategy
    {
        #region Fields

        private readonly SourceAndSampleChannel _sourceAndSampleChannel;

        /// <summary>
        /// Fixed attribute-and-label pairs, low first, passed to the channel view model to build
        /// the two limit controls.
        /// </summary>
        private readonly IEnumerable<KeyValuePair<IDoubleAttribute, string>> _labelForLimitAttributes;

        #endregion

        #region Constructors

        public AsymmetricAmperageLimitStrategy(SourceAndSampleChannel sourceAndSampleChannel)
        {
            _sourceAndSampleChannel = sourceAndSampleChannel;
            _labelForLimitAttributes = new KeyValuePair<IDoubleAttribute, string>[]
            {
            new KeyValuePair<IDoubleAttribute, string>(_sourceAndSampleChannel.AmperageLimitLow, Strings.AmperageLimitLow),
            new KeyValuePair<IDoubleAttribute, string>(_sourceAndSampleChannel.AmperageLimitHigh, Strings.AmperageLimitHigh)
            };
        }

        #endregion

        #region Methods

        public void BuildTierOneSettings(ISettingsPanelViewModelAttributeBuilder builder)
        {
            // Tier one shows only the combined asymmetric limits text, as a read-only label.
            builder.AddItem(_sourceAndSampleChannel.AsymmetricLimitsAttribute.CreateReadOnlyStringViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.Limit, StringControlType.Label, ViewModelAttributeOptions.None));
        }

        public void BuildTierTwoSettings(TierTwoViewModelAttributeBuilder builder, ChannelViewModel channelViewModel)
        {
            using (builder.AddGroup(Strings.Compliance))
            {
                // Limits and autorange controls share one compliance group, and the symmetry
                // attributes are passed along with the limits.
                channelViewModel.AddLimitAttributes(builder, _labelForLimitAttributes, _sourceAndSampleChannel.ComplianceLimitSymmetry, _sourceAndSampleChannel.SupportsComplianceLimitSymmetry);
                channelViewModel.AddAutoRangeAttributes(builder, Strings.AmperageLimitRange, _sourceAndSampleChannel.AmperageLimitRange, _sourceAndSampleChannel.AmperageLimitAutorange);
            }
        }

        public void Query(IDriverOperations driverOperations, BatchedAttributeSetter batchedAttributeSetter)
        {
            string source = _sourceAndSampleChannel.Source.CurrentValue;
            driverOperations.QueryAmperageLimitLow(source, out var amperageLimitLow);
            driverOperations.QueryAmperageLimitHigh(source, out var amperageLimitHigh);
            // The values read above are applied later as one batched action. After both are
            // stored, each limit's interval is recomputed from its new value and the combined
            // asymmetric text is rebuilt from the pair.
            batchedAttributeSetter.AddAction(delegate
            {
                _sourceAndSampleChannel.AmperageLimitLow.CurrentValue = amperageLimitLow;
                _sourceAndSampleChannel.AmperageLimitHigh.CurrentValue = amperageLimitHigh;
                _sourceAndSampleChannel.AmperageLimitLow.UpdateIntervalBasedOnCurrentValue();
                _sourceAndSampleChannel.AmperageLimitHigh.UpdateIntervalBasedOnCurrentValue();
                _sourceAndSampleChannel.UpdateAsymmetricLimitsAttribute(_sourceAndSampleChannel.AmperageLimitLow, _sourceAndSampleChannel.AmperageLimitHigh);
            }, true);
        }

        public void Configure(IDriverOperations driverOperations)
        {
            string source = _sourceAndSampleChannel.Source.CurrentValue;
            // Writes low then high from their current values, with no coercion applied here.
            driverOperations.ConfigureAmperageLimitLow(source, _sourceAndSampleChannel.AmperageLimitLow.CurrentValue);
            driverOperations.ConfigureAmperageLimitHigh(source, _sourceAndSampleChannel.AmperageLimitHigh.CurrentValue);
        }

        public void UpdateSetpoint(ISourceCapabilities sourceCapabilities)
        {
            // Pulsing-only ranges are left out; autorange selects from this same list.
            List<Range> supportedRanges = _sourceAndSampleChannel.GetSupportedRanges(sourceCapabilities.AmperageLimitRanges.Cast<Range>(), false).ToList();
            // With autorange on, a range is created from the supported list; otherwise the range
            // matching the selected range attribute is used.
            Range range = (Range)RangeFactory.DuplicateRange(_sourceAndSampleChannel.AmperageLimitAutorange.CurrentValue ? _sourceAndSampleChannel.CreateAutorange(supportedRanges) : _sourceAndSampleChannel.GetSelectedRangeForAttribute(supportedRanges, _sourceAndSampleChannel.AmperageLimitRange));
            // The same range object serves both limits: as unipolar positive when setting the high
            // limit, then as unipolar negative when setting the low limit.
            range.RangeType = RangeType.UnipolarPositive;
            _sourceAndSampleChannel.UpdateSetpointBasedOnRange(_sourceAndSampleChannel.AmperageLimitHigh, range, _sourceAndSampleChannel.AmperageLimitAutorange.CurrentValue, supportedRanges);
            range.RangeType = RangeType.UnipolarNegative;
            _sourceAndSampleChannel.UpdateSetpointBasedOnRange(_sourceAndSampleChannel.AmperageLimitLow, range, _sourceAndSampleChannel.AmperageLimitAutorange.CurrentValue, supportedRanges);
        }
        #endregion
    }
}
