/*
 * Component that also runs in edit mode; its only method is empty.
 */
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class FuckIt : MonoBehaviour
{   
    void TryDisplayDate()
    {
    }
}
