using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows a picture in a RawImage and gives it back scaled down for upload.
/// </summary>
public class ImageDisplayer : MonoBehaviour
{
    public RawImage image;
    public int maxSize = 512;

    public void Display(Texture2D texture)
    {
        image.texture = texture;
    }

    /// <summary>
    /// Nearest-pixel scaling that keeps the aspect ratio, so the longest side is at most maxSize.
    /// A texture already small enough is returned as is. Example: 2048x1024 gives 512x256.
    /// </summary>
    public Texture2D GetResizedTexture()
    {
        Texture2D source = image.texture as Texture2D;
        int longest = Math.Max(source.width, source.height);
        if (longest <= maxSize) return source;

        int width = Math.Max(1, source.width * maxSize / longest);
        int height = Math.Max(1, source.height * maxSize / longest);
        Color32[] from = source.GetPixels32();
        Color32[] to = new Color32[width * height];
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                to[y * width + x] = from[(y * source.height / height) * source.width + x * source.width / width];
            }
        }

        Texture2D result = new Texture2D(width, height);
        result.SetPixels32(to);
        result.Apply();
        return result;
    }
}
