/// <summary>
/// The first panel's login form. Logs in as the app's role, then loads the account with the user
/// id of the answer and shows the true panel, as InterfaceManager does at start for a saved id.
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
        InterfaceManager.Instance.ShowAccount(id, SuccessCallback, FailureCallback);
    }
}
