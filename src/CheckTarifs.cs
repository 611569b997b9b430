/*
 * Shows the tarifs warning when every tarif value is zero or there are no tarifs, checked on Start
 * and on each Check call.
 */
using UnityEngine;

public class CheckTarifs : MonoBehaviour
{
    public GameObject tarifsWarning;
    void Start()
    {
        Check();
    }

    public void Check()
    {
        bool empty = true;

        foreach (var item in ClinicManager.Instance.GetTarifs())
        {
            if (item.Value != 0)
            {
                empty = false;
            }
        }
        tarifsWarning.SetActive(empty);
    }
}
