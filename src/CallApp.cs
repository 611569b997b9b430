using System;
using Byn.Awrtc;
using Byn.Awrtc.Unity;
using UnityEngine;

/// <summary>
/// The consultation's call. Orders pass between the two sides as "name|argument" messages, and
/// those from the peer are acted on here.
/// </summary>
public class CallApp : MonoBehaviour
{
    public CallAppUi ui;
    public VideoLibrary videoLibrary;
    public ScreenshotTaker screenshotTaker;

    public event Action callAccepted;
    public event Action<CallEndedEventArgs> callAborted;
    public event Action callProperlyEnded;

    protected ICall mCall;

    // Set once either side has said "hangUp|": the call's end is then no abort.
    bool hungUp = false;

    public void Join(string room)
    {
        mCall = UnityCallFactory.Instance.Create();
        mCall.CallEvent += OnCallEvent;
        mCall.Join(room);
    }

    public void SetMute(bool mute)
    {
        mCall.SetMute(mute);
    }

    public void SetRemoteVolume(float volume)
    {
        mCall.SetVolume(volume);
    }

    public void Send(string message)
    {
        if (message == "hangUp|")
            hungUp = true;
        mCall.Send(message);
    }

    public void SendScreenshotOrder()
    {
        Send("screenshot|");
    }

    /// <summary>
    /// index is the video's place in the VideoDataLibrary, which both sides hold in one order.
    /// </summary>
    public void SendVideoOrder(int index)
    {
        Send("video|" + index);
    }

    void OnCallEvent(object sender, CallEventArgs args)
    {
        if (args.Type == CallEventType.CallAccepted)
        {
            callAccepted?.Invoke();
        }
        else if (args.Type == CallEventType.Message)
        {
            Received(((MessageEventArgs)args).Content);
        }
        else if (args.Type == CallEventType.CallEnded && !hungUp)
        {
            callAborted?.Invoke((CallEndedEventArgs)args);
        }
    }

    /// <summary>
    /// Unknown orders (the pointer's, say) are ignored.
    /// </summary>
    void Received(string message)
    {
        string[] order = message.Split('|');
        switch (order[0])
        {
            case "hangUp":
                // The peer hung up: leave the call, then tell the listeners.
                hungUp = true;
                Leave();
                callProperlyEnded?.Invoke();
                break;
            case "video":
                videoLibrary.PlayFromIndex(int.Parse(order[1]));
                break;
            case "screenshot":
                screenshotTaker.Screenshot();
                break;
            case "allowShow":
                ui.uRemoteVideoImage.enabled = true;
                break;
        }
    }

    void Leave()
    {
        if (mCall != null)
        {
            mCall.Dispose();
            mCall = null;
        }
    }

    void OnDestroy()
    {
        Leave();
    }
}
