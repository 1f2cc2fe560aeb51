/*
 * Handles the paired pulse and pulse-bias current limits of a channel, together with their shared
 * range. The three attributes live on the PulseVoltageStrategy, while the source identity and
 * device capabilities come from the SourceAndSampleChannel. Tier one shows only the pulse limit;
 * tier two shows both limits and a range combo box, with no autorange option. Configure and Query
 * each move bias, pulse and range to or from the driver in a single call. The deferred Query
 * action writes the range first, re-fits both setpoints against it, and only then assigns the
 * queried limits.
 */
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class SymmetricPulseAmperageLimitStrategy : IComplianceLimitSymmetryStrategy
    {
        public SymmetricPulseAmperageLimitStrategy(
            SourceAndSampleChannel sourceAndSampleChannel,
            PulseVoltageStrategy pulseVoltageStrategy)
        {
            _sourceAndSampleChannel = sourceAndSampleChannel;
            _pulseVoltageStrategy = pulseVoltageStrategy;
            // Pulse first, then bias; AddLimitAttributes receives the pairs in this order.
            _labelForLimitAttributes = new[]
            {
                new KeyValuePair<IDoubleAttribute, string>(_pulseVoltageStrategy.PulseAmperageLimit, Strings.PulseCurrentLimit),
                new KeyValuePair<IDoubleAttribute, string>(_pulseVoltageStrategy.PulseBiasAmperageLimit, Strings.PulseBiasCurrentLimit),
            };
        }

        public void BuildTierOneSettings(ISettingsPanelViewModelAttributeBuilder builder)
        {
            // Only the pulse limit appears in tier one; the bias limit is reachable only in tier
            // two.
            builder.AddItem(
                _pulseVoltageStrategy.PulseAmperageLimit.CreateDoubleViewModelAttribute(
                    builder.AttributeUpdater,
                    builder.Parent,
                    Strings.PulseLimit,
                    NumericTextBoxInteractionModes.Entry));
        }

        public void BuildTierTwoSettings(TierTwoViewModelAttributeBuilder builder, ChannelViewModel channelViewModel)
        {
            using (builder.AddGroup(Strings.Compliance))
            {
                channelViewModel.AddLimitAttributes(
                    builder,
                    _labelForLimitAttributes,
                    _sourceAndSampleChannel.ComplianceLimitSymmetry,
                    _sourceAndSampleChannel.SupportsComplianceLimitSymmetry);

                // The range is a plain enum combo box, unlike the non-pulse strategies, which add
                // autorange rows through AddAutoRangeAttributes.
                builder.AddItem(
                    _pulseVoltageStrategy.PulseAmperageLimitRange.CreateEnumViewModelAttribute(
                        builder.AttributeUpdater,
                        builder.Parent,
                        Strings.PulseCurrentLimitRange,
                        EnumControlType.ComboBox));
            }
        }

        public void Configure(IDriverOperations driverOperations)
        {
            // The driver arguments run bias, pulse, range, the reverse of the label order above;
            // keep this order when editing.
            driverOperations.ConfigureSymmetricPulseAmperageLimits(
                _sourceAndSampleChannel.SourceIdInfo.Source,
                _pulseVoltageStrategy.PulseBiasAmperageLimit.CurrentValue,
                _pulseVoltageStrategy.PulseAmperageLimit.CurrentValue,
                _pulseVoltageStrategy.PulseAmperageLimitRange.CurrentValue);
        }

        public void Query(IDriverOperations driverOperations, BatchedAttributeSetter batchedAttributeSetter)
        {
            // The out values come back in the same bias, pulse, range order that Configure uses.
            driverOperations.QuerySymmetricPulseAmperageLimits(
                _sourceAndSampleChannel.SourceIdInfo.Source,
                out double pulseBiasAmperageLimit,
                out double pulseAmperageLimit,
                out double pulseAmperageLimitRange);

            batchedAttributeSetter.AddAction(() =>
            {
                // The range is set before UpdateSetpoint so that the setpoints are fitted against
                // the queried range, not the old one.
                _pulseVoltageStrategy.PulseAmperageLimitRange.CurrentValue = pulseAmperageLimitRange;
                // The cast expects the capabilities for this source to implement
                // ISourceCapabilities; otherwise it throws InvalidCastException inside the batched
                // action.
                UpdateSetpoint((ISourceCapabilities)_sourceAndSampleChannel.DeviceCapabilities.CapabilitiesForSource(_sourceAndSampleChannel.SourceIdInfo));
                // The queried limits are assigned after UpdateSetpoint, so they replace any
                // setpoint it adjusted.
                _pulseVoltageStrategy.PulseAmperageLimit.CurrentValue = pulseAmperageLimit;
                _pulseVoltageStrategy.PulseBiasAmperageLimit.CurrentValue = pulseBiasAmperageLimit;

                _pulseVoltageStrategy.PulseAmperageLimit.UpdateIntervalBasedOnCurrentValue();
                _pulseVoltageStrategy.PulseBiasAmperageLimit.UpdateIntervalBasedOnCurrentValue();
            });
        }

        public void UpdateSetpoint(ISourceCapabilities sourceCapabilities)
        {
            // Each limit is fitted independently, but both are looked up through the same
            // PulseAmperageLimitRange attribute.
            UpdateSetpointForPulseLimitAttribute(sourceCapabilities);
            UpdateSetpointForBiasLimitAttribute(sourceCapabilities);
        }

        private void UpdateSetpointForPulseLimitAttribute(ISourceCapabilities sourceCapabilities)
        {
            // The true flag selects the list used for the pulse limit; the bias helper below
            // passes false.
            List<Range> supportedPulseRanges = _sourceAndSampleChannel.GetSupportedRanges(sourceCapabilities.AmperageLimitRanges.Cast<Range>(), true).ToList();
            IRange selectedRange = _sourceAndSampleChannel.GetSelectedRangeForAttribute(
                supportedPulseRanges,
                _pulseVoltageStrategy.PulseAmperageLimitRange);

            // Autorange is always false here, since pulse limits offer no autorange setting.
            _sourceAndSampleChannel.UpdateSetpointBasedOnRange(
                _pulseVoltageStrategy.PulseAmperageLimit,
                selectedRange,
                false,
                supportedPulseRanges);
        }

        private void UpdateSetpointForBiasLimitAttribute(ISourceCapabilities sourceCapabilities)
        {
            // The bias limit uses the false-flag list but is still matched against
            // PulseAmperageLimitRange, so the same range value is looked up in a different list
            // than for the pulse limit.
            List<Range> supportedBiasRanges = _sourceAndSampleChannel.GetSupportedRanges(sourceCapabilities.AmperageLimitRanges.Cast<Range>(), false).ToList();
            IRange selectedRange = _sourceAndSampleChannel.GetSelectedRangeForAttribute(
                supportedBiasRanges,
                _pulseVoltageStrategy.PulseAmperageLimitRange);

            _sourceAndSampleChannel.UpdateSetpointBasedOnRange(
                _pulseVoltageStrategy.PulseBiasAmperageLimit,
                selectedRange,
                false,
                supportedBiasRanges);
        }

        private readonly SourceAndSampleChannel _sourceAndSampleChannel;
        private readonly IEnumerable<KeyValuePair<IDoubleAttribute, string>> _labelForLimitAttributes;
        private readonly PulseVoltageStrategy _pulseVoltageStrategy;
    }
}
