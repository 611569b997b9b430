/*
 * Owner edit form that loads its fields once in Start and strips the "+33-" phone prefix. On
 * submit it adds the prefix back and sends UpdateOwner. On success it reloads the owner before the
 * base success runs.
 */
using UnityEngine;

public class EditInformations : BasePatchInterface
{
    // Start is called before the first frame update
    private void Start()
    {
        valueKeys = OwnerManager.Instance.GetInformationsDictionary();
        FeedDataFields();
        // Removes the four-character prefix, and throws if the phone text is shorter than that.
        inputsKeys["phone"].text = inputsKeys["phone"].text.Substring(4);
        inputsKeys["phone"].textComponent.ForceMeshUpdate();
    }

    protected override void SuccessCallback()
    {
        OwnerManager.Instance.ReloadOwner(() =>
        {
            base.SuccessCallback();
        });
    }

    protected override void SubmitData(JSONObject data)
    {
        data.GetField("phone", (phone) => { data.SetField("phone", "+33-" + JSONUtilities.GetCleanString(phone)); }, JSONUtilities.FailedOptionalField);
        OwnerRequests.UpdateOwner(OwnerManager.Instance.GetOwnerID(), data, SuccessCallback, FailureCallback);
    }
}
