/*
 * Owner-side consultation list that subscribes to the owner's consultations manager in Start and
 * rebuilds one card per consultation under its own transform on each update. The earliest
 * scheduled consultation is also shown in nextConsult. startConsultButton is enabled only when
 * that consultation starts within 15 minutes or has already begun. Cancelling asks for
 * confirmation and removes the card at once.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using MHLab.Patch.Utilities.IO.Json;

using SerializeField = UnityEngine.SerializeField;
using System;

public class ConsultationLister : MonoBehaviour
{
    public RDVCard prefab;
    public RDVCard nextConsult;
    public Button startConsultButton;

    void Start()
    {
        OwnerManager.Instance.consultationsManager.SubscribeAndTriggerFutureConsultationsCallback(DisplayConsultations);
    }

    public void CancelAppointment(RDVCard consultationCard)
    {
        InterfaceManager.Instance.RequestModal("Confirmer l'annulation de la consultation ?", () =>
        {
            OwnerManager.Instance.consultationsManager.CancelAppointment(consultationCard.consultationData.id);
            // The card is destroyed right after the cancel request is made, without waiting for
            // the server reply.
            Destroy(consultationCard.gameObject);
        }, null, "Fermer", "Valider");
    }

	private void OnDestroy()
	{
        if (OwnerManager.Instance != null && OwnerManager.Instance.consultationsManager != null)
        {
            OwnerManager.Instance.consultationsManager.futureConsultationsCallback -= DisplayConsultations;
        }
    }

	private void DisplayConsultations(List<Consultation> consultations)
    {
        if (transform.childCount > 0)
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                Destroy(transform.GetChild(i).gameObject);
            }
        }
        // Tracks the earliest scheduledAt among scheduled consultations.
        Consultation firstConsultation = null;
        foreach (Consultation consult in consultations)
        {
            RDVCard g = Instantiate(prefab, Vector3.zero, Quaternion.identity, transform);
            g.FeedConsultation(consult);
            // Unscheduled ones (MinValue) still get a card but are never chosen as next.
            if(consult.scheduledAt != DateTime.MinValue)
            {
                if(firstConsultation == null || consult.scheduledAt.CompareTo(firstConsultation.scheduledAt) < 0)
                {
                    firstConsultation = consult;
                }

            }
        }
        nextConsult.gameObject.SetActive(firstConsultation != null);
        startConsultButton.interactable = (firstConsultation != null);
        if (firstConsultation != null)
        {
            nextConsult.FeedConsultation(firstConsultation);
            // If the consultation is at 10:20 and it is now 10:10, the 10-minute gap is at most
            // 15, so the button is enabled. At 10:00 the gap is 20 minutes, so it is disabled. A
            // start time in the past gives a negative gap and also enables it. This is computed
            // only when the list is rebuilt.
            startConsultButton.interactable = (firstConsultation.scheduledAt - DateTime.Now).CompareTo(new TimeSpan(0, 15, 0)) <= 0;
        }
        // Both this container and its parent are marked so their layouts resize after cards
        // change.
        LayoutRebuilder.MarkLayoutForRebuild(this.transform as RectTransform);
        LayoutRebuilder.MarkLayoutForRebuild(this.transform.parent as RectTransform);
    }
}
