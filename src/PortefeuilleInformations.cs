using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loads the clinic's consultations that match the FilterModule's filter and hands them to
/// DisplayStatistics.
/// </summary>
public abstract class PortefeuilleInformations : MonoBehaviour
{
    public FilterModule filterModule;

    /// <summary>
    /// Waits one frame so FilterModule.Start has built its vet list before the first load.
    /// </summary>
    IEnumerator Start()
    {
        yield return null;
        Refresh();
    }

    /// <summary>
    /// Called again by the filter button.
    /// </summary>
    public void Refresh()
    {
        ClinicManager.Instance.consultationsManager.GetAllConsultations(DisplayStatistics, filterModule.GetCurrentFilter());
    }

    protected abstract void DisplayStatistics(List<Consultation> consultations);
}
