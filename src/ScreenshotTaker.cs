/*
 * Copies the texture shown by this object's RawImage, turns it a quarter clockwise and mirrors it
 * left to right. It then either displays the result and sends a screenshot order through callApp,
 * or stores it in picturesRoaster. Each intermediate texture is destroyed once the next one has
 * been built from it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenshotTaker : MonoBehaviour
{
    RawImage source;
    public PicturesRoaster picturesRoaster;
    public bool local = false;
    public CallApp callApp;
    // Start is called before the first frame update
    void Start()
    {
        source = GetComponent<RawImage>();
    }

    Texture2D FlipTexture(Texture2D original)
    {
        Texture2D result = new Texture2D(original.width, original.height);
        for (int x = 0; x < result.width; x++)
        {
            for (int y = 0; y < result.height; y++)
            {
                // Mirrors left to right: column x goes to width - x - 1, so in a 4-wide texture
                // column 0 lands in column 3.
                result.SetPixel(result.width - x - 1, y, original.GetPixel(x,y));
            }
        }
        result.Apply();
        return result;
    }

    Texture2D rotateTexture(Texture2D originalTexture, bool clockwise)
    {
        Color32[] original = originalTexture.GetPixels32();
        Color32[] rotated = new Color32[original.Length];
        int w = originalTexture.width;
        int h = originalTexture.height;

        int iRotated, iOriginal;

        for (int j = 0; j < h; ++j)
        {
            for (int i = 0; i < w; ++i)
            {
                // The output is h wide and w tall, and source pixel (i, j) lands at (i + 1) * h -
                // j - 1. With w = 3 and h = 2, pixel (0,0) goes to index 1 and (2,1) to index 4.
                iRotated = (i + 1) * h - j - 1;
                // Reading the source from its last pixel backwards adds a half turn to the mapping
                // used when clockwise is false.
                iOriginal = clockwise ? original.Length - 1 - (j * w + i) : j * w + i;
                rotated[iRotated] = original[iOriginal];
            }
        }

        Texture2D rotatedTexture = new Texture2D(h, w);
        rotatedTexture.SetPixels32(rotated);
        rotatedTexture.Apply();
        return rotatedTexture;
    }

    [ContextMenu("Screenshot")]
    public void Screenshot()
    {
        // Requires source.texture to be a Texture2D, or the cast throws.
        Texture2D s = new Texture2D(source.texture.width, source.texture.height, ((Texture2D)source.texture).format, false, false);
        s.SetPixels(((Texture2D)source.texture).GetPixels());
        s.Apply();
        Texture2D rotated = rotateTexture(s, true);
        Destroy(s);
        s = FlipTexture(rotated);
        Destroy(rotated);
        // Without a callApp, even a local taker stores the picture instead of displaying it.
        if (local && callApp != null)
        {
            picturesRoaster.DisplayPicture(s);
            callApp.SendScreenshotOrder();
        }
        else
        {
            picturesRoaster.StorePicture(s);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
