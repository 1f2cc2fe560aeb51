/*
 * Abstract base for an SMU mode's view model; it declares what each mode supplies to the settings
 * panel, the tier two lists and the command sources. The only default behavior is that OnStart
 * clears the graph.
 */
using System.Collections.Generic;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal abstract class BaseSmuModeViewModel : BaseViewModel, ISmuModeViewModel
    {
        /// <summary>
        /// An override that does not call base.OnStart skips ClearGraph, since that call is
        /// everything the default does.
        /// </summary>
        public virtual void OnStart()
        {
            ClearGraph();
        }

        public abstract void OnChangeAttributes(IReadOnlyCollection<IAttribute> attributes, InstrumentMemento instrumentMemento);
        public abstract string NonScrollableSectionHeaderTitle { get; }
        public abstract string TierTwoTitle { get; }
        public abstract double GetLargePanelMinimumHeight();
        public abstract void AddSettingsPanelViewModelAttributes(ISettingsPanelViewModelAttributeBuilder builder);
        public abstract void AddTierTwoListItemsForChannels(List<IInstrumentPanelsTierTwoListItem> tierTwoListItemsForChannels);
        public abstract void AddTierTwoHostInformationForChannels(System.Collections.Generic.IDictionary<string, InstrumentPanelsTierTwoHostInformation> tierTwoInformationDictionary);
        public abstract System.Collections.Generic.IEnumerable<InstrumentPanelsAuxiliaryTierTwoCommandSource> CollectChannelCommandSources();
        public abstract void ClearGraph();
        public abstract void LogSmuModeUsageCount();
    }
}
