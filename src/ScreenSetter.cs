using UnityEngine;

public class ScreenSetter : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Locks the screen to portrait by disabling every other autorotation.
        Screen.orientation = ScreenOrientation.Portrait;
        Screen.autorotateToLandscapeLeft = false;
        Screen.autorotateToLandscapeRight = false;
        Screen.autorotateToPortraitUpsideDown = false;
    }
}
