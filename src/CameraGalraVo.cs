/*
 * Wraps a WebCamTexture: GetTexture must run first, reading the device list and starting device 0
 * at 480x640 and 30 fps; NextCamera and RequestNewResolution reuse that list and texture.
 */
using UnityEngine;

public class CameraGalraVo : MonoBehaviour
{
    WebCamTexture webCamTexture;
    WebCamDevice[] devices;

    int currentDevice;

    [ContextMenu("Switch")]
    public void NextCamera()
    {
        // Wraps from the last device back to index 0.
        if (currentDevice + 1 >= devices.Length)
            currentDevice = 0;
        else
            currentDevice = currentDevice + 1;
        webCamTexture.Stop();
        webCamTexture.deviceName = devices[currentDevice].name;
        webCamTexture.Play();
    }

    public WebCamTexture GetTexture()
    {
        this.devices = WebCamTexture.devices;

        webCamTexture = new WebCamTexture(480, 640, 30);
        webCamTexture.deviceName = devices[0].name;
        webCamTexture.Play();

        return webCamTexture;
    }

    public WebCamTexture RequestNewResolution(int width, int height)
    {
        webCamTexture.Stop();
        Destroy(webCamTexture);
        webCamTexture = new WebCamTexture(width, height, 30);
        // A new resolution always restarts on device 0, dropping any camera chosen with
        // NextCamera.
        currentDevice = 0;
        webCamTexture.deviceName = devices[0].name;
        webCamTexture.Play();

        return webCamTexture;
    }
}
