/*
 * A templated control that pairs a filter text box with a clear button: once the template is
 * applied, clicking the button empties the filter text and gives keyboard focus back to the box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Controls.Primitives;
using NationalInstruments.Core;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    public class FilterBox : Control
    {
        internal TextBox FilterTextBox { get; private set; }

        internal Button ClearButton { get; private set; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The template must define both named parts, because the Click hookup below relies on
            // PART_ClearButton being present.
            FilterTextBox = (TextBox)GetTemplateChild("PART_FilterTextBox");
            ClearButton = (Button)GetTemplateChild("PART_ClearButton");

            ClearButton.Click += OnClearButtonClick;
        }

        private void OnClearButtonClick(object sender, RoutedEventArgs e)
        {
            HandleClearButtonClick();
        }

        private void HandleClearButtonClick()
        {
            FilterTextBox.Text = String.Empty;
            KeyboardHelpers.Focus(FilterTextBox);
        }
    }
}
