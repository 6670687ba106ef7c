using UnityEngine;

/// <summary>
/// Takes a camera's picture as a blurred texture, used for the level preview.
/// </summary>
public static class ScreenshotAndBlur
{
    private const int BLUR_RADIUS = 2;

    public static Texture2D GetScreenshot(Camera camera, int width, int height)
    {
        var targetTexture = camera.targetTexture;
        var activeTexture = RenderTexture.active;
        var renderTexture = new RenderTexture(width, height, 24);
        camera.targetTexture = renderTexture;
        camera.Render();
        RenderTexture.active = renderTexture;

        var texture = new Texture2D(width, height, TextureFormat.RGBA32, false);
        texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        camera.targetTexture = targetTexture;
        RenderTexture.active = activeTexture;
        Object.Destroy(renderTexture);

        var pixels = Blur(texture.GetPixels(), width, height, 1, 0);
        pixels = Blur(pixels, width, height, 0, 1);
        texture.SetPixels(pixels);
        texture.Apply();
        return texture;
    }

    /// <summary>
    /// One pass of a box blur along (dx, dy); pixels past the edges are left out of the average.
    /// </summary>
    private static Color[] Blur(Color[] pixels, int width, int height, int dx, int dy)
    {
        var result = new Color[pixels.Length];
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                Color sum = Color.clear;
                int count = 0;
                for (int k = -BLUR_RADIUS; k <= BLUR_RADIUS; k++)
                {
                    int px = x + k * dx;
                    int py = y + k * dy;
                    if (px < 0 || px >= width || py < 0 || py >= height)
                        continue;
                    sum += pixels[py * width + px];
                    count++;
                }
                result[y * width + x] = sum / count;
            }
        }
        return result;
    }
}
