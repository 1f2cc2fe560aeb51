// Stand-in for the host application's UI framework: view-model bases, the instrument view-model contract and the instrument-panels constants.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using NationalInstruments.Composition;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Controls.Menu;
using NationalInstruments.InstrumentFramework.Plugins;

namespace NationalInstruments.InstrumentFramework.Plugins
{
    public enum PanelPresentation
    {
        Collapsed,
        Large,
        NiForm,
        Debug
    }

    public interface IInstrumentView
    {
    }
}

namespace NationalInstruments.InstrumentFramework.Constants
{
    public static class InstrumentPanels
    {
        public const double DisplayContainerSplitterHeight = 5.0;

        public const double DocumentBorderThickness = 1.0;
    }

    public static class InstrumentPanelsTierTwo
    {
        public const string TierTwoWindowTitleForChannels = "Channel Settings";

        public const string TierTwoWindowTitleForPins = "Pin Settings";
    }
}

namespace NationalInstruments.InstrumentFramework
{
    public enum InstrumentNotificationPresentationType
    {
        Default,
        InstrumentPanels
    }

    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetBoundProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
            {
                return false;
            }

            field = value;
            NotifyPropertyChanged(propertyName);
            return true;
        }
    }

    public interface IFinalizeViewModelObserver
    {
    }

    public interface IContextMenuProvider
    {
        IEnumerable<IMenuItem> GetContextMenuItems();
    }

    public interface IInstrumentViewModel : IViewModelAttributeActionAggregator
    {
        IInstrument Instrument { get; }

        void AddFinalizeObserver(IFinalizeViewModelObserver observer);
    }

    public interface IInstrumentPanelsInstrumentViewModel : IInstrumentViewModel
    {
        PanelPresentation PanelPresentation { get; }
    }

    public abstract class BaseInstrumentViewModel : BaseViewModel, IInstrumentViewModel, IContextMenuProvider
    {
        private readonly List<IAttributeActionList> _attributeActionLists = new List<IAttributeActionList>();
        private readonly List<IFinalizeViewModelObserver> _finalizeObservers = new List<IFinalizeViewModelObserver>();
        private IModelAttributeActionList _modelAttributeActionList;

        protected BaseInstrumentViewModel(IInstrument instrument, ICompositionHost host)
        {
            Instrument = instrument;
            Host = host;
            (instrument as IInstrumentViewModelRegistry)?.AddViewModel(this);
        }

        public IInstrument Instrument { get; }

        public ICompositionHost Host { get; }

        public IContextMenuProvider ContextMenuProvider => this;

        public abstract string HeaderTitle { get; }

        public abstract string UnlocalizedInstrumentName { get; }

        public virtual bool CanCapture => false;

        public virtual bool SupportsCapture => false;

        public virtual InstrumentNotificationPresentationType InstrumentNotificationPresentationType => InstrumentNotificationPresentationType.Default;

        public abstract IInstrumentView CreateVisualizationView();

        public virtual void Initialize()
        {
        }

        public virtual void OnStart(IInstrument instrument)
        {
        }

        public virtual void OnChangeAttributes(IInstrument instrument, IReadOnlyCollection<IAttribute> attributes)
        {
            if (_modelAttributeActionList == null)
            {
                _modelAttributeActionList = CreateModelAttributeActionList();
            }

            _modelAttributeActionList?.Invoke(attributes);

            foreach (var attributeActionList in _attributeActionLists.ToList())
            {
                attributeActionList.Invoke(attributes);
            }
        }

        public void AddAttributeActionList(IAttributeActionList attributeActionList)
        {
            _attributeActionLists.Add(attributeActionList);
        }

        public void RemoveAttributeActionList(IAttributeActionList attributeActionList)
        {
            _attributeActionLists.Remove(attributeActionList);
        }

        public void AddFinalizeObserver(IFinalizeViewModelObserver observer)
        {
            _finalizeObservers.Add(observer);
        }

        public IEnumerable<IMenuItem> GetContextMenuItems()
        {
            return CollectInstrumentSpecificContextMenuItems(null).Concat(CollectInstrumentSpecificDynamicMenuItems(null)).ToList();
        }

        protected virtual IEnumerable<IMenuItem> CollectInstrumentSpecificContextMenuItems(object commandParameter)
        {
            return Enumerable.Empty<IMenuItem>();
        }

        protected virtual IEnumerable<IMenuItem> CollectInstrumentSpecificDynamicMenuItems(object commandParameter)
        {
            return Enumerable.Empty<IMenuItem>();
        }

        protected virtual IModelAttributeActionList CreateModelAttributeActionList()
        {
            return null;
        }
    }
}
