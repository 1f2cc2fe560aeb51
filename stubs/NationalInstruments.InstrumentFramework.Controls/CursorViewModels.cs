// Stand-in for the host application's cursor view models: the view side of a pair of time-domain cursors (their graph handles and the "place cursor here" context menu).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using NationalInstruments.InstrumentFramework.Controls;
using NationalInstruments.InstrumentFramework.Controls.Menu;

namespace NationalInstruments.InstrumentFramework.Cursors
{
    public class CursorViewModel : BaseViewModel
    {
        private readonly IInstrumentViewModel _instrumentViewModel;

        public CursorViewModel(IInstrumentViewModel instrumentViewModel, ITimeDomainCursor cursor, string name)
        {
            _instrumentViewModel = instrumentViewModel;
            Cursor = cursor;
            Name = name;
            HorizontalHandle = new GraphPositionViewModel
            {
                Position = cursor.Position.CurrentValue,
                PositionChangeCompletedCommand = new RelayCommand(parameter => CommitPosition(HorizontalHandle.Position))
            };
        }

        public ITimeDomainCursor Cursor { get; }

        public string Name { get; }

        public GraphPositionViewModel HorizontalHandle { get; }

        public string Source => Cursor.Source.CurrentValue;

        public void Place(double position, string source)
        {
            HorizontalHandle.Position = position;
            _instrumentViewModel.Instrument.UpdateHardwareWithAction(new UpdateAction(() =>
            {
                Cursor.Position.CurrentValue = position;
                if (!string.IsNullOrEmpty(source))
                {
                    Cursor.Source.CurrentValue = source;
                }
            }));
            NotifyPropertyChanged(nameof(Source));
        }

        public void UpdateFromCursor()
        {
            HorizontalHandle.Position = Cursor.Position.CurrentValue;
            NotifyPropertyChanged(nameof(Source));
        }

        private void CommitPosition(double position)
        {
            _instrumentViewModel.Instrument.UpdateHardwareWithAction(new UpdateAction(() => Cursor.Position.CurrentValue = position));
        }
    }

    public class CursorCollectionViewModel : BaseViewModel
    {
        private readonly Action<CursorViewModel, string, CreateContextMenuRoutedEventArgs> _placeCursorHandler;

        public CursorCollectionViewModel(IInstrumentViewModel instrumentViewModel, ITimeDomainCursorCollection cursorCollection, Action<CursorViewModel, string, CreateContextMenuRoutedEventArgs> placeCursorHandler)
        {
            CursorCollection = cursorCollection;
            _placeCursorHandler = placeCursorHandler;
            CursorOne = new CursorViewModel(instrumentViewModel, cursorCollection.CursorOne, "Cursor 1");
            CursorTwo = new CursorViewModel(instrumentViewModel, cursorCollection.CursorTwo, "Cursor 2");

            var actionList = AttributeActionListFactory.CreateViewModelAttributeActionList(NotifyPropertyChanged);
            actionList.Add(cursorCollection.CursorOne.Position, CursorOne.UpdateFromCursor);
            actionList.Add(cursorCollection.CursorOne.Source, CursorOne.UpdateFromCursor);
            actionList.Add(cursorCollection.CursorTwo.Position, CursorTwo.UpdateFromCursor);
            actionList.Add(cursorCollection.CursorTwo.Source, CursorTwo.UpdateFromCursor);
            instrumentViewModel.AddAttributeActionList(actionList);
        }

        public ITimeDomainCursorCollection CursorCollection { get; }

        public CursorViewModel CursorOne { get; }

        public CursorViewModel CursorTwo { get; }

        public static (double, double) PointOfRightClickAsPercentagesRelativeToSourceVisual(CreateContextMenuRoutedEventArgs contextMenuRoutedEventArgs)
        {
            var sourceVisual = (contextMenuRoutedEventArgs.OriginalSource ?? contextMenuRoutedEventArgs.Source) as FrameworkElement;
            if (sourceVisual == null || sourceVisual.ActualWidth <= 0 || sourceVisual.ActualHeight <= 0)
            {
                return (0.5, 0.5);
            }

            return (contextMenuRoutedEventArgs.Position.X / sourceVisual.ActualWidth, contextMenuRoutedEventArgs.Position.Y / sourceVisual.ActualHeight);
        }

        public void PlaceCursors(CursorViewModel cursorViewModel, double xValue, double yValue, string channelString)
        {
            cursorViewModel.Place(xValue, channelString);
        }

        public void BuildPlaceCursorCommands(MenuBuilder menu, CreateContextMenuRoutedEventArgs contextMenuRoutedEventArgs, int channelCount, IEnumerable<IChannel> channels)
        {
            var channelList = channels.ToList();
            if (channelCount == 0)
            {
                return;
            }

            double weight = 0.1;
            foreach (var cursor in new[] { CursorOne, CursorTwo })
            {
                string label = "Place " + cursor.Name + " Here";
                if (channelCount == 1)
                {
                    var channel = channelList.First();
                    menu.AddMenu(MenuItemFactory.CreateMenuItem(CreatePlaceCommand(cursor, channel, contextMenuRoutedEventArgs), label, weight, null));
                }
                else
                {
                    using (menu.AddMenuGroup(MenuItemFactory.CreateMenuItem(label, weight)))
                    {
                        double channelWeight = 0.0;
                        foreach (var channel in channelList)
                        {
                            menu.AddMenu(MenuItemFactory.CreateMenuItem(CreatePlaceCommand(cursor, channel, contextMenuRoutedEventArgs), channel.Alias.CurrentValue, channelWeight, null));
                            channelWeight += 0.01;
                        }
                    }
                }

                weight += 0.01;
            }
        }

        private RelayCommand CreatePlaceCommand(CursorViewModel cursor, IChannel channel, CreateContextMenuRoutedEventArgs contextMenuRoutedEventArgs)
        {
            return new RelayCommand(parameter => _placeCursorHandler(cursor, channel.Name.CurrentValue, contextMenuRoutedEventArgs));
        }
    }
}
