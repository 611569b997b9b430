using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The call screen: the local camera and the remote video images, and the join.
/// </summary>
public class CallAppUi : MonoBehaviour
{
    public CallApp app;
    public CameraGalraVo cameraGalraVo;
    public RawImage uLocalVideoImage;
    public RawImage uRemoteVideoImage;

    /// <summary>
    /// Starts the local camera in uLocalVideoImage, then joins the room.
    /// </summary>
    public void JoinButtonPressed(string room)
    {
        uLocalVideoImage.texture = cameraGalraVo.GetTexture();
        app.Join(room);
    }
}
