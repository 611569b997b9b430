/*
 * Clinic edit form that, on enable, fills its fields from the clinic information dictionary and
 * strips the "+33-" phone prefix. On submit it fills in missing email and timezone from stored
 * values, adds the prefix back, asks for the password, and sends EditClinic. Success reloads the
 * clinic and refreshes the stored values before the base success and a confirmation modal.
 */
using UnityEngine;

public class EditClinic : BasePatchInterface
{
    public ConfirmPassword passwordConfirm;
    public EditPassword passwordEdit;
    protected override void SubmitData(JSONObject data)
    {
        // The failure action of GetField adds the stored value when the form data lacks the key,
        // so email and timezone are always sent.
        data.GetField("email", null, (x) => { data.AddField("email", valueKeys["email"]); });
        data.GetField("timezone", null, (x) => { data.AddField("timezone", valueKeys["timezone"]); });
        // For example, "612345678" becomes "+33-612345678". A missing phone is allowed.
        data.GetField("phone", (phone) => { data.SetField("phone", "+33-" + JSONUtilities.GetCleanString(phone)); }, JSONUtilities.FailedOptionalField);
        passwordConfirm.RequestConfirmation((x) =>
        {
            data.AddField("password", x);
            // The request is sent only after the password prompt confirms.
            GalraVoRequests.EditClinic(ClinicManager.Instance.GetClinicId(), data, SuccessCallback, FailureCallback);
        });
    }
    public void EditPassword()
    {
        passwordEdit.Display();
    }
    private void OnEnable()
    {
        valueKeys = ClinicManager.Instance.GetInformationsDictionary();
        FeedDataFields();
        // Substring(4) drops the four characters of "+33-" and throws when the text is shorter
        // than that.
        inputsKeys["phone"].text = inputsKeys["phone"].text.Substring(4);
        inputsKeys["phone"].textComponent.ForceMeshUpdate();
    }

    protected override void SuccessCallback()
    {
        ClinicManager.Instance.ReloadClinic(() =>
        {
            valueKeys = ClinicManager.Instance.GetInformationsDictionary();
            base.SuccessCallback();
            InterfaceManager.Instance.RequestModal("Vos modifications ont bien été enregistrées.", null, null, "OK", "Valider");
        });
    }
}
