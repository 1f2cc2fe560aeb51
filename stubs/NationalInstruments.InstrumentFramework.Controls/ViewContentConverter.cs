// Stand-in for the host application's instrument-panels content converter: turns view-model attributes into plain WPF controls (check box, text box, combo box, label, grouped panels, custom visuals).
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace NationalInstruments.InstrumentFramework.Controls
{
    public static class InstrumentPanelsViewContentConverter
    {
        public static FrameworkElement GetViewModelControlForSettingsPanel(IViewModelAttribute viewModelAttribute, bool omitLabel)
        {
            FrameworkElement control = CreateControl(viewModelAttribute);
            string label = (viewModelAttribute as ViewModelAttribute)?.Label;
            if (omitLabel || string.IsNullOrEmpty(label))
            {
                return control;
            }

            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(new TextBlock { Text = label, Margin = new Thickness(0, 0, 4, 0), VerticalAlignment = VerticalAlignment.Center });
            panel.Children.Add(control);
            return panel;
        }

        public static FrameworkElement CreateTierTwoControlContent(IEnumerable<IViewModelAttribute> viewModelAttributes)
        {
            var panel = new StackPanel();
            foreach (var viewModelAttribute in viewModelAttributes.Where(item => item != null))
            {
                panel.Children.Add(GetViewModelControlForSettingsPanel(viewModelAttribute, false));
            }

            return panel;
        }

        private static FrameworkElement CreateControl(IViewModelAttribute viewModelAttribute)
        {
            switch (viewModelAttribute)
            {
                case CustomViewModelAttribute custom:
                    return custom.VisualFactory.Create()?.Element ?? new ContentControl();
                case ViewModelAttributeContainer container:
                    var panel = new StackPanel { Orientation = container.Kind == "Row" ? Orientation.Horizontal : Orientation.Vertical };
                    if (!string.IsNullOrEmpty(container.Label))
                    {
                        panel.Children.Add(new TextBlock { Text = container.Label });
                    }

                    foreach (var item in container.Items.Where(item => item != null))
                    {
                        panel.Children.Add(GetViewModelControlForSettingsPanel(item, false));
                    }

                    return panel;
                case IBooleanViewModelAttribute booleanViewModelAttribute:
                    return Bind(new CheckBox(), ToggleButtonIsCheckedProperty, booleanViewModelAttribute, nameof(IBooleanViewModelAttribute.CurrentValue), BindingMode.TwoWay);
                case IDoubleViewModelAttribute doubleViewModelAttribute:
                    return Bind(new TextBox { MinWidth = 80 }, TextBox.TextProperty, doubleViewModelAttribute, nameof(IDoubleViewModelAttribute.CurrentValue), BindingMode.TwoWay);
                case IStringViewModelAttribute stringViewModelAttribute:
                    return Bind(new TextBlock(), TextBlock.TextProperty, stringViewModelAttribute, nameof(IStringViewModelAttribute.CurrentValue), BindingMode.OneWay);
                case ViewModelAttribute plain when plain.Attribute != null:
                    return Bind(new TextBlock(), TextBlock.TextProperty, plain.Attribute, nameof(IAttribute.CurrentValueAsString), BindingMode.OneWay);
                default:
                    return new ContentControl { Content = viewModelAttribute };
            }
        }

        private static DependencyProperty ToggleButtonIsCheckedProperty => System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty;

        private static FrameworkElement Bind(FrameworkElement element, DependencyProperty property, object source, string path, BindingMode mode)
        {
            element.SetBinding(property, new Binding(path) { Source = source, Mode = mode, UpdateSourceTrigger = UpdateSourceTrigger.LostFocus });
            return element;
        }
    }
}
