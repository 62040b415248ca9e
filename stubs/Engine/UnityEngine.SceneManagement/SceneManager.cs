// Stand-in for UnityEngine.SceneManagement.SceneManager: the game never loads another scene, so it is empty; it keeps the
// namespace that some panels import.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}
