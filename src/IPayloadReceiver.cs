/// <summary>
/// Implemented by a panel's component that takes the payload ShowScreen hands to the panel it
/// opens.
/// </summary>
public interface IPayloadReceiver
{
    void ReceivedPayload(object payload);
}
