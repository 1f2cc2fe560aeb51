/*
 * Handles the paired pulse and pulse-bias voltage limits of a channel, together with their shared
 * range. The three attributes live on the PulseCurrentStrategy, while the source identity and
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
    internal sealed class SymmetricPulseVoltageLimitStrategy : IComplianceLimitSymmetryStrategy
    {
        public SymmetricPulseVoltageLimitStrategy(
            SourceAndSampleChannel sourceAndSampleChannel, 
            PulseCurrentStrategy pulseCurrentStrategy)
        {
            _sourceAndSampleChannel = sourceAndSampleChannel;
            _pulseCurrentStrategy = pulseCurrentStrategy;
            // Pulse first, then bias; AddLimitAttributes receives the pairs in this order.
            _labelForLimitAttributes = new[]
            {
                new KeyValuePair<IDoubleAttribute, string>(_pulseCurrentStrategy.PulseVoltageLimit, Strings.PulseVoltageLimit),
                new KeyValuePair<IDoubleAttribute, string>(_pulseCurrentStrategy.PulseBiasVoltageLimit, Strings.PulseBiasVoltageLimit),
            };
        }

        public void BuildTierOneSettings(ISettingsPanelViewModelAttributeBuilder builder)
        {
            // Only the pulse limit appears in tier one; the bias limit is reachable only in tier
            // two.
            builder.AddItem(
                _pulseCurrentStrategy.PulseVoltageLimit.CreateDoubleViewModelAttribute(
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

                // The range is an enum combo box, with no autorange row, unlike the non-pulse
                // voltage strategy.
                builder.AddItem(
                    _pulseCurrentStrategy.PulseVoltageLimitRange.CreateEnumViewModelAttribute(
                        builder.AttributeUpdater,
                        builder.Parent,
                        Strings.PulseVoltageLimitRange,
                        EnumControlType.ComboBox));
            }
        }

        public void Configure(IDriverOperations driverOperations)
        {
            // The driver arguments run bias, pulse, range, the reverse of the label order above;
            // keep this order when editing.
            driverOperations.ConfigureSymmetricPulseVoltageLimits(
                _sourceAndSampleChannel.SourceIdInfo.Source,
                _pulseCurrentStrategy.PulseBiasVoltageLimit.CurrentValue,
                _pulseCurrentStrategy.PulseVoltageLimit.CurrentValue,
                _pulseCurrentStrategy.PulseVoltageLimitRange.CurrentValue);
        }

        public void Query(IDriverOperations driverOperations, BatchedAttributeSetter batchedAttributeSetter)
        {
            // The out values come back in the same bias, pulse, range order that Configure uses.
            driverOperations.QuerySymmetricPulseVoltageLimits(
                _sourceAndSampleChannel.SourceIdInfo.Source,
                out double pulseBiasVoltageLimit,
                out double pulseVoltageLimit,
                out double pulseVoltageLimitRange);

            batchedAttributeSetter.AddAction(() =>
            {
                // The range is set before UpdateSetpoint so that the setpoints are fitted against
                // the queried range, not the old one.
                _pulseCurrentStrategy.PulseVoltageLimitRange.CurrentValue = pulseVoltageLimitRange;
                // The cast expects the capabilities for this source to implement
                // ISourceCapabilities; otherwise it throws InvalidCastException inside the batched
                // action.
                UpdateSetpoint((ISourceCapabilities)_sourceAndSampleChannel.DeviceCapabilities.CapabilitiesForSource(_sourceAndSampleChannel.SourceIdInfo));
                // The queried limits are assigned after UpdateSetpoint, so they replace any
                // setpoint it adjusted.
                _pulseCurrentStrategy.PulseVoltageLimit.CurrentValue = pulseVoltageLimit;
                _pulseCurrentStrategy.PulseBiasVoltageLimit.CurrentValue = pulseBiasVoltageLimit;

                _pulseCurrentStrategy.PulseVoltageLimit.UpdateIntervalBasedOnCurrentValue();
                _pulseCurrentStrategy.PulseBiasVoltageLimit.UpdateIntervalBasedOnCurrentValue();
            });
        }

        public void UpdateSetpoint(ISourceCapabilities sourceCapabilities)
        {
            // Each limit is fitted independently, but both are looked up through the same
            // PulseVoltageLimitRange attribute.
            UpdateSetpointForPulseLimitAttribute(sourceCapabilities);
            UpdateSetpointForBiasLimitAttribute(sourceCapabilities);
        }

        private void UpdateSetpointForPulseLimitAttribute(ISourceCapabilities sourceCapabilities)
        {
            // Voltage ranges come from the static Channel.GetSupportedRanges with
            // GangingConfiguration.X1, not from the channel instance as the current strategies do;
            // true selects the pulse list.
            List<Range> supportedPulseRanges = Channel.GetSupportedRanges(sourceCapabilities.VoltageLimitRanges.Cast<Range>(), true, GangingConfiguration.X1).ToList();
            IRange selectedRange = _sourceAndSampleChannel.GetSelectedRangeForAttribute(
                supportedPulseRanges,
                _pulseCurrentStrategy.PulseVoltageLimitRange);

            // Autorange is always false here, since pulse limits offer no autorange setting.
            _sourceAndSampleChannel.UpdateSetpointBasedOnRange(
                _pulseCurrentStrategy.PulseVoltageLimit,
                selectedRange,
                false,
                supportedPulseRanges);
        }

        private void UpdateSetpointForBiasLimitAttribute(ISourceCapabilities sourceCapabilities)
        {
            // The bias limit uses the false-flag list but is still matched against
            // PulseVoltageLimitRange, so the same range value is looked up in a different list
            // than for the pulse limit.
            List<Range> supportedBiasRanges = Channel.GetSupportedRanges(sourceCapabilities.VoltageLimitRanges.Cast<Range>(), false, GangingConfiguration.X1).ToList();
            IRange selectedRange = _sourceAndSampleChannel.GetSelectedRangeForAttribute(
                supportedBiasRanges,
                _pulseCurrentStrategy.PulseVoltageLimitRange);

            _sourceAndSampleChannel.UpdateSetpointBasedOnRange(
                _pulseCurrentStrategy.PulseBiasVoltageLimit,
                selectedRange,
                false,
                supportedBiasRanges);
        }

        private readonly SourceAndSampleChannel _sourceAndSampleChannel;
        private readonly IEnumerable<KeyValuePair<IDoubleAttribute, string>> _labelForLimitAttributes;
        private readonly PulseCurrentStrategy _pulseCurrentStrategy;
    }
}
