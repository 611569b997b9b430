/*
 * Overrides the statistics display to rebuild a list of appointment cards, one for each
 * consultation.
 */
using System.Collections.Generic;
using UnityEngine;

public class HistoriqueInformations : PortefeuilleInformations
{
    [SerializeField] private RDVCard rdvPrefab;
    [SerializeField] private Transform rdvListTransform;

    protected override void DisplayStatistics(List<Consultation> consultations)
    {

        if (rdvListTransform.childCount > 0)
        {
            // Children are destroyed from the last index down, which clears the old cards before
            // the new ones are added.
            for (int i = rdvListTransform.childCount - 1; i >= 0; i--)
            {
                Destroy(rdvListTransform.GetChild(i).gameObject);
            }
        }

        // Looping backwards makes the last consultation the first card, so the list shows in
        // reverse order.
        for (int i = consultations.Count - 1; i >= 0; i--)
        {
            var current = consultations[i];

            RDVCard card = Instantiate(rdvPrefab, Vector3.zero, Quaternion.identity, rdvListTransform);
            card.FeedConsultation(current);
        }

    }
}
