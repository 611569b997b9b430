/*
 * Fills a call summary panel from the consultation held by the CallManager on the same object as
 * CompteRenduManager. It then sends discount choices and preview button presses on to that
 * CompteRenduManager.
 */
using System;
using TMPro;
using UnityEngine;

public class FindCompteRenduManager : MonoBehaviour
{
    private CompteRenduManager crm;
    private Consultation consultation;

    public TMP_Text typeTextObject;
    public TMP_Text durationTextObject;
    public TMP_Text priceTextObject;
    public RadioButtonGroup discountRadioGroup;
    public TMP_Text fullTextObject;
    public TMP_Text halfTextObject;

    private void Awake()
    {
        crm = FindObjectOfType<CompteRenduManager>();
        CallManager cm = crm.GetComponent<CallManager>();

        consultation = cm.consultation;

        if (consultation != null)
        {
            typeTextObject.text = ConsultationType.GetLabelFromTypeString(consultation.type);
            priceTextObject.text = String.Format("{0}€", consultation.GetTTCPrice());
            // Fills in the "{0}" placeholder in the label's existing text, so the label must hold
            // that placeholder when Awake runs.
            fullTextObject.text = fullTextObject.text.Replace("{0}", String.Format("{0}€", consultation.GetTTCPrice()));
            // Half of the TTC price shown for the full option; 30 gives "15€".
            halfTextObject.text = halfTextObject.text.Replace("{0}", String.Format("{0:0.##}", consultation.GetTTCPrice() * 0.5f) + "€");
        }

        // Only TimeSpan.Minutes and Seconds are shown, so a 65-minute call displays as "5min".
        System.TimeSpan timeSpan = cm.hangUpCallTime-cm.startCallTime;

        durationTextObject.text = String.Format("{0}min {1}sec", timeSpan.Minutes, timeSpan.Seconds);

        // The duration is shown in every case, but the discount choice is only wired up when there
        // is a consultation with a positive base price.
        if (consultation == null || consultation.price <= 0)
        {
            discountRadioGroup.Disable();
            return;
        }
        discountRadioGroup.newSelectedString += SelectedDiscount;
    }

    void SelectedDiscount(string discountValue)
    {
        crm.discountValue = discountValue;
    }

    public void ReportPreview()
    {
        crm.PreviewCR();
    }

    public void PrescriptionPreview()
    {
        crm.PreviewOrdonnance();
    }
}
