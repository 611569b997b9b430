/*
 * Request form that, when a consultation card is set, asks the server for a live connection to
 * that card's consultation and fires the inherited success action on reply.
 */
using UnityEngine;

public class Connect : BaseRequestInterface
{
    public RDVCard consultCard;
    public void SuccessCallback(JSONObject obj)
    {
        success?.Invoke();
    }

    protected override void SubmitData(JSONObject data)
    {
        if (consultCard != null)
        {
            GalraVoRequests.LiveConnect(consultCard.consultationData.id, SuccessCallback, FailureCallback);
        }
    }
}
