/*
 * Shows the clinic's consultations as cards in two containers: scheduled ones go under
 * futureRDVTransform with futureRDVPrefab, and unscheduled requests go under RDVrequestTransform
 * with RDVrequestPrefab. Start registers DisplayConsultations with the clinic's consultations
 * manager through SubscribeAndTriggerFutureConsultationsCallback, and OnDestroy removes it again.
 * Each call to DisplayConsultations rebuilds both containers. Cancel and assign actions are passed
 * on to the consultations manager, and RequestScreen gives a consultation to the assign panel.
 */
using UnityEngine;
using System.Collections.Generic;
using MHLab.Patch.Utilities.IO.Json;

using SerializeField = UnityEngine.SerializeField;
using System;

public class ClinicConsultationLister : MonoBehaviour
{
    public RDVCard futureRDVPrefab;
    public RDVCard RDVrequestPrefab;
    public Transform futureRDVTransform;
    public Transform RDVrequestTransform;
    public AssignConsultation assignConsultation;

	private void OnDestroy()
	{
        // Removes the handler so the manager stops calling into a lister whose containers are
        // gone.
        if (ClinicManager.Instance != null && ClinicManager.Instance.consultationsManager != null)
        {
            ClinicManager.Instance.consultationsManager.futureConsultationsCallback -= DisplayConsultations;
        }
    }

	private void DisplayConsultations(List<Consultation> consultations)
    {
        // Clears the cards from the previous call in both containers so the list is rebuilt, not
        // appended to.
        if (futureRDVTransform.childCount > 0)
        {
            for (int i = futureRDVTransform.childCount - 1; i >= 0; i--)
            {
                Destroy(futureRDVTransform.GetChild(i).gameObject);
            }
        }
        if (RDVrequestTransform.childCount > 0)
        {
            for (int i = RDVrequestTransform.childCount - 1; i >= 0; i--)
            {
                Destroy(RDVrequestTransform.GetChild(i).gameObject);
            }
        }
        // The list is walked from last to first, so cards are created in reverse list order. A
        // scheduledAt of DateTime.MinValue marks an unscheduled request, which picks the request
        // container and prefab.
        for (int i = consultations.Count - 1; i >= 0; i--)
        {
            Consultation consultation = consultations[i];
            Transform parent = (consultation.scheduledAt != DateTime.MinValue) ? futureRDVTransform : RDVrequestTransform;
            RDVCard prefab = (consultation.scheduledAt != DateTime.MinValue) ? futureRDVPrefab : RDVrequestPrefab;
            RDVCard g = Instantiate(prefab, Vector3.zero, Quaternion.identity, parent);
            g.FeedConsultation(consultation);
        }
    }
    public void CancelAppointment(RDVCard rDVCard)
    {
        // The cancel request is sent only from the modal's confirm action. Unlike the owner-side
        // lister, this method does not destroy the card.
        InterfaceManager.Instance.RequestModal("Confirmer l'annulation de la consultation ?", () => { ClinicManager.Instance.consultationsManager.CancelAppointment(rDVCard.consultationData.id); }, null, "Fermer", "Valider");
    }
    internal void RequestScreen(Consultation consultationData)
    {
        assignConsultation.FeedConsult(consultationData);
    }
    public void AssignConsultation(int consultId, string date, int vetId)
    {
        // The date string and vet id are passed through unchanged.
        ClinicManager.Instance.consultationsManager.AssignAppointment(consultId, date, vetId);
    }

    // Start is called before the first frame update
    void Start()
    {
        ClinicManager.Instance.consultationsManager.SubscribeAndTriggerFutureConsultationsCallback(DisplayConsultations);
    }
}
