using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal sealed partial class TransientResponseConfigurationView : UserControl
    {
        /// <summary>
        /// Hosts the custom transient response controls and keeps keyboard focus inside its popups
        /// while they are open.
        /// </summary>
        public TransientResponseConfigurationView(TransientResponseConfigurationViewModel viewModel)
        {
            this.InitializeComponent();
            this.DataContext = viewModel;
        }

        #pragma warning disable IDE0060 // Remove unused parameter
        /// <summary>
        /// Runs when a custom control pushes a value to its source; a null DataContext is skipped
        /// so no mode change is sent without a view model.
        /// </summary>
        private void CustomTransientResponseControlValueSourceUpdated(object sender, DataTransferEventArgs e)
        #pragma warning restore IDE0060 // Remove unused parameter
        {
            // If any of the custom property controls forced a new value, switch the mode to custom.
            if (this.DataContext != null)
            {
                ((TransientResponseConfigurationViewModel)this.DataContext).CurrentTransientResponseMode = TransientResponseMode.Custom;
            }
        }

        #pragma warning disable IDE0060 // Remove unused parameter
        private void Popup_Opened(object sender, EventArgs e)
        #pragma warning restore IDE0060 // Remove unused parameter
        {
            // Transfer focus to the first element available in any of our popups.
            ((Popup)sender).Child.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
        }

        #pragma warning disable IDE0060 // Remove unused parameter
        /// <summary>
        /// Marks the wheel event handled so scrolling inside a popup does not reach the controls
        /// behind it.
        /// </summary>
        private void Popup_MouseWheel(object sender, MouseWheelEventArgs e)
        #pragma warning restore IDE0060 // Remove unused parameter
        {
            e.Handled = true;
        }

        #pragma warning disable IDE0060 // Remove unused parameter
        private void Popup_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        #pragma warning restore IDE0060 // Remove unused parameter
        {
            // The handler is only attached to popups, so the cast holds.
            var popup = (Popup)sender;

            // If one of the popup's child controls has focus, do nothing.
            if (popup.IsKeyboardFocusWithin)
            {
                return;
            }

            // Focus that left an open popup is pulled back in; a closed popup is left alone so
            // focus can move on normally.
            if (popup.IsOpen)
            {
                // Return focus to the first available child.
                popup.Child.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }
    }
}
