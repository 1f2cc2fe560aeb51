// Stand-in for the host application's UI framework: the builders that lay out view-model attributes for the settings panel and the tier-two windows.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using NationalInstruments.Core;
using NationalInstruments.InstrumentFramework.Controls;

namespace NationalInstruments.InstrumentFramework.Controls
{
    public abstract class VisualFactory
    {
        public PlatformVisual Create()
        {
            return CreateVisual();
        }

        protected abstract PlatformVisual CreateVisual();
    }

    public sealed class CustomVisualFactory : VisualFactory
    {
        private readonly Func<FrameworkElement> _createVisual;

        public CustomVisualFactory(Func<FrameworkElement> createVisual)
        {
            _createVisual = createVisual;
        }

        protected override PlatformVisual CreateVisual()
        {
            return new PlatformVisual(_createVisual());
        }
    }
}

namespace NationalInstruments.InstrumentFramework
{
    public delegate IEnumerable<IViewModelAttribute> ViewModelAttributeListCreatorDelegate();

    public enum InstrumentPanelsTierTwoMode
    {
        PopupMode,
        NonPopupMode,
        None,
        Default
    }

    public sealed class SettingsPanelRowLayoutInformation
    {
        public SettingsPanelRowLayoutInformation(Style itemsControlStyle)
            : this(itemsControlStyle, new List<Style>())
        {
        }

        public SettingsPanelRowLayoutInformation(Style itemsControlStyle, IList<Style> cellStyles)
        {
            ItemsControlStyle = itemsControlStyle;
            CellStyles = cellStyles;
        }

        public Style ItemsControlStyle { get; }

        public IList<Style> CellStyles { get; }
    }

    public interface ISettingsPanelGroupTierTwoInformation
    {
    }

    public static class SettingsPanelGroupTierTwoInformationFactory
    {
        public static ISettingsPanelGroupTierTwoInformation CreateSettingsPanelTierTwoInformation(string identifier, string title, HelpSource helpSource)
        {
            return new SettingsPanelGroupTierTwoInformation(identifier, title, helpSource);
        }

        private sealed class SettingsPanelGroupTierTwoInformation : ISettingsPanelGroupTierTwoInformation
        {
            public SettingsPanelGroupTierTwoInformation(string identifier, string title, HelpSource helpSource)
            {
                Identifier = identifier;
                Title = title;
                HelpSource = helpSource;
            }

            public string Identifier { get; }

            public string Title { get; }

            public HelpSource HelpSource { get; }
        }
    }

    public class ViewModelAttributeContainer : IViewModelAttribute
    {
        public ViewModelAttributeContainer(string kind, string label, IViewModelAttribute parent)
        {
            Kind = kind;
            Label = label;
            Parent = parent;
        }

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
            }

