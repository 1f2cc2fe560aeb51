/*
 * Handles one current compliance limit for a source-and-sample channel: it adds the limit to the
 * basic and advanced settings panels, writes it to the driver, reads it back, and fits its
 * setpoint to the chosen current range. Every method reads or writes attributes held on the shared
 * SourceAndSampleChannel, so changes made here are visible to any other code holding that channel.
 * Query reads the driver at once but defers the attribute write to the BatchedAttributeSetter, so
 * the new value appears only when the batch runs.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class SymmetricAmperageLimitStrategy : IComplianceLimitSymmetryStrategy
    {
        public SymmetricAmperageLimitStrategy(SourceAndSampleChannel sourceAndSampleChannel)
        {
            _sourceAndSampleChannel = sourceAndSampleChannel;
            // A single-entry list that pairs the limit attribute with its label, handed to
            // AddLimitAttributes in tier two.
            _labelForLimitAttributes = new[] { new KeyValuePair<IDoubleAttribute, string>(_sourceAndSampleChannel.AmperageLimit, Strings.AmperageLimit) };
        }

        public void BuildTierOneSettings(ISettingsPanelViewModelAttributeBuilder builder)
        {
            // Tier one shows only the limit value, as an editable numeric entry under the generic
            // label.
            builder.AddItem(
                _sourceAndSampleChannel.AmperageLimit.CreateDoubleViewModelAttribute(
                    builder.AttributeUpdater,
                    builder.Parent,
                    Strings.Limit,
                    NumericTextBoxInteractionModes.Entry));
        }

        public void BuildTierTwoSettings(TierTwoViewModelAttributeBuilder builder, ChannelViewModel channelViewModel)
        {
            // Disposing the group at the end of the using block closes it, so the limit rows and
            // the range rows both sit under the compliance heading.
            using (builder.AddGroup(Strings.Compliance))
            {
                channelViewModel.AddLimitAttributes(
                    builder,
                    _labelForLimitAttributes,
                    _sourceAndSampleChannel.ComplianceLimitSymmetry,
                    _sourceAndSampleChannel.SupportsComplianceLimitSymmetry);

                channelViewModel.AddAutoRangeAttributes(
                    builder,
                    Strings.AmperageLimitRange,
                    _sourceAndSampleChannel.AmperageLimitRange,
                    _sourceAndSampleChannel.AmperageLimitAutorange);
            }
        }

        public void Query(IDriverOperations driverOperations, BatchedAttributeSetter batchedAttributeSetter)
        {
            // The driver is read for whatever source the channel currently names.
            driverOperations.QueryAmperageLimit(_sourceAndSampleChannel.Source.CurrentValue, out double amperageLimit);
            batchedAttributeSetter.AddAction(() =>
            {
                _sourceAndSampleChannel.AmperageLimit.CurrentValue = amperageLimit;
                // Runs after the assignment so it works from the queried value, not the previous
                // one.
                _sourceAndSampleChannel.AmperageLimit.UpdateIntervalBasedOnCurrentValue();
            });
        }

        public void Configure(IDriverOperations driverOperations)
        {
            // Only the limit value is sent here; no range is passed to the driver.
            driverOperations.ConfigureAmperageLimit(
                _sourceAndSampleChannel.Source.CurrentValue,
                _sourceAndSampleChannel.AmperageLimit.CurrentValue);
        }

        public void UpdateSetpoint(ISourceCapabilities sourceCapabilities)
        {
            // The false flag is the same one the pulse strategies pass for their bias limit, while
            // they pass true for the pulse limit.
            List<Range> supportedAmperageRanges = _sourceAndSampleChannel.GetSupportedRanges(sourceCapabilities.AmperageLimitRanges.Cast<Range>(), false).ToList();

            // With autorange on, a range is built from all supported ranges; with it off, the
            // range named by the AmperageLimitRange attribute is looked up in the same list.
            IRange selectedRange = (_sourceAndSampleChannel.AmperageLimitAutorange.CurrentValue)
                ? _sourceAndSampleChannel.CreateAutorange(supportedAmperageRanges)
                : _sourceAndSampleChannel.GetSelectedRangeForAttribute(supportedAmperageRanges, _sourceAndSampleChannel.AmperageLimitRange);

            // The autorange flag is passed again so the setpoint update knows which of the two
            // kinds of range it received.
            _sourceAndSampleChannel.UpdateSetpointBasedOnRange(
                _sourceAndSampleChannel.AmperageLimit,
                selectedRange,
                _sourceAndSampleChannel.AmperageLimitAutorange.CurrentValue,
                supportedAmperageRanges);
        }

        private readonly SourceAndSampleChannel _sourceAndSampleChannel;
        private readonly IEnumerable<KeyValuePair<IDoubleAttribute, string>> _labelForLimitAttributes;
    }
}
