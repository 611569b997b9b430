/*
 * Fetches all owner consultations once in Start and splits them into a past container and a future
 * container. The containers are not cleared, and the list is not resubscribed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ConsultationsHistory : MonoBehaviour
{
    public Transform pastConsultations;
    public Transform futureConsultations;
    public RDVCard pastConsultationPrefab;
    public RDVCard futureConsultationPrefab;

    void Start()
    {
        OwnerManager.Instance.consultationsManager.GetAllConsultations(DisplayConsultations);
    }

    void DisplayConsultations(List<Consultation> consultations)
    {
        // Walks the list from last to first, so cards appear in reverse list order.
        for (int i = consultations.Count - 1; i >= 0; i--)
        {
            Consultation consultation = consultations[i];
            RDVCard prefab;
            Transform parent;
            // if past consultation
            if (consultation.scheduledAt != DateTime.MinValue && consultation.scheduledAt.CompareTo(DateTime.Now) < 0)
            {
                prefab = pastConsultationPrefab;
                parent = pastConsultations;
            }
            else
            {
                // Unscheduled requests (MinValue) and times not earlier than now end up here.
                prefab = futureConsultationPrefab;
                parent = futureConsultations;
            }
            RDVCard g = Instantiate(prefab, Vector3.zero, Quaternion.identity, parent);
            g.FeedConsultation(consultation);
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
