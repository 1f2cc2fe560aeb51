/*
 * Keeps a channel's hardware start trigger settings as three enum attributes (trigger mode, start
 * source as a terminal name, and trigger type) and moves them between the UI, saved configuration
 * and the driver. UpdateAttributes rebuilds the list of selectable sources from terminal names,
 * Configure writes type and source to the driver, and Query reads them back and applies them later
 * through a batched setter. Configure and Query return at once on channels without hardware start
 * synchronization support. The copy constructor duplicates the clone's attributes and reuses its
 * capability flag instead of asking the device again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NationalInstruments.InstrumentFramework.Converters;
using NationalInstruments.InstrumentFramework.Vps.Resources;
using Newtonsoft.Json.Linq;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed class TriggerConfiguration : ITriggerConfiguration, IConfigurationExchange
    {
        public const string ImmediateStartTrigger = "Immediate";
        /// <summary>
        /// When queried from the driver, an empty source counts as immediate as well.
        /// </summary>
        public const string EmptyStartTrigger = "";
        /// <summary>
        /// Source names ending in this suffix, with any device prefix before it, also count as
        /// immediate.
        /// </summary>
        public const string ImmediateStartTriggerNameInAtomicDevices = "/Immediate";

        private readonly Channel _channel;

        public TriggerConfiguration(Channel channel)
        {
            // The attributes are created before _channel is assigned; the factory methods do not
            // read it.
            this.Mode = this.CreateModeAttribute();
            this.StartTriggerSource = this.CreateSourceAttribute();
            this.Type = this.CreateTriggerTypeAttribute();

            this.SupportsHardwareStartSynchronization = channel.DeviceCapabilities.SupportsHardwareStartSynchronizationForSource(channel.SourceIdInfo);
            _channel = channel;
        }

        public TriggerConfiguration(TriggerConfiguration clone, Channel channel)
        {
            this.Mode = clone.Mode.Duplicate();
            this.StartTriggerSource = clone.StartTriggerSource.Duplicate();
            this.Type = clone.Type.Duplicate();
            this.SupportsHardwareStartSynchronization = clone.SupportsHardwareStartSynchronization;
            _channel = channel;
        }

        public IEnumAttribute<TriggerMode> Mode { get; }

        public IEnumAttribute<string> StartTriggerSource { get; }

        public IEnumAttribute<TriggerType> Type { get; }

        public bool SupportsHardwareStartSynchronization { get; }

        public ITriggerConfiguration Duplicate(Channel channel)
        {
            return new TriggerConfiguration(this, channel);
        }

        /// <summary>
        /// Example: selected {"PFI0"}, other {"PFI1"}, current "Dev2/PFI3" gives Immediate and PFI0
        /// in group 0, PFI1 in group 1, then Dev2/PFI3 in group 0, and the current value is kept. A
        /// name repeated across the lists, or equal to "Immediate", makes Dictionary.Add throw
        /// ArgumentException.
        /// </summary>
        public void UpdateAttributes(IReadOnlyCollection<string> selectedTerminals, IReadOnlyCollection<string> otherTerminals)
        {
            string originalTriggerSource = this.StartTriggerSource.CurrentValue;
            var triggerSourceToInfoMapping = new Dictionary<string, IEnumValueInformation>();

            // Always add the immediate start trigger.
            triggerSourceToInfoMapping.Add(
                ImmediateStartTrigger,
                new EnumValueInformation { ValueAsString = ImmediateStartTrigger, Group = 0, Enabled = true }
            );

            // Add all the selected terminals.
            foreach (string terminal in selectedTerminals)
            {
                triggerSourceToInfoMapping.Add(
                    terminal,
                    new EnumValueInformation { ValueAsString = terminal, Group = 0, Enabled = true }
                );
            }

            // Add all the other terminals.
            foreach (string terminal in otherTerminals)
            {
                triggerSourceToInfoMapping.Add(
                    terminal,
                    new EnumValueInformation { ValueAsString = terminal, Group = 1, Enabled = true }
                );
            }

            // Make sure the original start trigger is included; it might be from another device or a PFI on an unsupported pin.
            if (!triggerSourceToInfoMapping.ContainsKey(originalTriggerSource))
            {
                // Group 0 places the kept source with the selected terminals rather than the other
                // ones.
                triggerSourceToInfoMapping.Add(
                    originalTriggerSource,
                    new EnumValueInformation { ValueAsString = originalTriggerSource, Group = 0, Enabled = true }
                );
            }

            // Passing the original value keeps the current selection across the rebuild of the
            // choices.
            this.StartTriggerSource.UpdateSupportedEnumValueInformationPairsAndValue(triggerSourceToInfoMapping, originalTriggerSource);
        }

        public void Configure(IDriverOperations driverOperations)
        {
            if (!this.SupportsHardwareStartSynchronization)
            {
                return;
            }

            // The type is derived from the source on every call: only a source exactly equal to
            // "Immediate" (ordinal, case-sensitive) gives Immediate; any other source gives
            // DigitalEdge.
            this.Type.CurrentValue = this.StartTriggerSource.CurrentValue == TriggerConfiguration.ImmediateStartTrigger
                ? TriggerType.Immediate
                : TriggerType.DigitalEdge;

            driverOperations.ConfigureHardwareStartTrigger(
                _channel.SourceIdInfo,
                _channel.OperatingMode.CurrentValue,
                this.Type.CurrentValue,
                this.StartTriggerSource.CurrentValue);
        }

        public void Query(IDriverOperations driverOperations, BatchedAttributeSetter batchedAttributeSetter, IInstrumentMemento memento)
        {
            if (!this.SupportsHardwareStartSynchronization)
            {
                return;
            }

            // The operating mode is read from the driver rather than the channel's attribute, so
            // the trigger query matches what the hardware reports.
            var operatingMode = driverOperations.QueryOperatingMode(_channel.SourceIdInfo.Source);
            driverOperations.QueryHardwareStartTrigger(
                _channel.SourceIdInfo,
                operatingMode,
                out TriggerType triggerType,
                out string triggerSource);

            // Don't set it until after we are done querying missing channels.
            batchedAttributeSetter.AddAction(() =>
            {
                // An Immediate type leaves the source attribute unchanged; only a digital edge
                // source is written back.
                if (triggerType == TriggerType.DigitalEdge)
                {
                    // If we don't support the original directly, we need to add one and then add the new one.
                    if (!this.StartTriggerSource.SupportedEnumValueInformationPairs.ContainsKey(triggerSource))
                    {
                        // Copies the current pairs and adds the queried source, enabled and with
                        // no group set, so assigning it below matches a supported value.
                        var mappings = new Dictionary<string, IEnumValueInformation>(this.StartTriggerSource.SupportedEnumValueInformationPairs);
                        mappings.Add(triggerSource, new EnumValueInformation { Enabled = true, ValueAsString = triggerSource });
                        this.StartTriggerSource.UpdateSupportedEnumValueInformationPairs(mappings);
                    }

                    this.StartTriggerSource.CurrentValue = triggerSource;
                }
            },
            queueEvents: true);

            // If we are in monitor mode, lock down the trigger mode.
            if (memento.MonitorMode.CurrentValue.IsMonitorMode(memento.DebugStatus.CurrentValue))
            {
                // Example: "Dev1/Immediate" or "" gives Auto, while "PFI0" gives Manual.
                batchedAttributeSetter.AddAction(
                    () =>
                    {
                        bool isImmediateStartTrigger = IsImmediateStartTrigger(triggerSource);
                        this.Mode.CurrentValue = isImmediateStartTrigger ? TriggerMode.Auto : TriggerMode.Manual;
                    },
                    queueEvents: true);
            }
        }

        public IEnumerable<IAttribute> CollectSynchronizedAttributes()
        {
            // All three attributes take part in synchronization, including Type, which is never
            // exchanged with saved configuration.
            return new List<IAttribute> { this.Mode, this.StartTriggerSource, this.Type };
        }

        public void ExchangeConfiguration(IConfigurationLexicon lexicon, JContainer container, bool export)
        {
            var vpsLexicon = (ConfigurationLexicon)lexicon;

            // Only mode and source are exchanged; Type is recomputed from the source whenever
            // Configure runs.
            lexicon.ExchangeConfiguration(container, vpsLexicon.TriggerMode, this.Mode, export);
            lexicon.ExchangeConfiguration(container, vpsLexicon.TriggerSource, this.StartTriggerSource, export);
        }

        /// <summary>
        /// The mode at build time decides the source row: Auto shows it read-only with no parent,
        /// while Manual shows an editable combo box under the builder's parent.
        /// </summary>
        public void BuildTierTwoViewModelAttributes(ITierTwoViewModelAttributeBuilder builder, string label)
        {
            builder.AddItem(this.Mode.CreateEnumViewModelAttribute(builder.AttributeUpdater, builder.Parent, label, EnumControlType.ComboBox));
            builder.AddItem(this.Mode.CurrentValue == TriggerMode.Auto
                ? this.StartTriggerSource.CreateReadOnlyEnumViewModelAttribute(
                    builder.AttributeUpdater,
                    parent: null,
                    label: string.Empty,
                    ViewModelAttributeOptions.GroupItems)
                : this.StartTriggerSource.CreateEnumViewModelAttribute(
                    builder.AttributeUpdater,
                    builder.Parent,
                    label: string.Empty,
                    EnumControlType.ComboBox,
                    ViewModelAttributeOptions.GroupItems));
        }

        /// <summary>
        /// Example: "immediate" is true (case-insensitive), "" is true, "Dev1/Immediate" is true
        /// via the case-sensitive suffix test, and "PFI0" is false; a null source throws
        /// NullReferenceException.
        /// </summary>
        private static bool IsImmediateStartTrigger(string triggerSource)
        {
            if (triggerSource.Equals(ImmediateStartTrigger, StringComparison.OrdinalIgnoreCase)
                || triggerSource.Equals(EmptyStartTrigger))
            {
                return true;
            }

            if (triggerSource.EndsWith(ImmediateStartTriggerNameInAtomicDevices))
            {
                return true;
            }

            return false;
        }

        private IEnumAttribute<TriggerMode> CreateModeAttribute()
        {
            // Both modes are always offered, with Auto as the initial value.
            var supportedModes = new Dictionary<TriggerMode, string> { { TriggerMode.Auto, Strings.Auto }, { TriggerMode.Manual, Strings.Manual } };

            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.NotifyUpdated,
                new HelpSource("Vps.Channel.TriggerConfiguration.Mode"),
                supportedModes,
                TriggerMode.Auto);
        }

        private IEnumAttribute<string> CreateSourceAttribute()
        {
            // Starts with Immediate as the only source, which is also the initial value;
            // UpdateAttributes later widens the list.
            var supportedSources = new List<string> { ImmediateStartTrigger }.ToDictionary(value => value, value => value);

            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.NotifyUpdated,
                new HelpSource("Vps.Channel.TriggerConfiguration.Source"),
                supportedSources,
                supportedSources.First().Key);
        }

        private IEnumAttribute<TriggerType> CreateTriggerTypeAttribute()
        {
            // These labels are marked as not localized, unlike the mode labels taken from Strings.
            var supportedTypes = new Dictionary<TriggerType, string>
            {
                { TriggerType.Immediate, ImmediateStartTrigger.NotLocalized() },
                { TriggerType.DigitalEdge, "Digital Edge".NotLocalized() }
            };

            return AttributeFactory.CreateEnumAttribute(
                AttributeAccessBehavior.MonitorModeReadOnly,
                UpdateBehavior.NotifyUpdated,
                new HelpSource("Vps.Channel.TriggerConfiguration.Type"),
                supportedTypes,
                TriggerType.Immediate);
        }
    }
}
