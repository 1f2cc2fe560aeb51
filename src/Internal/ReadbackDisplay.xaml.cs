/*
 * Code-behind for the readback display control. It binds the control to its
 * ReadbackDisplayViewModel and records, for the view's lifetime, whether the control sits in the
 * tier-one panel.
 */
using System.Windows;
using System.Windows.Controls;
using NationalInstruments.InstrumentFramework.Controls;

namespace NationalInstruments.InstrumentFramework.Vps.Internal
{
    internal partial class ReadbackDisplayView : UserControl
    {
        internal ReadbackDisplayView(ReadbackDisplayViewModel readbackDisplayViewModel, bool isHostedInTierOne)
        {
            InitializeComponent();
            DataContext = readbackDisplayViewModel;
            IsHostedInTierOne = isHostedInTierOne;
        }

        public bool IsHostedInTierOne { get; }
    }
}
