/*
 * Handles one voltage compliance limit for a source-and-sample channel: it adds the limit to the
 * basic and advanced settings panels, writes it to the driver, reads it back, and fits its
 * setpoint to the chosen voltage range. Every method reads or writes attributes held on the shared
 * SourceAndSampleChannel. Query reads the driver at once but defers the attribute write to the
 * BatchedAttributeSetter, so the new value appears only when the batch runs.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class SymmetricVoltageLimitStrategy : IComplianceLimitSymmetryStrategy
    {
        public SymmetricVoltageLimitStrategy(SourceAndSampleChannel sourceAndSampleChannel)
        {
            _sourceAndSampleChannel = sourceAndSampleChannel;
            // A single-entry list that pairs the limit attribute with its label, handed to
            // AddLimitAttributes in tier two.
            _labelForLimitAttributes = new[] { new KeyValuePair<IDoubleAttribute, string>(_sourceAndSampleChannel.VoltageLimit, Strings.VoltageLimit) };
        }

        public void BuildTierOneSettings(ISettingsPanelViewModelAttributeBuilder builder)
        {
            // Tier one shows only the limit value, as an editable numeric entry under the generic
            // label.
            builder.AddItem(
                _sourceAndSampleChannel.VoltageLimit.CreateDoubleViewModelAttribute(
                    builder.AttributeUpdater,
                    builder.Parent,
                    Strings.Limit,
                    NumericTextBoxInteractionModes.Entry));
        }

        public void BuildTierTwoSettings(TierTwoViewModelAttributeBuilder builder, ChannelViewModel channelViewModel)
        {
            // The using block closes the compliance group, so the limit rows and the range rows
            // both sit inside it.
            using (builder.AddGroup(Strings.Compliance))
            {
                channelViewModel.AddLimitAttributes(
                    builder,
                    _labelForLimitAttributes,
                    _sourceAndSampleChannel.ComplianceLimitSymmetry,
                    _sourceAndSampleChannel.SupportsComplianceLimitSymmetry);

                channelViewModel.AddAutoRangeAttributes(
                    builder,
                    Strings.VoltageLimitRange,
                    _sourceAndSampleChannel.VoltageLimitRange,
                    _sourceAndSampleChannel.VoltageLimitAutorange);
            }
        }

        public void Configure(IDriverOperations driverOperations)
        {
            // Only the limit value is sent to the driver; no range is passed.
            driverOperations.ConfigureVoltageLimit(
                _sourceAndSampleChannel.Source.CurrentValue,
                _sourceAndSampleChannel.VoltageLimit.CurrentValue);
        }

        public void Query(IDriverOperations driverOperations, BatchedAttributeSetter batchedAttributeSetter)
        {
            driverOperations.QueryVoltageLimit(_sourceAndSampleChannel.Source.CurrentValue, out double voltageLimit);
            batchedAttributeSetter.AddAction(() =>
            {
                // The assignment happens when the batch runs; the driver read above has already
                // finished.
                _sourceAndSampleChannel.VoltageLimit.CurrentValue = voltageLimit;
                // Runs after the assignment so it works from the queried value.
                _sourceAndSampleChannel.VoltageLimit.UpdateIntervalBasedOnCurrentValue();
            });
        }

        public void UpdateSetpoint(ISourceCapabilities sourceCapabilities)
        {
            // Unlike the current strategy, the ranges come from the static
            // Channel.GetSupportedRanges with GangingConfiguration.X1 rather than from the channel
            // instance.
            List<Range> supportedVoltageRanges = Channel.GetSupportedRanges(sourceCapabilities.VoltageLimitRanges.Cast<Range>(), false, GangingConfiguration.X1).ToList();

            // With autorange on, a range is built from all supported ranges; with it off, the
            // range named by VoltageLimitRange is looked up in the same list.
            IRange selectedRange = (_sourceAndSampleChannel.VoltageLimitAutorange.CurrentValue)
                ? _sourceAndSampleChannel.CreateAutorange(supportedVoltageRanges)
                : _sourceAndSampleChannel.GetSelectedRangeForAttribute(supportedVoltageRanges, _sourceAndSampleChannel.VoltageLimitRange);

            _sourceAndSampleChannel.UpdateSetpointBasedOnRange(
                _sourceAndSampleChannel.VoltageLimit,
                selectedRange,
                _sourceAndSampleChannel.VoltageLimitAutorange.CurrentValue,
                supportedVoltageRanges);
        }

        private readonly SourceAndSampleChannel _sourceAndSampleChannel;
        private readonly IEnumerable<KeyValuePair<IDoubleAttribute, string>> _labelForLimitAttributes;
    }
}
