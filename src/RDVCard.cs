/*
 * A card for one consultation. FeedConsultation stores the consultation and fills each text field
 * and object that is assigned, skipping null ones, so any of them can be left unset. The buttons
 * act on the stored consultationData. Cancelling and screen assignment go through the lister
 * components in the scene. The report and the prescription are fetched as PDFs, written under
 * persistentDataPath and opened with the system shell. Starting a consultation shows the live
 * panel.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
public class RDVCard : MonoBehaviour
{
    public Consultation consultationData;
    public TMPro.TMP_Text dateTextObject;
    public TMPro.TMP_Text typeTextObject;
    public TMPro.TMP_Text vetTextObject;
    public TMPro.TMP_Text clinicTextObject;
    public TMPro.TMP_Text priceTextObject;
    public TMPro.TMP_Text ownerTextObject;
    public TMPro.TMP_Text ownerPhoneTextObject;
    public AnimalIcon icon;

    public GameObject refundGameObject;
    public GameObject cancelButton;
    public GameObject editGameObject;
    public TMPro.TMP_Text startText;

    public void CancelAppointment()
    {
        // Each lister is looked up and called only if present, so the card works under either one.
        FindObjectOfType<ConsultationLister>()?.CancelAppointment(this);
        FindObjectOfType<ClinicConsultationLister>()?.CancelAppointment(this);
    }

    public void OpenCR()
    {
        GalraVoRequests.GetReport(
            consultationData.id, 
            (report) => 
            {
                string filePath = Application.persistentDataPath;
                // The file name comes from the consultation reference, so opening the same report
                // again overwrites the earlier file.
                filePath += "/Compte-rendu " + consultationData.reference + ".pdf";
                File.WriteAllBytes(filePath, report.Data);
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(filePath) { UseShellExecute = true });
            }, 
            InterfaceManager.Instance.ShowError);
    }
    public void OpenOrdonnance()
    {
        GalraVoRequests.GetOrdonnance(
            consultationData.id,
            (ordonnance) =>
            {
                string filePath = Application.persistentDataPath;
                filePath += "/Ordonnance " + consultationData.reference + ".pdf";
                File.WriteAllBytes(filePath, ordonnance.Data);
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(filePath) { UseShellExecute = true });
            },
            InterfaceManager.Instance.ShowError);
    }

    public void RequestAssignScreen()
    {
        // Unlike CancelAppointment, this call has no null check, so a ClinicConsultationLister
        // must exist in the scene.
        FindObjectOfType<ClinicConsultationLister>().RequestScreen(consultationData);
    }

    public void StartConsultation(CustomPanel livePanel)
    {
        // A consultation that is already hung up goes straight to the live panel. Otherwise the
        // panel opens only after LiveConnect succeeds, and a failure shows an error.
        if (consultationData.status == Consultation.STATUS.HANGED)
        {
            InterfaceManager.Instance.ShowScreen(livePanel, consultationData, false);
            return;
        }

        GalraVoRequests.LiveConnect(
            consultationData.id,
            (val) =>
            {
                InterfaceManager.Instance.ShowScreen(livePanel, consultationData, false);
            },
            InterfaceManager.Instance.ShowError
            );
    }
    public void FeedConsultation(Consultation consult)
    {
        consultationData = consult;

        icon.Init(consult.animal);

        string traductedText = "";
        // Unknown or missing type codes fall through to "Aucun".
        switch (consult.type)
        {
            case "CONSLT":
                traductedText = "Médecine générale"; break;
            case "POSTOP":
                traductedText = "Suivi"; break;
            case "PREVNT":
                traductedText = "Prévention"; break;
            case "URGNCY":
                traductedText = "Urgence"; break;
            default:
                traductedText = "Aucun"; break;
        }
        if (typeTextObject != null)
            typeTextObject.text = traductedText + ".";
        // A scheduledAt of DateTime.MinValue takes the "en attente de validation" branch for both
        // the date and the vet.
        if (consult.scheduledAt != DateTime.MinValue)
        {

            if (dateTextObject != null)
                dateTextObject.text = consult.scheduledAt.ToString("f", System.Globalization.CultureInfo.CreateSpecificCulture("fr-FR"));
            if (vetTextObject != null)
                vetTextObject.text = $"{consult.vetFirstname} {consult.vetLastname}.";
            // A scheduled time already in the past hides the cancel button.
            if(consult.scheduledAt.CompareTo(DateTime.Now) < 0 && cancelButton != null)
            {
                cancelButton.SetActive(false);
            }
        }
        else
        {
            if (dateTextObject != null)
                dateTextObject.text = "(en attente de validation)";
            if (vetTextObject != null)
                vetTextObject.text = "(en attente de validation)";
        }

        if (clinicTextObject != null)
            clinicTextObject.text = consult.clinicName + ".";
        if (priceTextObject != null)
        {
            // The price shown is the TTC price minus any refund; for example, 50 with a refund of
            // 10 shows "40€.".
            priceTextObject.text = $"{consult.GetTTCPrice() - consult.refundAmount}€.";
        }
        if (ownerTextObject != null)
        {
            ownerTextObject.text = consult.owner.GetFormattedName(true);
        }
        if (ownerPhoneTextObject != null)
        {
            ownerPhoneTextObject.text = consult.owner.phone;
        }

        if (refundGameObject != null)
        {
            // Any non-zero refundAmount, whatever its sign, shows the refund object.
            if (consult.refundAmount != 0)
            {
                refundGameObject.SetActive(true);
            }
            else
            {
                refundGameObject.SetActive(false);
            }
        }

        if (editGameObject != null)
        {
            // The edit object is shown only before the consultation has started. A hang-up time
            // takes precedence over a start time, so "Finaliser" wins over "Reprendre", and in the
            // remaining case startText is left untouched.
            editGameObject.SetActive(false);

            if(consult.hungUpAt > DateTime.MinValue)
            {
                startText.text = "Finaliser la consultation";
            }
            else if(consult.startedAt > DateTime.MinValue)
            {
                startText.text = "Reprendre la consultation";
            }
            else
            {
                editGameObject.SetActive(true);
            }
        }
    }
}
