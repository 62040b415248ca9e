// Stand-in for DG.Tweening.Plugins.Options.ColorOptions: the options slot of a TweenerCore (no options are simulated).
namespace DG.Tweening.Plugins.Options
{
    public struct ColorOptions
    {
    }
}
