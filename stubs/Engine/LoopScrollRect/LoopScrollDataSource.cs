// Stand-in for UnityEngine.UI.LoopScrollDataSource (LoopScrollRect): fills a cell of a loop scroll rect with the data of its index.
namespace UnityEngine.UI
{
    public abstract class LoopScrollDataSource
    {
        public abstract void ProvideData(Transform transform, int idx);
    }
}
