/// <summary>
/// Sends the reset data through OwnerRequests.ResetPassword. On success it shows a confirmation
/// modal and passes the base success handling as that modal's action.
/// </summary>
public class ReinitialiserMDP : BaseRequestInterface
{

    protected override void SubmitData(JSONObject data)
    {
        OwnerRequests.ResetPassword(data, SuccessCallback, FailureCallback);
    }

    protected override void SuccessCallback()
    {
        InterfaceManager.Instance.RequestModal(
            "Email de réinitialisation envoyé",
            () => { base.SuccessCallback(); },
            null,
            "Annuler",
            "Valider" );
    }

}
