// Stand-in for UnityEngine.UI.LoopScrollSendIndexSource (LoopScrollRect): the default data source, which sends "ScrollCellIndex" with the index to the cell's scripts.
using System.Reflection;

namespace UnityEngine.UI
{
    public class LoopScrollSendIndexSource : LoopScrollDataSource
    {
        public static readonly LoopScrollSendIndexSource Instance = new LoopScrollSendIndexSource();

        private LoopScrollSendIndexSource()
        {
        }

        // As transform.SendMessage("ScrollCellIndex", idx): every script on the cell with that method gets it.
        public override void ProvideData(Transform transform, int idx)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            foreach (MonoBehaviour script in transform.GetComponents<MonoBehaviour>())
            {
                MethodInfo method = script.GetType().GetMethod("ScrollCellIndex", flags, null, new[] { typeof(int) }, null);
                method?.Invoke(script, new object[] { idx });
            }
        }
    }
}
