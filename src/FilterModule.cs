/*
 * Builds one VetoSelect entry per vet in Start and later turns the two calendars and the selected
 * entries into a query string. Start fills selectInstances, so GetCurrentFilter depends on it
 * having run.
 */
using System.Collections.Generic;
using Paroxe.SuperCalendar;
using UnityEngine;

public class FilterModule : MonoBehaviour
{
    public VetoSelect selectPrefab;
    public Transform selectListTransform;
    public List<VetoSelect> selectInstances;

    public Calendar from, to;

    public void Start()
    {
        selectInstances = new List<VetoSelect>();
        foreach (var veterinary in ClinicManager.Instance.GetVets())
        {
            var select = Instantiate(selectPrefab, Vector3.zero, Quaternion.identity, selectListTransform);
            select.FeedData(veterinary);
            selectInstances.Add(select);
        }
    }

    public string GetCurrentFilter()
    {
        string dateMin = "";
        string dateMax = "";

        // The two calendars may be picked in either order; the later day, up to its last second,
        // always becomes finishedAtMax.
        if (from.DateTime > to.DateTime)
        {
            // Adding a day and taking away one second moves a midnight date to 23:59:59 of that
            // same day, so the whole last day is included.
            dateMax = "finishedAtMax=" + from.DateTime.AddDays(1).AddSeconds(-1).ToString("yyyy-MM-ddTHH:mm:sszzz");
            dateMin = "finishedAtMin=" + to.DateTime.ToString("yyyy-MM-ddTHH:mm:sszzz");
        }
        else
        {
            dateMax = "finishedAtMax=" + to.DateTime.AddDays(1).AddSeconds(-1).ToString("yyyy-MM-ddTHH:mm:sszzz");
            dateMin = "finishedAtMin=" + from.DateTime.ToString("yyyy-MM-ddTHH:mm:sszzz");
        }

        List<int> vetIds = new List<int>();

        foreach (VetoSelect vetoSelect in selectInstances)
        {
            if (vetoSelect.selected)
                vetIds.Add(vetoSelect.veterinaryData.id);
        }

        string vetStr = "";

        if (vetIds.Count > 0)
        {
            vetStr = "vets=";
            foreach (int i in vetIds)
            {
                vetStr += i + ",";
            }

            // Drops the trailing comma, so ids 3 and 7 give "vets=3,7".
            vetStr = vetStr.Substring(0, vetStr.Length - 1);
        }

        // With no vet selected, vetStr is empty and the result ends in a bare "&".
        return dateMin + "&" + dateMax +"&"+ vetStr;
    }
}
