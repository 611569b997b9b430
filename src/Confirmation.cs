/*
 * Shows a confirmation pop-up under the scene object named "Panels" and hands it the UnityEvent to
 * run on confirmation.
 */
using UnityEngine;
using UnityEngine.Events;

public class Confirmation : MonoBehaviour {
    
    public Transform parentTransform;
    public PopUp prefabPopUp;
    public UnityEvent confirmation;
    public void DisplayPopUp() {
        // The parent is looked up by name on every call, so it overrides any value set in the
        // inspector. A "Panels" object must exist in the scene.
        parentTransform = GameObject.Find("Panels").transform;
        PopUp popup = GameObject.Instantiate(prefabPopUp, parentTransform);
        popup.Feedback(confirmation);
    }

}
