// Stand-in for Unity's immediate-mode GUI and editor gizmos: nothing is drawn, these calls do nothing.
namespace UnityEngine
{
    public static class GUI
    {
        public static Color color = Color.white;
    }

    public static class GUILayout
    {
        public static void Label(string text)
        {
        }
    }

    public static class Gizmos
    {
        public static Color color = Color.white;

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
