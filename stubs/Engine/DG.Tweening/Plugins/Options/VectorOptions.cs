// Stand-in for DG.Tweening.Plugins.Options.VectorOptions: the options slot of a TweenerCore (no options are simulated).
namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions
    {
    }
}
