/*
 * Builds the settings-panel entries for a channel's LCR impedance range and load configuration.
 * Tier one adds only the impedance range entry. Tier two adds the range-source drop-down, then the
 * load capacitance, inductance and resistance entries when the source is LoadConfiguration, and
 * the impedance range entry last. Both tiers read the range source's CurrentValue when the builder
 * runs. That value decides which entries appear and whether the impedance range is editable or
 * read-only.
 */
using NationalInstruments.Controls;
using NationalInstruments.InstrumentFramework.Vps.Internal;
using NationalInstruments.InstrumentFramework.Vps.Resources;

namespace NationalInstruments.InstrumentFramework.Vps.Internal;

internal sealed class LcrImpedanceRangeAndLoadConfigurationLayoutHelper
{
    /// <summary>
    /// Channel whose LcrConfiguration supplies every attribute added here and whose range source
    /// value drives the layout choices.
    /// </summary>
    private readonly Channel _channel;

    public LcrImpedanceRangeAndLoadConfigurationLayoutHelper(Channel channel)
    {
        _channel = channel;
    }

    /// <summary>
    /// The tier-one panel shows only the impedance range, which is editable only when the range
    /// source is Manual.
    /// </summary>
    public void BuildTierOneSettings(ISettingsPanelViewModelAttributeBuilder builder)
    {
        AddImpedanceRangeAttributeToSettingsPanel(builder);
    }

    public void BuildTierTwoSettings(TierTwoViewModelAttributeBuilder builder)
    {
        AddImpedanceRangeSourceAttributeToSettingsPanel(builder);
        // The three load values are added only in LoadConfiguration mode, between the source
        // selector and the range, so they appear in that order on the panel.
        if (_channel.LcrConfiguration.LcrImpedanceRangeSource.CurrentValue == LcrImpedanceRangeSource.LoadConfiguration)
        {
            AddLoadCapacitanceAttributeToSettingsPanel(builder);
            AddLoadInductanceAttributeToSettingsPanel(builder);
            AddLoadResistanceAttributeToSettingsPanel(builder);
        }
        // The range entry is added in every tier-two layout, even when the source is
        // LoadConfiguration and the range is only shown read-only.
        AddImpedanceRangeAttributeToSettingsPanel(builder);
    }

    private void AddImpedanceRangeSourceAttributeToSettingsPanel(IViewModelAttributeBuilder builder)
    {
        // The range source is shown as a drop-down list labelled with the localized
        // ImpedanceRangeSource string.
        var newAttribute =
            _channel.LcrConfiguration.LcrImpedanceRangeSource.CreateEnumViewModelAttribute(
                builder.AttributeUpdater, builder.Parent, Strings.ImpedanceRangeSource,
                EnumControlType.DropDownList);
        builder.AddItem(newAttribute);
    }

    private void AddLoadCapacitanceAttributeToSettingsPanel(IViewModelAttributeBuilder builder)
    {
        // Each load value is an editable double attribute bound to the builder's updater and
        // parent, labelled with its localized string.
        var newAttribute = _channel.LcrConfiguration.LcrLoadCapacitance.
            CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.LoadCapacitance);
        builder.AddItem(newAttribute);
    }

    private void AddLoadInductanceAttributeToSettingsPanel(IViewModelAttributeBuilder builder)
    {
        var newAttribute = _channel.LcrConfiguration.LcrLoadInductance.
            CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.LoadInductance);
        builder.AddItem(newAttribute);
    }

    private void AddLoadResistanceAttributeToSettingsPanel(IViewModelAttributeBuilder builder)
    {
        var newAttribute = _channel.LcrConfiguration.LcrLoadResistance.
            CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.LoadResistance);
        builder.AddItem(newAttribute);
    }

    private void AddImpedanceRangeAttributeToSettingsPanel(IViewModelAttributeBuilder builder)
    {
        /*
         * Create the impedance range input box only when ImpedanceRangeSource is set to Manual,
         * The impedance range value will be readonly when ImpedanceRangeSource is set to other options.
         */
        var newAttribute = _channel.LcrConfiguration.LcrImpedanceRangeSource.CurrentValue == LcrImpedanceRangeSource.Manual ?
            _channel.LcrConfiguration.LcrImpedanceRange.CreateDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.ImpedanceRange) :
            _channel.LcrConfiguration.LcrImpedanceRange.CreateReadOnlyDoubleViewModelAttribute(builder.AttributeUpdater, builder.Parent, Strings.ImpedanceRange);
        // Tier one and tier two call this same method, so the editable-versus-read-only choice is
        // identical in both panels.
        builder.AddItem(newAttribute);
    }
}
