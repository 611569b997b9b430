/*
 * Vet edit form. FeedFields stores the vet and fills the fields from its dictionary. SubmitData
 * sends EditVet for that vet, reloads the clinic's vets, and then invokes success.
 */
using UnityEngine;

public class EditVeterinaire : BasePatchInterface
{
    private Veterinary currentVet;

    protected virtual void SuccessCallback(JSONObject s)
    {
        success?.Invoke();
    }

    protected override void SubmitData(JSONObject data)
    {
        // currentVet comes from FeedFields, which must run before a submit. Success waits until
        // the vets list has been reloaded.
        GalraVoRequests.EditVet(currentVet.id, data, (x) => ClinicManager.Instance.LoadVetsData(() => SuccessCallback(x)), FailureCallback);
    }
    public void FeedFields(Veterinary veterinaryData)
    {
        currentVet = veterinaryData;
        valueKeys = veterinaryData.GetDictionary();
        FeedDataFields();
    }
}
