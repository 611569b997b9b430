/*
 * Shows the current date and time in French, title-cased, and refreshes it every frame. The
 * ContentSizeFitter sizes the text once in Start and is then disabled.
 */
using TMPro;
using UnityEngine;
using System.Globalization;
using System;
using UnityEngine.UI;

public class CurrentDateTime : MonoBehaviour
{
    TMP_Text text;
    ContentSizeFitter contentSizeFitter;

    // Start is called before the first frame update
    void Start()
    {
        text = GetComponent<TMP_Text>();
        contentSizeFitter = GetComponent<ContentSizeFitter>();
        SetText();
        // The layout is fitted once to the first text and the fitter is then turned off, so the
        // per-frame updates do not keep resizing it.
        contentSizeFitter.SetLayoutHorizontal();
        contentSizeFitter.enabled = false;
    }

    void SetText() {
        // Day and month names come from the fr-FR culture. ToTitleCase with the current culture
        // then capitalises the first letter of each word, for example "lundi" becomes "Lundi".
        text.text = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(DateTime.Now.ToString("dddd d MMMM yyyy - HH:mm:ss", CultureInfo.CreateSpecificCulture("fr-FR")));
    }

    // Update is called once per frame
    void Update()
    {
        SetText();
    }
}
