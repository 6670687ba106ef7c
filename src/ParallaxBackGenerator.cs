using UnityEngine;

/// <summary>
/// Builds a custom level's background: layers of the chosen parallax element, tinted from the
/// background colour as the customization screen previews them, moving with the camera.
/// </summary>
public class ParallaxBackGenerator : MonoBehaviour
{
    [SerializeField] private int _layersCount = 3;

    private void Start()
    {
        Sprite sprite = Resources.Load<Sprite>("ParallaxElements/" + App.UserData.ParallaxElement.Value);
        Color backColor = App.BackGroundColors[App.UserData.BackGroundColor.Value];

        for (int i = 0; i < _layersCount; i++)
        {
            var layer = new GameObject("ParallaxLayer" + i, typeof(SpriteRenderer));
            layer.transform.SetParent(transform);
            // Farther layers sit deeper and are tinted closer to the background colour.
            layer.transform.localPosition = new Vector3(0f, 0f, i + 1);

            var spriteRenderer = layer.GetComponent<SpriteRenderer>();
            spriteRenderer.sprite = sprite;
            Color color = Color.Lerp(backColor * 0.5f, backColor, (i + 2) * 0.25f);
            color.a = 1;
            spriteRenderer.color = color;

            // Farther layers follow the camera more: 0.25, 0.5, 0.75.
            layer.AddComponent<Parallax>().Strength = (i + 1) / (float) (_layersCount + 1);
        }
    }
}
