/*
 * Opens the vet popup, with no vet and the flag set, whenever a non-null payload arrives.
 */
using UnityEngine;

public class AddFirstVet : MonoBehaviour, IPayloadReceiver
{
    public VetPopUp vetPopUp;

    public void ReceivedPayload(object payload)
    {
        if (payload != null)
            vetPopUp.Activate(null, true);
    }
}
