// Stand-in for Unity's UnityEngine.SceneManagement: the active scene's name and index, read from the loaded level.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() =>
            new Scene { name = Application.loadedLevelName, buildIndex = Application.loadedLevel };
    }
}
