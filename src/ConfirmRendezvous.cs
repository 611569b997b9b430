/*
 * Confirmation screen for an owner's booking. It receives a ScheduleConsultation.SchedulePayload,
 * fills the labels, and on submit sends the schedule request. A free booking refreshes future
 * consultations and shows consultOKPanel. A paid one reads data.consultationId from the response
 * and opens the payment page first. A payment failure opens a modal, and a request failure
 * re-enables the submit button and shows the error.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;
public class ConfirmRendezVous : MonoBehaviour, IPayloadReceiver
{
    public CustomPanel consultOKPanel;
    public TMP_Text button;
    public TMP_Text animalTextObject;
    public TMP_Text consultationTypeTextObject;
    public TMP_Text clinicTextObject;
    public TMP_Text priceTextObject;
    private ScheduleConsultation.SchedulePayload consultation;

    public void ReceivedPayload(object payload)
    {
        // The cast yields null for a payload of any other type.
        consultation = payload as ScheduleConsultation.SchedulePayload;
        UpdateView();
    }

    public void SubmitConsultation()
    {
        OwnerRequests.ScheduleConsultation(consultation.data, (x) =>
        {
            // A price of 0 skips the payment step.
            if (consultation.price == 0)
            {
                Debug.Log("Free consultation");
                OwnerManager.Instance.consultationsManager.UpdateFutureConsultations();
                InterfaceManager.Instance.ShowScreen(consultOKPanel);
            }
            else
            {
                Debug.Log("Paid consultation");
                x.GetField("data", (data) =>
                {
                    data.GetField("consultationId", (consultationID) =>
                    {
                        // The GalraVoPayment component must be on this same GameObject. Refresh
                        // and the confirmation panel follow only on payment success.
                        GetComponent<GalraVoPayment>().ServePaymentWebpage(int.Parse(JSONUtilities.GetCleanString(consultationID)), () =>
                        {
                            OwnerManager.Instance.consultationsManager.UpdateFutureConsultations();
                            InterfaceManager.Instance.ShowScreen(consultOKPanel);
                        }, (code, message) =>
                        {
                            InterfaceManager.Instance.RequestModal("Paiement échoué pour raison : " + code + " - " + message, null, null, "Annuler", "Valider");
                        });
                    }, JSONUtilities.FailedGetField);
                }, JSONUtilities.FailedGetField);
            }
        }, (error) =>
        {
            // The submit button is made clickable again so the request can be retried.
            button.GetComponentInParent<Button>().interactable = true;
            InterfaceManager.Instance.ShowError(error);
        });
    }
    public void UpdateView()
    {
        // The button label matches the branch SubmitConsultation will take for this price.
        button.text = (consultation.price == 0) ? "Envoyer ma demande de rendez-vous" : "Procéder au paiement";
        animalTextObject.text = "<b>Animal concerné :</b> " + consultation.animalLabel + ".";
        consultationTypeTextObject.text = "<b>Type de consultation :</b> " + consultation.consultationTypeLabel + ".";
        clinicTextObject.text = "<b>Votre clinique :</b> " + consultation.clinicLabel + ".";
        priceTextObject.text = "<b>Tarif :</b> " + consultation.priceLabel + ".";
    }
}
