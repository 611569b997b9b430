/*
 * Sends a fixed pointer message over the call when one exists.
 */
using UnityEngine;

public class GalraVoCallApp : CallApp
{
    
    public void SendPointer(Vector2 position)
    {
        if(mCall != null)
        {
            mCall.Send($"pointer|test", false);
        }
    }
}
