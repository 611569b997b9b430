/*
 * Password prompt that clears both fields and shows itself. Confirm then hides the panel and
 * passes the text to the callback from the latest RequestConfirmation, but only when the two
 * entries match.
 */
using MHLab.Patch.Utilities.IO.Json;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using System;
public class ConfirmPassword : MonoBehaviour
{
    private Action<string> validationCallback;
    public TMP_InputField pw1;
    public TMP_InputField pw2;

    public void RequestConfirmation(Action<string> callback)
    {
        pw1.text = "";
        pw2.text = "";
        validationCallback = callback;
        gameObject.SetActive(true);
    }
    public void Confirm()
    {
        // A mismatch leaves the panel open and keeps the callback pending.
        if (pw1.text != pw2.text)
        {
            InterfaceManager.Instance.RequestModal("Les mots de passe ne sont pas identiques", null, null, "OK", "Valider");
            return;
        }
        gameObject.SetActive(false);
        validationCallback?.Invoke(pw1.text);
    }
    void Update()
    {

    }
}
