// Stand-in for the host application's UI framework: context-menu items, the menu builder and the context-menu service a graph shows its menu through.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace NationalInstruments.InstrumentFramework.Controls.Menu
{
    public interface IMenuItem
    {
        string Label { get; }

        double Weight { get; }

        IList<IMenuItem> Children { get; }
    }

    public sealed class MenuItem : IMenuItem
    {
        public MenuItem(ICommand command, string label, double weight, object commandParameter, bool isSeparator)
        {
            Command = command;
            Label = label;
            Weight = weight;
            CommandParameter = commandParameter;
            IsSeparator = isSeparator;
        }

        public ICommand Command { get; }

        public string Label { get; }

        public double Weight { get; }

        public object CommandParameter { get; }

        public bool IsSeparator { get; }

        public IList<IMenuItem> Children { get; } = new List<IMenuItem>();
    }

    public static class MenuItemFactory
    {
        public static IMenuItem CreateMenuItem(ICommand command, string label, double weight, object commandParameter)
        {
            return new MenuItem(command, label, weight, commandParameter, false);
        }

        public static IMenuItem CreateMenuItem(string label, double weight)
        {
            return new MenuItem(null, label, weight, null, false);
        }

        public static IMenuItem CreateSeparator(double weight)
        {
            return new MenuItem(null, null, weight, null, true);
        }
    }

    public sealed class MenuBuilder
    {
        private readonly List<IMenuItem> _menuItems = new List<IMenuItem>();
        private readonly Stack<IMenuItem> _openGroups = new Stack<IMenuItem>();

        public IEnumerable<IMenuItem> MenuItems => _menuItems.OrderBy(item => item.Weight).ToList();

        public static IEnumerable<IMenuItem> MergeMenuLists(IEnumerable<IMenuItem> first, IEnumerable<IMenuItem> second)
        {
            return first.Concat(second).OrderBy(item => item.Weight).ToList();
        }

        public void AddMenu(IMenuItem menuItem)
        {
            if (_openGroups.Count > 0)
            {
                _openGroups.Peek().Children.Add(menuItem);
            }
            else
            {
                _menuItems.Add(menuItem);
            }
        }

        public IDisposable AddMenuGroup(IMenuItem menuItem)
        {
            AddMenu(menuItem);
            _openGroups.Push(menuItem);
            return new GroupScope(() => _openGroups.Pop());
        }

        private sealed class GroupScope : IDisposable
        {
            private Action _close;

            public GroupScope(Action close)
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

    public class CreateContextMenuRoutedEventArgs : RoutedEventArgs
    {
        public Point Position { get; }
    }

    public static class ContextMenuServiceExtensions
    {
        public static readonly DependencyProperty ContextMenuServiceProperty =
            DependencyProperty.RegisterAttached("ContextMenuService", typeof(ContextMenuService), typeof(ContextMenuServiceExtensions));

        public static void SetContextMenuService(this FrameworkElement element, ContextMenuService contextMenuService)
        {
            element.SetValue(ContextMenuServiceProperty, contextMenuService);
        }
    }
}

namespace NationalInstruments.InstrumentFramework
{
    using NationalInstruments.InstrumentFramework.Controls.Menu;

    public sealed class ContextMenuService
    {
        private readonly Func<CreateContextMenuRoutedEventArgs, IEnumerable<IMenuItem>> _createMenuItems;

        public ContextMenuService(Func<CreateContextMenuRoutedEventArgs, IEnumerable<IMenuItem>> createMenuItems)
        {
            _createMenuItems = createMenuItems;
        }
    }
}
