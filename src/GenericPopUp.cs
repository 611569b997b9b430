/*
 * Shows a modal with a title and a cancel button, plus a valid button when a valid action is
 * given. Each closing path hides the modal first and then runs the callback it stored.
 */
using System;
using UnityEngine;
using TMPro;

public class GenericPopUp : MonoBehaviour
{
    public TMP_Text titleTextObject;
    public TMP_Text validButtonTextObject;
    public TMP_Text cancelButtonTextObject;


    private Action validCallback;
    private Action cancelCallback;

    public void DisplayModal(string title, Action validAction, Action cancelAction, string cancelButton, string validButton)
    {
        gameObject.SetActive(true);
        titleTextObject.text = title;
        cancelButtonTextObject.text = cancelButton;
        cancelCallback = cancelAction;
        
        // A null validAction hides the valid button's parent object, leaving only the cancel
        // button.
        bool showValidButton = validAction is not null;
        
        validButtonTextObject.transform.parent.gameObject.SetActive(showValidButton);
        

        if (showValidButton)
        {
            validButtonTextObject.text = validButton;
            validCallback = validAction;
        }
    }

    public void CloseModal()
    {
        gameObject.SetActive(false);
        // The null check lets a modal be opened with no cancel action.
        cancelCallback?.Invoke();
    }

    public void ValidModal()
    {
        gameObject.SetActive(false);
        validCallback?.Invoke();
    }
}
