// Stand-in for the host application's instrument framework string resources (NationalInstruments.InstrumentFramework.Resources.Strings), plain readable values.
namespace NationalInstruments.InstrumentFramework.Resources
{
    public static class Strings
    {
        public static string Auto => "Auto";

        public static string Channel => "Channel";

        public static string ChannelLimitReachedWarningMessage => "Only {0} channels can be acquired when the capture time is longer than {1} s; up to {2} channels can be acquired otherwise.";

        public static string ChartLimitReachedWarningMessage => "The maximum number of charts has been reached.";

        public static string HorizontalAndAcquisition => "Horizontal and Acquisition";

        public static string InvalidDataFormatErrorDescription => "The data format is not valid.";

        public static string LoadFileErrorDescription => "The file {0} could not be loaded. ";

        public static string NoActiveChannels => "No active channels";

        public static string NotAvailable => "N/A";

        public static string Off => "Off";

        public static string OhmsFull => "Ohms";

        public static string On => "On";

        public static string Pins => "Pins";

        public static string RunStop => "Run/Stop";

        public static string Step => "Step";

        public static string StepCount => "Step Count";

        public static string TestStandExportErrorForDebugControlMode => "The configuration cannot be part of a sequencer session export while debugging in control mode.";

        public static string Timing => "Timing";

        public static string UnmappedChannels => "Unmapped Channels";

        public static string YAxis => "Y-Axis";
    }
}
