// Stand-in for the host application's value presenters: the formatters that a slider label shows its value with.
namespace NationalInstruments.Controls.Primitives
{
    public abstract class ValuePresenter
    {
        public string Format { get; set; }
    }

    public class GeneralValueFormatter : ValuePresenter
    {
    }

    public class SystemInternationalFormatter : ValuePresenter
    {
    }
}
