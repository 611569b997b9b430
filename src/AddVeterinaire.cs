/*
 * Sends form data to add a vet, reloads the clinic's vet list, and only after that logs the
 * response and fires the success event.
 */
using UnityEngine;

public class AddVeterinaire : BaseRequestInterface
{
    public void SuccessCallback(JSONObject obj)
    {
        Debug.Log(obj.ToString(true));
        this.success?.Invoke();
    }

    protected override void SubmitData(JSONObject data)
    {
        GalraVoRequests.AddVet(data, (x) => ClinicManager.Instance.LoadVetsData(() => SuccessCallback(x)), FailureCallback);
    }
}
