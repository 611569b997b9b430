using EasyMobile;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using Media = EasyMobile.Media;

public class AndroidImageLoader : MonoBehaviour
{
    public ImageDisplayer displayer;

    public void AskForImage()
    {
        Media.Gallery.Pick(GalleryPickCallback);
    }

    public void UpdateDisplayImage(Texture2D texture)
    {
        // Null textures are ignored.
        if (texture == null) return;

        displayer.Display(texture);
        InterfaceManager.Instance.ShowLoadingScreen(false);
    }

    private void LoadImageCallback(string error, Texture2D image)
    {
        if (error != null)
        {
            NativeUI.Alert("Load Image", "Error: " + error);
            InterfaceManager.Instance.ShowLoadingScreen(false);
            return;
        }

        UpdateDisplayImage(image);
    }

    /// <summary>
    /// Callback to handle image picking.
    /// </summary>
    /// <param name="error">If there was an error then this will describle the issue, otherwise it'll be null.</param>
    /// <param name="result">If there wasn't an error then this will hold the image file path and MIME type (e.g. image/jpeg).</param>
    public void GalleryPickCallback(string error, EasyMobile.MediaResult[] result)
    {        
        // Handle error.
        if (error != null)
        {
            // The modal shows the error text and has no actions bound to either button.
            InterfaceManager.Instance.RequestModal(error ?? "Unknown error.", null, null, "Annuler", "Valider");
            return;
        }

        // Only the first picked item is loaded, even if several are returned.
        if (result != null)
        {
            // Shown before loading starts; hidden once a texture arrives or the load fails.
            InterfaceManager.Instance.ShowLoadingScreen(true);
            result[0].LoadImage(LoadImageCallback, -1);
        }
    }

}