            remove
            {
            }
        }

        public string Kind { get; }

        public string Label { get; }

        public IViewModelAttribute Parent { get; }

        public object LayoutInformation { get; set; }

        public object TierTwoInformation { get; set; }

        public bool ShowSeparator { get; set; }

        public string Color { get; set; }

        public IList<IViewModelAttribute> Items { get; } = new List<IViewModelAttribute>();

        public IEnumerable<IViewModelAttributeActionList> CreateViewModelAttributeActionLists()
        {
            return Items.Where(item => item != null).SelectMany(item => item.CreateViewModelAttributeActionLists()).ToList();
        }

        public IEnumerable<IViewModelAttributeActionList> CreateThrottledViewModelAttributeActionLists()
        {
            return Items.Where(item => item != null).SelectMany(item => item.CreateThrottledViewModelAttributeActionLists()).ToList();
        }
    }

    public sealed class CustomViewModelAttribute : ViewModelAttributeContainer
    {
        public CustomViewModelAttribute(VisualFactory visualFactory, GridLength width, IViewModelAttribute parent)
            : base("Custom", null, parent)
        {
            VisualFactory = visualFactory;
            Width = width;
        }

        public VisualFactory VisualFactory { get; }

        public GridLength Width { get; }
    }

    public interface IViewModelAttributeBuilder
    {
        IAttributeUpdateStrategy AttributeUpdater { get; }

        IViewModelAttribute Parent { get; }

        IEnumerable<IViewModelAttribute> ViewModelAttributes { get; }

        void AddItem(IViewModelAttribute viewModelAttribute);

        void AddCustomItem(VisualFactory customVisualFactory);

        void AddCustomItem(VisualFactory customVisualFactory, GridLength width);

        IDisposable AddGroup(string label);

        IDisposable AddRow();

        void AddHeading(string heading);
    }

    public interface ITierTwoViewModelAttributeBuilder : IViewModelAttributeBuilder
    {
    }

    public interface ISettingsPanelViewModelAttributeBuilder : IViewModelAttributeBuilder
    {
        IDisposable AddBlock(bool showBlockSeparator, string color);

        IDisposable AddRow(SettingsPanelRowLayoutInformation layoutInformation);

        IDisposable AddRow(SettingsPanelRowLayoutInformation layoutInformation, ISettingsPanelGroupTierTwoInformation tierTwoInformation);

        void AddCustomRow(VisualFactory customVisualFactory);
    }

    public abstract class ViewModelAttributeBuilder : IViewModelAttributeBuilder
    {
        private readonly List<IViewModelAttribute> _viewModelAttributes = new List<IViewModelAttribute>();
        private readonly Stack<ViewModelAttributeContainer> _openContainers = new Stack<ViewModelAttributeContainer>();

        protected ViewModelAttributeBuilder(IAttributeUpdateStrategy attributeUpdater)
        {
            AttributeUpdater = attributeUpdater;
        }

        public IAttributeUpdateStrategy AttributeUpdater { get; }

        public IViewModelAttribute Parent => _openContainers.Count > 0 ? _openContainers.Peek() : null;

        public IEnumerable<IViewModelAttribute> ViewModelAttributes => _viewModelAttributes;

        public void AddItem(IViewModelAttribute viewModelAttribute)
        {
            if (_openContainers.Count > 0)
            {
                _openContainers.Peek().Items.Add(viewModelAttribute);
            }
            else
            {
                _viewModelAttributes.Add(viewModelAttribute);
            }
        }

        public void AddCustomItem(VisualFactory customVisualFactory)
        {
            AddCustomItem(customVisualFactory, new GridLength(1, GridUnitType.Star));
        }

        public void AddCustomItem(VisualFactory customVisualFactory, GridLength width)
        {
            AddItem(new CustomViewModelAttribute(customVisualFactory, width, Parent));
        }

        public IDisposable AddGroup(string label)
        {
            return Open(new ViewModelAttributeContainer("Group", label, Parent));
        }

        public IDisposable AddRow()
        {
            return Open(new ViewModelAttributeContainer("Row", null, Parent));
        }

        public void AddHeading(string heading)
        {
            AddItem(new ViewModelAttributeContainer("Heading", heading, Parent));
        }

        protected IDisposable Open(ViewModelAttributeContainer container)
        {
            AddItem(container);
            _openContainers.Push(container);
            return new ContainerScope(() => _openContainers.Pop());
        }

        private sealed class ContainerScope : IDisposable
        {
            private Action _close;

            public ContainerScope(Action close)
            {
                _close = close;
            }

            public void Dispose()
            {
                _close?.Invoke();
                _close = null;
            }
        }
    }

    public sealed class TierTwoViewModelAttributeBuilder : ViewModelAttributeBuilder, ITierTwoViewModelAttributeBuilder
    {
        public TierTwoViewModelAttributeBuilder(IAttributeUpdateStrategy attributeUpdater)
            : base(attributeUpdater)
        {
        }
    }

    public sealed class SettingsPanelViewModelAttributeBuilder : ViewModelAttributeBuilder, ISettingsPanelViewModelAttributeBuilder
    {
        public SettingsPanelViewModelAttributeBuilder(IAttributeUpdateStrategy attributeUpdater)
            : base(attributeUpdater)
        {
        }

        public IDisposable AddBlock()
        {
            return Open(new ViewModelAttributeContainer("Block", null, Parent));
        }

        public IDisposable AddBlock(bool showBlockSeparator, string color)
        {
            return Open(new ViewModelAttributeContainer("Block", null, Parent) { ShowSeparator = showBlockSeparator, Color = color });
        }

        public IDisposable AddSection(string title)
        {
            return Open(new ViewModelAttributeContainer("Section", title, Parent));
        }

        public IDisposable AddRow(SettingsPanelRowLayoutInformation layoutInformation)
        {
            return Open(new ViewModelAttributeContainer("Row", null, Parent) { LayoutInformation = layoutInformation });
        }

        public IDisposable AddRow(SettingsPanelRowLayoutInformation layoutInformation, ISettingsPanelGroupTierTwoInformation tierTwoInformation)
        {
            return Open(new ViewModelAttributeContainer("Row", null, Parent) { LayoutInformation = layoutInformation, TierTwoInformation = tierTwoInformation });
        }

        public void AddCustomRow(VisualFactory customVisualFactory)
        {
            using (AddRow())
            {
                AddCustomItem(customVisualFactory);
            }
        }

        public void AddCustomSection(string title, VisualFactory headerVisualFactory, VisualFactory contentVisualFactory, bool isExpanded)
        {
            using (AddSection(title))
            {
                if (headerVisualFactory != null)
                {
                    AddCustomItem(headerVisualFactory);
                }

                AddCustomItem(contentVisualFactory);
            }
        }
    }

    public interface IInstrumentPanelsTierTwoListItem
    {
    }

    public static class InstrumentPanelsTierTwoListItemFactory
    {
        public static IInstrumentPanelsTierTwoListItem CreateInstrumentPanelsTierTwoListItem(string uniqueIdentifier, ViewModelAttributeListCreatorDelegate viewModelAttributeListCreator)
        {
            return new InstrumentPanelsTierTwoListItem(uniqueIdentifier, uniqueIdentifier, viewModelAttributeListCreator, null);
        }

        public static IInstrumentPanelsTierTwoListItem CreateInstrumentPanelsTierTwoListItem(string displayName, string uniqueIdentifier, ViewModelAttributeListCreatorDelegate scrollableViewModelAttributeListCreator, ViewModelAttributeListCreatorDelegate nonScrollableViewModelAttributeListCreator)
        {
            return new InstrumentPanelsTierTwoListItem(displayName, uniqueIdentifier, scrollableViewModelAttributeListCreator, nonScrollableViewModelAttributeListCreator);
        }

        private sealed class InstrumentPanelsTierTwoListItem : IInstrumentPanelsTierTwoListItem
        {
            public InstrumentPanelsTierTwoListItem(string displayName, string uniqueIdentifier, ViewModelAttributeListCreatorDelegate scrollableViewModelAttributeListCreator, ViewModelAttributeListCreatorDelegate nonScrollableViewModelAttributeListCreator)
            {
                DisplayName = displayName;
                UniqueIdentifier = uniqueIdentifier;
                ScrollableViewModelAttributeListCreator = scrollableViewModelAttributeListCreator;
                NonScrollableViewModelAttributeListCreator = nonScrollableViewModelAttributeListCreator;
            }

            public string DisplayName { get; }

            public string UniqueIdentifier { get; }

            public ViewModelAttributeListCreatorDelegate ScrollableViewModelAttributeListCreator { get; }

            public ViewModelAttributeListCreatorDelegate NonScrollableViewModelAttributeListCreator { get; }
        }
    }

    public sealed class InstrumentPanelsTierTwoHostInformation
    {
        public InstrumentPanelsTierTwoHostInformation(IEnumerable<IInstrumentPanelsTierTwoListItem> listItems, InstrumentPanelsTierTwoMode mode, string title, HelpSource helpSource, double width, double height, Action closedAction)
        {
            ListItems = listItems;
            Mode = mode;
            Title = title;
            HelpSource = helpSource;
            Width = width;
            Height = height;
            ClosedAction = closedAction;
        }

        public IEnumerable<IInstrumentPanelsTierTwoListItem> ListItems { get; }

        public InstrumentPanelsTierTwoMode Mode { get; }

        public string Title { get; }

        public HelpSource HelpSource { get; }

        public double Width { get; }

        public double Height { get; }

        public Action ClosedAction { get; }
    }

    public sealed class InstrumentPanelsAuxiliaryTierTwoCommandSource
    {
        public InstrumentPanelsAuxiliaryTierTwoCommandSource(System.Windows.Input.ICommandSource commandSource, string tierTwoIdentifier, string uniqueIdentifier)
        {
            CommandSource = commandSource;
            TierTwoIdentifier = tierTwoIdentifier;
            UniqueIdentifier = uniqueIdentifier;
        }

        public System.Windows.Input.ICommandSource CommandSource { get; }

        public string TierTwoIdentifier { get; }

        public string UniqueIdentifier { get; }
    }
}
