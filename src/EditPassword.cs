/*
 * Clinic password change panel. Display clears all three fields, and Confirm checks that both new
 * entries match before calling ChangePassword. The panel hides only on success; on failure
 * ClinicManager shows the error and the panel stays open.
 */
using MHLab.Patch.Utilities.IO.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class EditPassword : MonoBehaviour
{
    public TMP_InputField oldPw;
    public TMP_InputField newPw1;
    public TMP_InputField newPw2;

    public void Display()
    {
        oldPw.text = "";
        newPw1.text = "";
        newPw2.text = "";
        gameObject.SetActive(true);
    }
    public void Confirm()
    {
        if (newPw1.text != newPw2.text)
        {
            InterfaceManager.Instance.RequestModal("Les mots de passe ne sont pas identiques", null, null, "OK", "Valider");
            return;
        }
        ClinicManager.Instance.ChangePassword(oldPw.text, newPw1.text, () => { gameObject.SetActive(false); });
    }
}
