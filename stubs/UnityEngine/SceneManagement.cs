// Stand-in for Unity's UnityEngine.SceneManagement: only the namespace, which MainMenu.cs imports; nothing in it is called.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
    }
}
