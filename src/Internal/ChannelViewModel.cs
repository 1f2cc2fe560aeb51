using System.Collections.Generic;
using System.Linq;
using NationalInstruments.Controls;
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.Vps.Resources;
using System;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Base view model for handling instrument channel.
    /// </summary>
    internal abstract class ChannelViewModel : BaseViewModel
    {
        protected readonly InstrumentViewModel InstrumentViewModel;

        /// <summary>
        /// Created lazily on first access through the tier properties, so they may still be null
        /// when unregistering.
        /// </summary>
        private ReadbackDisplayViewModel? _tierOneReadbackDisplayViewModel;
        private ReadbackDisplayViewModel? _tierTwoReadbackDisplayViewModel;

        protected ChannelViewModel(InstrumentViewModel instrumentViewModel)
        {
            InstrumentViewModel = instrumentViewModel;
        }

        /// <summary>
        /// Built on first read and cached for the life of this view model, bound to whatever
        /// Channel returns at that moment.
        /// </summary>
        protected ReadbackDisplayViewModel TierOneReadbackDisplayViewModel => _tierOneReadbackDisplayViewModel ?? (_tierOneReadbackDisplayViewModel = CreateTierOneReadbackDisplayViewModel(Channel));

        protected ReadbackDisplayViewModel TierTwoReadbackDisplayViewModel => _tierTwoReadbackDisplayViewModel ?? (_tierTwoReadbackDisplayViewModel = CreateTierTwoReadbackDisplayViewModel(Channel));

        protected abstract Channel Channel { get; }

        protected abstract ViewModelAttributeListCreatorDelegate CreateScrollableAttributeListCreatorDelegateForTierTwo();

        protected abstract ViewModelAttributeListCreatorDelegate CreateNonScrollableAttributeListCreatorDelegateForTierTwo();

        /// <summary>
        /// Unregisters readback display view model attributes if those have been initialized.
        /// </summary>
        public void UnregisterAttributeNotificationLists()
        {
            // The null checks skip readback displays that were never read, so nothing is
            // unregistered that was never registered.
            _tierOneReadbackDisplayViewModel?.UnregisterAttributeNotificationLists();
            _tierTwoReadbackDisplayViewModel?.UnregisterAttributeNotificationLists();
            // Derived classes hook in here to release their own notification lists after the
            // readback displays are released.
            UnregisterAdditionalAttributeNotificationLists();
        }

        public IInstrumentPanelsTierTwoListItem CreateTierTwoListItem(string displayName)
        {
            return InstrumentPanelsTierTwoListItemFactory.CreateInstrumentPanelsTierTwoListItem(displayName, Channel.Name.CurrentValue, CreateScrollableAttributeListCreatorDelegateForTierTwo(), CreateNonScrollableAttributeListCreatorDelegateForTierTwo());
        }

        /// <summary>
        /// Adds the range and autorange enum view model attributes to the builder.
        /// </summary>
        /// <param name="builder">The <see cref="IViewModelAttributeBuilder"/>.</param>
        /// <param name="tierTwoDisplayString">The display string for the tier two model attributes.</param>
        /// <param name="range">The range enum attribute.</param>
        /// <param name="autoRange">The autorange boolean attribute.</param>
        public void AddAutoRangeAttributes(IViewModelAttributeBuilder builder, string tierTwoDisplayString, IEnumAttribute<double> range, IBooleanAttribute autoRange)
        {
            // With autorange support, the autorange selector carries the tier two label and the
            // range is added unlabeled beneath it. Without it, the range alone carries the label
            // and gets no parent.
            if (Channel.SupportsAutoRange)
            {
                builder.AddItem(((IEnumViewModelAttributeFactory)autoRange).CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, tierTwoDisplayString, EnumControlType.ComboBox));
                // The range item is fixed as read-only or editable from the autorange value at
                // build time, so the list must be rebuilt when autorange changes.
                builder.AddItem(CreateRangeViewModelAttributeBasedOnAutorangeValue(builder.AttributeUpdater, string.Empty, range, autoRange));
            }
            else
            {
                builder.AddItem(((IEnumViewModelAttributeFactory)range).CreateEnumViewModelAttribute(builder.AttributeUpdater, null, tierTwoDisplayString, EnumControlType.ComboBox));
            }
        }

        /// <summary>
        /// Adds limit view model attributes to the builder.
        /// </summary>
        /// <param name="builder">The <see cref="IViewModelAttributeBuilder"/>.</param>
        /// <param name="labelForLimitAttributes">The collection of limit attributes used for populating value to its respected name e.g. Voltage Adjustment High Limit.</param>
        /// <param name="complianceLimitSymmetry">Compliance limit symmetry attribute.</param>
        /// <param name="supportsComplianceLimitSymmetry">Specifies whether the channel supports compliance limit symmetry.</param>
        public void AddLimitAttributes(IViewModelAttributeBuilder builder, IEnumerable<KeyValuePair<IDoubleAttribute, string>> labelForLimitAttributes, IEnumAttribute<ComplianceLimitSymmetry> complianceLimitSymmetry, bool supportsComplianceLimitSymmetry)
        {
            // The symmetry selector, when supported, is always added before the individual limit
            // fields.
            if (supportsComplianceLimitSymmetry)
            {
                builder.AddItem(((IEnumViewModelAttributeFactory)complianceLimitSymmetry)
                    .CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.ComplianceLimitSymmetry, EnumControlType.ComboBox));
            }

            // Limits appear in the order the sequence enumerates them, each labelled with its
            // paired string. An empty sequence adds no limit fields.
            foreach (var limitAttribute in labelForLimitAttributes)
            {
                builder.AddItem(((IDoubleViewModelAttributeFactory)limitAttribute.Key)
                    .CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, limitAttribute.Value, NumericTextBoxInteractionModes.NumericPopupAndKeyboard));
            }
        }

        /// <summary>
        /// Adds the sense mode view model attribute to the builder.
        /// </summary>
        /// <param name="builder">The <see cref="IViewModelAttributeBuilder"/>.</param>
        public void AddSenseModeViewModelAttribute(IViewModelAttributeBuilder builder)
        {
            builder.AddItem(((IEnumViewModelAttributeFactory)Channel.SenseMode)
                .CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.SenseMode, EnumControlType.ComboBox));
        }

        /// <summary>
        /// Adds the output enabled view model attribute to the builder.
        /// </summary>
        /// <param name="builder">The <see cref="IViewModelAttributeBuilder"/>.</param>
        /// <param name="outputEnabled">The output enabled attribute.</param>
        public void AddOutputEnabledViewModelAttribute(IViewModelAttributeBuilder builder, IBooleanAttribute outputEnabled)
        {
            builder.AddItem(((IEnumViewModelAttributeFactory)outputEnabled)
                .CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.Output, EnumControlType.ComboBox));
        }

        /// <summary>
        /// Adds the Cable Type attribute to the Settings tab.
        /// </summary>
        /// <param name="builder">The <see cref="IViewModelAttributeBuilder"/>.</param>
        public void AddCableTypeAttributeToSettingsPanel(IViewModelAttributeBuilder builder)
        {
            // Cable type is only offered on channels with an LCR operating mode. Otherwise nothing
            // is added.
            if (Channel.SupportsLcrOperatingMode)
            {
                // The custom onboard storage cable option is disabled on simulated devices and
                // enabled on real ones.
                bool isSimulated = InstrumentViewModel.Instrument.DeviceManager.GetDeviceInformation(Channel.DeviceIdInfo).IsSimulated;
                EnableCustomCableLengthEnumValue(!isSimulated);
                // The strategy sends every cable type change through
                // UpdateActionForCustomCableModeAttribute, which can veto it.
                var strategy = new EnumViewModelAttributeStrategy<CableLength>(Channel.LcrConfiguration.LcrCompensation.CableType, UpdateActionForCustomCableModeAttribute);
                builder.AddItem(((IEnumViewModelAttributeFactory)Channel.LcrConfiguration.LcrCompensation.CableType)
                    .CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.CableTypeLabel, EnumControlType.ComboBox, strategy));
            }
        }

        /// <summary>
        /// Shows the confirm dialog to user to confirm cable type change.
        /// </summary>
        private IUpdateAction UpdateActionForCustomCableModeAttribute(object newValueAsObject, System.Action updatedTargetsCallback)
        {
            var newValue = (CableLength)newValueAsObject;
            LcrCompensation lcrCompensation = Channel.LcrConfiguration.LcrCompensation;

            bool allowValueChange = true;

            // The compensation popup appears only when choosing custom onboard storage while no
            // short custom cable compensation has been recorded, shown by the not-available
            // string.
            if (newValue == CableLength.CustomOnboardStorage &&
                lcrCompensation.ShortCustomCableCompensationLastPerformedDate.CurrentValue == NationalInstruments.InstrumentFramework.Resources.Strings.NotAvailable)
            {
                var builder = new TierTwoViewModelAttributeBuilder(InstrumentViewModel.Instrument);

                Queue<LcrCompensationStep> steps = LcrCompensationSettingsPanelLayoutHelper.CreateCompensationStepsForCustomCable(
                    builder,
                    lcrCompensation,
                    () => Enumerable.Empty<IViewModelAttribute>(),
                    () => Enumerable.Empty<IViewModelAttribute>());

                // The popup's result decides whether the new cable type is kept.
                allowValueChange = LcrCompensationButtonsViewModel.ShowCompensationPopUpWindow(InstrumentViewModel, lcrCompensation, steps, lcrCompensation.CompensationError.CreateReadOnlyStringViewModelAttribute(builder.AttributeUpdater), InstrumentViewModel.Instrument.DeviceManager.GetDeviceInformation(Channel.DeviceIdInfo).IsSimulated);
            }

            if (allowValueChange)
            {
                return new UpdateAction(() =>
                {
                    // The old cable type is saved before it is overwritten, so
                    // CableTypePreviousValue always holds the value that was replaced.
                    lcrCompensation.CableTypePreviousValue.CurrentValue = lcrCompensation.CableType.CurrentValue;
                    lcrCompensation.CableType.CurrentValue = newValue;

                    UpdateShortCustomCableCompensationEnabledOnCableTypeChanged(newValue);
                },
                updatedTargetsCallback);
            }
            else
            {
                return new UpdateAction(() =>
                {
                    // On a declined change the value is left as is and only marked dirty, so bound
                    // controls refresh back to the current cable type.
                    lcrCompensation.CableType.MarkDirty();
                },
                updatedTargetsCallback);
            }
        }

        /// <summary>
        /// ShortCustomCableCompensation should be enabled when CableType is CustomOnboardStorage.
        /// Due to the bug in INS .Net UI it is not possible to bind multiple properties of single item in the list of the parent attribute.
        /// Therefore it is implemented as a part of ViewModel.
        /// </summary>
        private void UpdateShortCustomCableCompensationEnabledOnCableTypeChanged(CableLength newValue)
        {
            LcrCompensation lcrCompensationAttributes = Channel.LcrConfiguration.LcrCompensation;
            // The flag is written only when the attribute is available. It is true exactly when
            // the new type is custom onboard storage.
            if (lcrCompensationAttributes.ConfigureShortCustomCableCompensationEnabled.Available)
            {
                bool configureShortCustomCableCompensation = newValue == CableLength.CustomOnboardStorage ? true : false;
                lcrCompensationAttributes.ConfigureShortCustomCableCompensationEnabled.CurrentValue = configureShortCustomCableCompensation;
            }
        }

        private void EnableCustomCableLengthEnumValue(bool enabled)
        {
            // First throws if custom onboard storage is missing from the supported values, so
            // callers must only reach this on LCR-capable channels.
            Channel.LcrConfiguration.LcrCompensation.CableType.SupportedEnumValueInformationPairs.First((enumValuePair) =>
            {
                return enumValuePair.Key == CableLength.CustomOnboardStorage;
            }).Value.Enabled = enabled;
        }

        /// <summary>
        /// Adds the SMU Measurement Autorange group to the builder.
        /// </summary>
        /// <param name="builder">The <see cref="TierTwoViewModelAttributeBuilder"/>.</param>
        /// <param name="channel">The <see cref="Channel"/>.</param>
        /// <param name="operatingMode">The <see cref="OperatingMode"/>.</param>
        /// <param name="isWaveformMode">Whether or not the instrument is in waveform mode.</param>
        public void AddSmuMeasurementAutorangeAttributes(TierTwoViewModelAttributeBuilder builder, Channel channel, OperatingMode operatingMode, bool isWaveformMode)
        {
            // The whole autorange group is left out in waveform mode or when the channel lacks SMU
            // measurement autorange.
            if (channel.SupportsSmuMeasurementAutorange && !isWaveformMode)
            {
                using (builder.AddGroup(Strings.AutorangeGroupLabel))
                {
                    builder.AddItem(((IBooleanViewModelAttributeFactory)channel.SmuMeasurementAutorange)
                        .CreateBooleanViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.MeasurementAutorange, BooleanControlType.YesNoComboBox));
                    // The aperture, behavior and minimum range items exist only while measurement
                    // autorange is on, so toggling it needs a rebuild.
                    if (channel.SmuMeasurementAutorange.CurrentValue)
                    {
                        BuildTierTwoApertureTimeSettings(builder, channel.AutorangeApertureTimeMode, Strings.ApertureTimeMode, channel.AutorangeMinimumApertureTimeUnit, Strings.AutorangeMinimumApertureTimeUnit, channel.AutorangeMinimumApertureTime, Strings.AutorangeMinimumApertureTime);

                        builder.AddItem(((IEnumViewModelAttributeFactory)channel.AutorangeBehavior)
                            .CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.AutorangeBehavior, EnumControlType.ComboBox));

                        // Add the autorange minimum range attribute corresponding to the OperatingMode
                        if (operatingMode == OperatingMode.ConstantVoltage)
                        {
                            builder.AddItem(((IDoubleViewModelAttributeFactory)channel.AutorangeMinimumCurrentRange)
                                .CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.AutorangeMinimumCurrentRange, NumericTextBoxInteractionModes.NumericPopupAndKeyboard));
                        }
                        else
                        {
                            builder.AddItem(((IDoubleViewModelAttributeFactory)channel.AutorangeMinimumVoltageRange)
                                .CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.AutorangeMinimumVoltageRange, NumericTextBoxInteractionModes.NumericPopupAndKeyboard));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates the autorange behavior attribute that corresponds to the <see cref="OperatingMode"/> attribute.
        /// </summary>
        /// <param name="newValue">The value of the new <see cref="OperatingMode"/> attribute.</param>
        internal void UpdateAutorangeBehaviorForOperatingModeChange(OperatingMode newValue)
        {
            if (Channel.SupportsSmuMeasurementAutorange)
            {
                // Every mode except constant current counts as constant voltage here, so only
                // constant current disables range up.
                bool isConstantVoltage = !(newValue == OperatingMode.ConstantCurrent);
                EnableRangeUpAutorangeBehavior(isConstantVoltage);
                // A range up selection left over when switching to constant current is moved to
                // range up to limit then down, because range up is no longer offered.
                if (newValue == OperatingMode.ConstantCurrent && Channel.AutorangeBehavior.CurrentValue == AutorangeBehavior.RangeUp)
                {
                    Channel.AutorangeBehavior.CurrentValue = AutorangeBehavior.RangeUpToLimitThenDown;
                }
            }
        }

        /// <summary>
        /// Enables or disables the range up autorange behavior.
        /// </summary>
        /// <param name="enabled">Indicates whether the range up autorange behavior should be enabled or disabled</param>
        private void EnableRangeUpAutorangeBehavior(bool enabled)
        {
            // The indexer throws if range up is not a supported value.
            Channel.AutorangeBehavior.SupportedEnumValueInformationPairs[AutorangeBehavior.RangeUp].Enabled = enabled;
        }

        /// <summary>
        /// Adds the aperture time attributes to the builder.
        /// </summary>
        /// <param name="builder">The <see cref="IViewModelAttributeBuilder"/>.</param>
        /// <param name="apertureTimeMode">The aperture time mode attribute.</param>
        /// <param name="apertureTimeModeName">The name of the aperture time mode.</param>
        /// <param name="apertureTimeUnit">The aperture time unit attribute.</param>
        /// <param name="apertureTimeUnitName">The name of the aperture time unit.</param>
        /// <param name="apertureTime">The aperture time attribute.</param>
        /// <param name="apertureTimeName">The name of the aperture time.</param>
        public static void BuildTierTwoApertureTimeSettings(IViewModelAttributeBuilder builder, IBooleanAttribute apertureTimeMode, string apertureTimeModeName, IEnumAttribute<ApertureTimeUnit> apertureTimeUnit, string apertureTimeUnitName, IDoubleAttribute apertureTime, string apertureTimeName)
        {
            builder.AddItem(((IEnumViewModelAttributeFactory)apertureTimeMode).CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, apertureTimeModeName, EnumControlType.ComboBox));

            // When the aperture time mode is true, unit and time are shown read-only. When it is
            // false, both are editable.
            if (apertureTimeMode.CurrentValue)
            {
                builder.AddItem(((IEnumViewModelAttributeFactory)apertureTimeUnit).CreateReadOnlyEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, apertureTimeUnitName));
                builder.AddItem(((IDoubleViewModelAttributeFactory)apertureTime).CreateReadOnlyDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, apertureTimeName));
            }
            else
            {
                builder.AddItem(((IEnumViewModelAttributeFactory)apertureTimeUnit).CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, apertureTimeUnitName, EnumControlType.ComboBox));
                builder.AddItem(((IDoubleViewModelAttributeFactory)apertureTime).CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, apertureTimeName, NumericTextBoxInteractionModes.NumericPopupAndKeyboard));
            }
        }

        protected virtual void UnregisterAdditionalAttributeNotificationLists()
        {
        }

        private static IEnumViewModelAttribute CreateRangeViewModelAttributeBasedOnAutorangeValue(IAttributeUpdateStrategy instrument, string label, IEnumAttribute<double> range, IBooleanAttribute isAutoRange)
        {
            // Autorange on makes the range read-only. Off makes it an editable combo box. The
            // choice is made once, at creation.
            return isAutoRange.CurrentValue == true
                ? ((IEnumViewModelAttributeFactory)range).CreateReadOnlyEnumViewModelAttribute(instrument, null, label)
                : ((IEnumViewModelAttributeFactory)range).CreateEnumViewModelAttribute(instrument, null, label, EnumControlType.ComboBox);
        }

        private ReadbackDisplayViewModel CreateTierOneReadbackDisplayViewModel(Channel channel)
        {
            return new ReadbackDisplayViewModel(channel, InstrumentViewModel, isTierOne: true);
        }

        private ReadbackDisplayViewModel CreateTierTwoReadbackDisplayViewModel(Channel channel)
        {
            return new ReadbackDisplayViewModel(channel, InstrumentViewModel, isTierOne: false);
        }
    }
}
