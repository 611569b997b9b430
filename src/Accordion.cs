/*
 * Fills a collapsible consultation row from the RDVCard on the same object, then flips its
 * expanded state on each Toggle call, swapping the plus and minus icons and showing or hiding the
 * listed objects together.
 */
using TMPro;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class Accordion : MonoBehaviour
{
    public GameObject plusGO;
    public GameObject moinsGO;
    public List<GameObject> objectsToToggle;

    public TMP_Text dateTextObject;
    public TMP_Text descriptionTextObject;


    /// <summary>
    /// Starts false, so the first Toggle expands: minus shown, plus hidden, listed objects
    /// activated.
    /// </summary>
    bool active;

    void Start()
    {
        Consultation consult = GetComponent<RDVCard>().consultationData;
        dateTextObject.text = consult.scheduledAt.ToString("f", CultureInfo.CreateSpecificCulture("fr-FR"));
        descriptionTextObject.text = ConsultationType.GetLabelFromTypeString(consult.type) + " - " + consult.animal.name;
    }

    public void Toggle()
    {
        active = !active;
        plusGO.SetActive(!active);
        moinsGO.SetActive(active);

        foreach (GameObject go in objectsToToggle)
        {
            go.SetActive(active);
        }
    }
}
