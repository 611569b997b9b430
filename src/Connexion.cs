/// <summary>
/// The first panel's login form. Logs in as the app's role, loads the account with the user id of
/// the answer (which saves that id), then shows the true panel as InterfaceManager does at start.
/// </summary>
public class Connexion : BaseRequestInterface
{
    protected override void SubmitData(JSONObject data)
    {
        if (InterfaceManager.Instance.isOwner)
            OwnerRequests.Connexion(data, LoggedIn, FailureCallback);
        else
            GalraVoRequests.Connexion(data, LoggedIn, FailureCallback);
    }

    void LoggedIn(JSONObject answer)
    {
        int id = int.Parse(JSONUtilities.GetCleanString(answer["data"]["id"]));
        InterfaceManager manager = InterfaceManager.Instance;
        if (manager.isOwner)
        {
            OwnerManager.Instance.LoadOwnerData(id, () =>
            {
                SuccessCallback();
                manager.ShowScreen(manager.truePanel);
            }, FailureCallback);
        }
        else
        {
            ClinicManager.Instance.LoadClinicData(id, () =>
            {
                SuccessCallback();
                // As at start, the payload true tells the dashboard that the clinic has no vets.
                manager.ShowScreen(manager.truePanel, ClinicManager.Instance.GetVets().Count != 0 ? null : (object)true);
            }, FailureCallback);
        }
    }
}
