// Stand-in for Unity's Camera: settings only. The renderer is not rebuilt: Render clears the target texture to the
// background colour and draws nothing. Screen/world conversions are those of an orthographic camera over the fixed
// Screen (orthographicSize is half the screen height in world units).
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public bool orthographic = true;
        public float orthographicSize = 5f;
        public float fieldOfView = 60f;
        public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public RenderTexture targetTexture;

        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The enabled camera tagged MainCamera, else the first enabled camera of the scene.</summary>
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (var camera in FindObjectsOfType<Camera>())
                {
                    if (!camera.isActiveAndEnabled)
                        continue;
                    if (camera.CompareTag("MainCamera"))
                        return camera;
                    if (first == null)
                        first = camera;
                }
                return first;
            }
        }

        /// <summary>Clears the target texture to the background colour; nothing is drawn.</summary>
        public void Render()
        {
            if (targetTexture != null)
                System.Array.Fill(targetTexture.Pixels, backgroundColor);
        }

        /// <summary>Screen pixels (z: distance in front of the camera) to a world point.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unit = WorldUnitsPerPixel;
            var local = new Vector3((position.x - Screen.width * 0.5f) * unit, (position.y - Screen.height * 0.5f) * unit, position.z);
            return transform.position + transform.rotation * local;
        }

        /// <summary>A world point to screen pixels (z: distance in front of the camera).</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float unit = WorldUnitsPerPixel;
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3(local.x / unit + Screen.width * 0.5f, local.y / unit + Screen.height * 0.5f, local.z);
        }

        private float WorldUnitsPerPixel => orthographicSize / (Screen.height * 0.5f);
    }
}
