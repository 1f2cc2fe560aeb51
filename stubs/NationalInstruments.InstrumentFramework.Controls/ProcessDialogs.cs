// Stand-in for the host application's instrument-panels process dialog: a modal window that walks a view model through the steps of a process, and the spinning image shown while a step runs.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace NationalInstruments.InstrumentFramework.Controls
{
    public enum ProcessDialogState
    {
        Initial,
        CalibrationInProgress,
        Success,
        NoMoreSteps
    }

    public enum SpinningImageState
    {
        Stopped,
        Spinning
    }

    public interface IProcessDialogViewModel
    {
        EventHandler RequestClose { get; set; }

        ICommand ProcessCommand { get; }

        ICommand NextStepCommand { get; }

        ICommand CloseCommand { get; }

        string Title { get; }

        string Header { get; }

        string Message { get; }

        FrameworkElement ProcessStatusImage { get; }

        FrameworkElement CustomControl { get; }

        bool ShowCustomControl { get; }

        Brush ProcessStatusBackgroundBrush { get; }
    }

    public class WaitingImageControl : Control
    {
        public static readonly DependencyProperty SpinningImageStateProperty =
            DependencyProperty.Register(nameof(SpinningImageState), typeof(SpinningImageState), typeof(WaitingImageControl), new PropertyMetadata(SpinningImageState.Stopped));

        public static readonly DependencyProperty IsDarkBackgroundProperty =
            DependencyProperty.Register(nameof(IsDarkBackground), typeof(bool), typeof(WaitingImageControl), new PropertyMetadata(false));

        public SpinningImageState SpinningImageState
        {
            get
            {
                return (SpinningImageState)GetValue(SpinningImageStateProperty);
            }

            set
            {
                SetValue(SpinningImageStateProperty, value);
            }
        }

        public bool IsDarkBackground
        {
            get
            {
                return (bool)GetValue(IsDarkBackgroundProperty);
            }

            set
            {
                SetValue(IsDarkBackgroundProperty, value);
            }
        }
    }

    public class ProcessDialog : Window
    {
        public ProcessDialog(IProcessDialogViewModel viewModel)
        {
            ViewModel = viewModel;
            DataContext = viewModel;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;
            SetBinding(TitleProperty, new Binding(nameof(IProcessDialogViewModel.Title)));

            var panel = new StackPanel { Margin = new Thickness(12) };
            panel.SetBinding(Panel.BackgroundProperty, new Binding(nameof(IProcessDialogViewModel.ProcessStatusBackgroundBrush)));
            panel.Children.Add(CreateBoundTextBlock(nameof(IProcessDialogViewModel.Header), FontWeights.Bold));
            panel.Children.Add(CreateBoundTextBlock(nameof(IProcessDialogViewModel.Message), FontWeights.Normal));
            panel.Children.Add(CreateBoundContent(nameof(IProcessDialogViewModel.ProcessStatusImage)));
            var customControl = CreateBoundContent(nameof(IProcessDialogViewModel.CustomControl));
            customControl.SetBinding(VisibilityProperty, new Binding(nameof(IProcessDialogViewModel.ShowCustomControl)) { Converter = new BooleanToVisibilityConverter() });
            panel.Children.Add(customControl);

            var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            buttons.Children.Add(CreateButton("Start", nameof(IProcessDialogViewModel.ProcessCommand)));
            buttons.Children.Add(CreateButton("Next", nameof(IProcessDialogViewModel.NextStepCommand)));
            buttons.Children.Add(CreateButton("Close", nameof(IProcessDialogViewModel.CloseCommand)));
            panel.Children.Add(buttons);
            Content = panel;

            viewModel.RequestClose += OnRequestClose;
            Closed += (sender, e) => viewModel.RequestClose -= OnRequestClose;
        }

        public IProcessDialogViewModel ViewModel { get; }

        private static TextBlock CreateBoundTextBlock(string path, FontWeight fontWeight)
        {
            var textBlock = new TextBlock { FontWeight = fontWeight, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8) };
            textBlock.SetBinding(TextBlock.TextProperty, new Binding(path));
            return textBlock;
        }

        private static ContentControl CreateBoundContent(string path)
        {
            var contentControl = new ContentControl { Margin = new Thickness(0, 0, 0, 8) };
            contentControl.SetBinding(ContentProperty, new Binding(path));
            return contentControl;
        }

        private static Button CreateButton(string label, string commandPath)
        {
            var button = new Button { Content = label, Margin = new Thickness(4, 0, 0, 0), MinWidth = 75 };
            button.SetBinding(Button.CommandProperty, new Binding(commandPath));
            return button;
        }

        private void OnRequestClose(object sender, EventArgs e)
        {
            Close();
        }
    }
}
