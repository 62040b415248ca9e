// Stand-in engine internal: a field value that Object.Instantiate replaces with a copy of its own making.
namespace UnityEngine
{
    /// <summary>
    /// When Object.Instantiate copies a component, each field value that implements this interface is
    /// replaced by CloneForInstantiate() (UnityEvents, for example, return a fresh event without the
    /// listeners that code added at run time).
    /// </summary>
    public interface ICloneOnInstantiate
    {
        object CloneForInstantiate();
    }
}
