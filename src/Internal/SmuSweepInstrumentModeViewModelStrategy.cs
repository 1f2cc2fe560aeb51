/*
 * Builds the settings-panel attributes for an SMU channel in sweep mode. Each build reads the
 * channel's operating mode as it runs. In constant voltage or constant current it adds the
 * matching start, stop, limit, range and compliance items; any other mode gets only the shared
 * items. Readback display view models come from delegates given at construction, so a view model
 * is fetched when a panel is built rather than held. The notification, host-information and
 * command-source hooks do nothing in this class.
 */
using System;
using System.Collections.Generic;
using NationalInstruments.Controls;
using NationalInstruments.Core;
using NationalInstruments.Shell;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class SmuSweepInstrumentModeViewModelStrategy : ISweepInstrumentModeViewModelStrategy
    {
        private readonly SweepChannel _sweepChannel;
        private readonly IInstrumentViewModel _instrumentViewModel;

        /// <summary>
        /// Delegates rather than instances: each tier-one build and each tier-two non-scrollable
        /// list uses whatever the delegate returns at that moment.
        /// </summary>
        private readonly Func<ReadbackDisplayViewModel> _getTierOneReadbackDisplayViewModel;
        private readonly Func<ReadbackDisplayViewModel> _getTierTwoReadbackDisplayViewModel;

        public SmuSweepInstrumentModeViewModelStrategy(
            SweepChannel sweepChannel,
            IInstrumentViewModel instrumentViewModel,
            Func<ReadbackDisplayViewModel> getTierOneReadbackDisplayViewModel,
            Func<ReadbackDisplayViewModel> getTierTwoReadbackDisplayViewModel)
        {
            _sweepChannel = sweepChannel;
            _instrumentViewModel = instrumentViewModel;

            _getTierOneReadbackDisplayViewModel = getTierOneReadbackDisplayViewModel;
            _getTierTwoReadbackDisplayViewModel = getTierTwoReadbackDisplayViewModel;
        }

        public void BuildTierOneSettings(ISettingsPanelViewModelAttributeBuilder builder)
        {
            using (builder.AddRow())
            {
                // A voltage sweep uses the voltage start and stop attributes and a current sweep
                // uses the amperage ones. Any other mode adds no level items, but Points below is
                // still added.
                if (_sweepChannel.OperatingMode.CurrentValue == OperatingMode.ConstantVoltage)
                {
                    builder.AddItem(_sweepChannel.VoltageSweepStart.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.StartLevel, NumericTextBoxInteractionModes.Value));
                    builder.AddItem(_sweepChannel.VoltageSweepStop.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.StopLevel, NumericTextBoxInteractionModes.Value));
                }
                else if (_sweepChannel.OperatingMode.CurrentValue == OperatingMode.ConstantCurrent)
                {
                    builder.AddItem(_sweepChannel.AmperageSweepStart.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.StartLevel, NumericTextBoxInteractionModes.Value));
                    builder.AddItem(_sweepChannel.AmperageSweepStop.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.StopLevel, NumericTextBoxInteractionModes.Value));
                }

                // Points sits outside the mode branch, so it appears in the first row for every
                // operating mode.
                builder.AddItem(_sweepChannel.NumberOfSweepPoints.CreateIntegerViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.Points));
            }

            using (builder.AddRow())
            {
                // The limit shown is the quantity not being swept: a voltage sweep limits current,
                // and a current sweep limits voltage. The voltage limit appears only if the
                // current-source capabilities report support for voltage limits.
                if (_sweepChannel.OperatingMode.CurrentValue == OperatingMode.ConstantVoltage)
                {
                    builder.AddItem(_sweepChannel.AmperageLimit.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.AmperageLimit, NumericTextBoxInteractionModes.Value));
                }
                else if (_sweepChannel.OperatingMode.CurrentValue == OperatingMode.ConstantCurrent &&
                    _sweepChannel.CapabilitiesForCurrentSource.SupportsVoltageLimits)
                {
                    builder.AddItem(_sweepChannel.VoltageLimit.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.VoltageLimit, NumericTextBoxInteractionModes.Value));
                }

                // Sense mode is added after the limit in every mode, so this row is never empty.
                builder.AddItem(_sweepChannel.SenseMode.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.SenseMode));
            }

            // Tier 1 Readback
            using (builder.AddRow())
            {
                // The tier-one readback is marked as hosted in tier one; the tier-two list built
                // in CreateNonScrollableAttributeListCreatorDelegateForTierTwo sets this to false
                // for the same factory type.
                builder.AddCustomItem(new ReadbackDisplayViewFactory()
                {
                    ViewModel = _getTierOneReadbackDisplayViewModel(),
                    ChannelFunction = ChannelFunction.Sweep,
                    IsHostedInTierOne = true,
                });
            }
        }

        /// <summary>
        /// Tier two repeats the level and points items from tier one and adds level range, sense
        /// mode, cable type and compliance. The sweepChannelViewModel helpers add their attributes
        /// straight into the same builder, in between the direct AddItem calls.
        /// </summary>
        public void BuildTierTwoSettings(TierTwoViewModelAttributeBuilder builder, SweepChannelViewModel sweepChannelViewModel)
        {
            if (_sweepChannel.OperatingMode.CurrentValue == OperatingMode.ConstantVoltage)
            {
                builder.AddItem(_sweepChannel.VoltageSweepStart.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.StartLevel, NumericTextBoxInteractionModes.Value));
                builder.AddItem(_sweepChannel.VoltageSweepStop.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.StopLevel, NumericTextBoxInteractionModes.Value));
                builder.AddItem(_sweepChannel.NumberOfSweepPoints.CreateIntegerViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.Points));

                // In constant voltage the level range is the voltage range, paired with its
                // autorange attribute.
                sweepChannelViewModel.AddAutoRangeAttributes(builder, Strings.VoltageLevelRange, _sweepChannel.VoltageLevelRange, _sweepChannel.VoltageLevelAutorange);
                sweepChannelViewModel.AddSenseModeViewModelAttribute(builder);

                sweepChannelViewModel.AddCableTypeAttributeToSettingsPanel(builder);

                // The compliance group holds the current limit and its range, because a voltage
                // sweep limits current.
                using (builder.AddGroup(Strings.Compliance))
                {
                    builder.AddItem(_sweepChannel.AmperageLimit.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.AmperageLimit, NumericTextBoxInteractionModes.Value));
                    sweepChannelViewModel.AddAutoRangeAttributes(builder, Strings.AmperageLimitRange, _sweepChannel.AmperageLimitRange, _sweepChannel.AmperageLimitAutorange);
                }
            }
            else if (_sweepChannel.OperatingMode.CurrentValue == OperatingMode.ConstantCurrent)
            {
                builder.AddItem(_sweepChannel.AmperageSweepStart.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.StartLevel, NumericTextBoxInteractionModes.Value));
                builder.AddItem(_sweepChannel.AmperageSweepStop.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.StopLevel, NumericTextBoxInteractionModes.Value));
                builder.AddItem(_sweepChannel.NumberOfSweepPoints.CreateIntegerViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.Points));

                // In constant current the level range is the amperage range, while compliance
                // below is in volts.
                sweepChannelViewModel.AddAutoRangeAttributes(builder, Strings.AmperageLevelRange, _sweepChannel.AmperageLevelRange, _sweepChannel.AmperageLevelAutorange);
                sweepChannelViewModel.AddSenseModeViewModelAttribute(builder);
                sweepChannelViewModel.AddCableTypeAttributeToSettingsPanel(builder);

                // Without voltage-limit support, only the voltage range enum is offered, with no
                // compliance group. With support, the limit value and its autorange range are
                // grouped under compliance.
                if (!_sweepChannel.CapabilitiesForCurrentSource.SupportsVoltageLimits)
                {
                    builder.AddItem(_sweepChannel.VoltageLimitRange.CreateEnumViewModelAttribute(builder.AttributeUpdater, null, Strings.VoltageRange));
                }
                else
                {
                    using (builder.AddGroup(Strings.Compliance))
                    {
                        builder.AddItem(_sweepChannel.VoltageLimit.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.VoltageLimit, NumericTextBoxInteractionModes.Value));
                        sweepChannelViewModel.AddAutoRangeAttributes(builder, Strings.VoltageLimitRange, _sweepChannel.VoltageLimitRange, _sweepChannel.VoltageLimitAutorange);
                    }
                }
            }

            // The timing group is added for every mode. Source delay is always in it, and the
            // aperture-time settings are added only when the aperture time attribute reports
            // Available.
            using (builder.AddGroup(NationalInstruments.InstrumentFramework.Resources.Strings.Timing))
            {
                builder.AddItem(_sweepChannel.SourceDelay.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.SourceDelay, NumericTextBoxInteractionModes.Value));

                if (_sweepChannel.ApertureTime.Available)
                {
                    ChannelViewModel.BuildTierTwoApertureTimeSettings(
                        builder,
                        _sweepChannel.ApertureTimeMode,
                        Strings.ApertureTimeMode,
                        _sweepChannel.ApertureTimeUnit,
                        Strings.ApertureTimeUnit,
                        _sweepChannel.ApertureTime,
                        Strings.ApertureTime);
                }
            }

            // The measurement autorange helper gets the current operating mode, and isWaveformMode
            // is false because this strategy serves sweep rather than waveform output.
            sweepChannelViewModel.AddSmuMeasurementAutorangeAttributes(
                builder,
                _sweepChannel,
                _sweepChannel.OperatingMode.CurrentValue,
                isWaveformMode: false);

            // The source-adapt group is created only when the transient response mode is
            // available, so no empty group is added.
            if (_sweepChannel.TransientResponseConfiguration.TransientResponseMode.Available)
            {
                using (builder.AddGroup(Strings.SourceAdapt))
                {
                    builder.AddItem(_sweepChannel.TransientResponseConfiguration.TransientResponseMode.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.TransientResponseMode));
                }
            }
        }

        /// <summary>
        /// This class subscribes to no attribute notifications, so registering and unregistering
        /// have no work to do.
        /// </summary>
        public void RegisterAttributeNotificationList()
        {
            // Nothing to do.
        }

        public void UnregisterAttributeNotificationList()
        {
            // Nothing to do.
        }

        /// <summary>
        /// This class adds no tier-two host entries and no auxiliary command sources; these members
        /// exist to meet the strategy interface.
        /// </summary>
        public void AddTierTwoHostInformationForChannels(IDictionary<string, InstrumentPanelsTierTwoHostInformation> tierTwoInformationDictionary)
        {
            // Nothing to do.
        }

        public void CollectCommandSources(IList<InstrumentPanelsAuxiliaryTierTwoCommandSource> commandSources)
        {
            // Nothing to do.
        }

        /// <summary>
        /// Each call builds a new builder for the instrument and returns its attributes, which hold
        /// only the readback display. The fetched view model has ShowPowerCalculationInTierOne set
        /// before it is wrapped, and the factory is marked as not hosted in tier one.
        /// </summary>
        public IEnumerable<IViewModelAttribute> CreateNonScrollableAttributeListCreatorDelegateForTierTwo()
        {
            var tierTwoViewModelAttributeBuilder = new TierTwoViewModelAttributeBuilder(_instrumentViewModel.Instrument);

            var readbackDisplayViewModel = _getTierTwoReadbackDisplayViewModel();
            readbackDisplayViewModel.ShowPowerCalculationInTierOne = true;
            tierTwoViewModelAttributeBuilder.AddCustomItem(new ReadbackDisplayViewFactory()
            {
                ViewModel = readbackDisplayViewModel,
                ChannelFunction = ChannelFunction.Sweep,
                IsHostedInTierOne = false,
            });
            return tierTwoViewModelAttributeBuilder.ViewModelAttributes;
        }
    }
}
