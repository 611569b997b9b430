/*
 * Holds references to a warning sign and rdvButton; Start is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class CheckClinicCode : MonoBehaviour
{
    public GameObject warningSign;
    public Button rdvButton;
    void Start()
    {
        
    }
}
