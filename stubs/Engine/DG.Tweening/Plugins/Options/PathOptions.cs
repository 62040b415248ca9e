// Stand-in for DG.Tweening.Plugins.Options.PathOptions: the options slot of a TweenerCore (no options are simulated).
namespace DG.Tweening.Plugins.Options
{
    public struct PathOptions
    {
    }
}
