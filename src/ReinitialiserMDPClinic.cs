using UnityEngine;

public class ReinitialiserMDPClinic : BaseRequestInterface
{
    /// <summary>
    /// Same flow as the owner reset, but the request goes through GalraVoRequests.
    /// </summary>
    protected override void SubmitData(JSONObject data)
    {
        GalraVoRequests.ResetPassword(data, SuccessCallback, FailureCallback);
    }

    /// <summary>
    /// Base success handling is deferred to the modal's callback.
    /// </summary>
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
