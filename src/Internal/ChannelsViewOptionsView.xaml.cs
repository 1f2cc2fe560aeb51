/*
 * Code-behind for the view options popup: while the popup is open it listens for key presses on
 * the main window so Escape can close it.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    /// <summary>
    /// Interaction logic for ChannelsViewOptionsView.xaml.
    /// </summary>
    internal sealed partial class ChannelsViewOptionsView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChannelsViewOptionsView"/> class.
        /// </summary>
        public ChannelsViewOptionsView()
        {
            InitializeComponent();
        }

        private void PopupClosed(object sender, EventArgs e)
        {
            // Removing the handler on close pairs with the subscription in PopupOpened, so
            // repeated open and close cycles don't stack handlers.
            Application.Current.MainWindow.PreviewKeyDown -= OnPreviewKeyDown;
        }

        private void PopupOpened(object sender, EventArgs e)
        {
            Application.Current.MainWindow.PreviewKeyDown += OnPreviewKeyDown;
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                ViewOptionsPopup.IsOpen = false;
            }
        }

        private void PopupOnLostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus sets IsOpen back to true, keeping the popup open.
            ViewOptionsPopup.IsOpen = true;
        }
    }
}
