// Stand-in for the host application's composition host: the container the host hands to the plug-in's view models.
namespace NationalInstruments.Composition
{
    public class CompositionHost : ICompositionHost
    {
    }
}
