// Stand-in for the host application's numeric controls: the interaction modes of the numeric text box.
using System;

namespace NationalInstruments.Controls
{
    [Flags]
    public enum NumericTextBoxInteractionModes
    {
        None = 0,
        ButtonClicks = 1,
        ArrowKeys = 2,
        TextInput = 4,
        SpinButtons = 8,
        TextBox = 16,
        EmptyAllowed = 32,
        ChangeValueOnChange = 64,
        Entry = ArrowKeys | TextInput,
        Value = ButtonClicks | ArrowKeys | TextInput,
        NumericPopupAndKeyboard = Value | 128,
        MinimumDefaultMaximum = Value | 256,
        SignificantDigits35 = Value | 512
    }
}
