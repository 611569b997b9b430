/*
 * Drives the video call screen for a consultation. Start fills the client and animal labels. For a
 * consultation already hung up it goes straight to the report step. Otherwise it waits a second,
 * subscribes to the call events and joins the room muted, with both video images hidden.
 * callAccepted enables startButton, and HideLoader then unmutes, turns on the loudspeaker,
 * notifies the peer and the server and records the start time. HangUp notifies the peer and the
 * server again, and a proper end unsubscribes the handlers and shows the final panel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Byn.Awrtc.Unity;
public class CallManager : MonoBehaviour, IPayloadReceiver
{
    public CallApp app;
    public CallAppUi ui;

    public GameObject loader;

    public Consultation consultation;

    public TMPro.TMP_Text clientLastname;
    public TMPro.TMP_Text clientFirstname;
    public TMPro.TMP_Text clientPhone;

    public TMPro.TMP_Text animalName;
    public TMPro.TMP_Text animalBreed;
    public TMPro.TMP_Text animalSex;
    public TMPro.TMP_Text animalAge;
    public TMPro.TMP_Text animalPoids;
    public TMPro.TMP_Text animalSterilized;

    public DateTime startCallTime;
    public DateTime hangUpCallTime;

    public UnityEngine.Events.UnityEvent hangUpEvent;

    float timer = 0;
    bool activated, triggered = false;
    public void SwitchToCompteRendu()
    {
        hangUpEvent?.Invoke();

    }
    public void ReceivedPayload(object payload)
    {
        // The as cast leaves consultation null when the payload is not a Consultation.
        consultation = payload as Consultation;
    }
    /// <summary>
    /// consultation must be non-null on entry. An empty token then drops it and the call joins the
    /// "demoGalraVo" room instead.
    /// </summary>
    IEnumerator Start()
    {
        if (String.IsNullOrEmpty(consultation.token))
        {
            consultation = null;
        }

        if (consultation != null)
        {
            if (clientLastname != null)
            {
                clientLastname.text = consultation.owner.lastname;
                clientFirstname.text = consultation.owner.firstname;
                // A phone number stored with a "+33-" prefix is shown with that prefix replaced by
                // "0".
                clientPhone.text = consultation.owner.phone.Replace("+33-", "0");
                animalName.text = consultation.animal.name;
                animalBreed.text = $"{consultation.animal.breed} - {consultation.animal.coatColour}";
                // Any sex code other than "1", including a missing one, is shown as "Femelle".
                // Sterilization works the same way and shows "Non".
                animalSex.text = (consultation.animal.sex == "1") ? "Mâle" : "Femelle";
                // The age is the difference between the current year and the birth year; month and
                // day are ignored.
                animalAge.text = $"{DateTime.Now.Year - consultation.animal.birthDate.Year} ans";
                animalPoids.text = $"{consultation.animal.weight.ToString()}kg";
                animalSterilized.text = (consultation.animal.isSterilized == "1") ? "Oui" : "Non";
            }
        }

        if (consultation != null && consultation.status == Consultation.STATUS.HANGED)
        {
            SwitchToCompteRendu();
            yield return null;
        }
        else
        {
            // Handlers are attached only on this branch, so a consultation already hung up never
            // subscribes and never reaches Disconnect.
            yield return new WaitForSeconds(1);
            app.callAccepted += HideImage;
            app.callAborted += Bug;
            app.callProperlyEnded += Disconnect;

            if (consultation != null)
            {
                ui.JoinButtonPressed(consultation.token);
            }
            else if (consultation == null)
            {
                ui.JoinButtonPressed("demoGalraVo");
            }

            Screen.orientation = ScreenOrientation.Portrait;

            Screen.autorotateToLandscapeLeft = false;
            Screen.autorotateToLandscapeRight = false;
            Screen.autorotateToPortraitUpsideDown = false;

            // Local audio stays muted, the remote volume stays at zero and both video images stay
            // hidden until HideLoader unmutes and shows the local video.
            app.SetMute(true);
            app.SetRemoteVolume(0);
            ui.uLocalVideoImage.enabled = false;
            ui.uRemoteVideoImage.enabled = false;
            yield return null;
        }
    }

    /// <summary>
    /// A consultation that is already hung up only reuses its stored start and hang-up times and
    /// sends nothing.
    /// </summary>
    public void HangUp()
    {
        if (consultation != null && consultation.status == Consultation.STATUS.HANGED)
        {
            startCallTime = consultation.startedAt;
            hangUpCallTime = consultation.hungUpAt;
            return;
        }
        // The hang-up message goes to the peer even when there is no consultation. Only with a
        // consultation is the server told and hangUpCallTime set.
        app.Send("hangUp|");

        if (consultation != null)
        {
            GalraVoRequests.LiveHangUp(consultation.id, null, null);
            hangUpCallTime = DateTime.Now;
        }
    }

    void Disconnect()
    {
        // Unsubscribing here stops a later call on the same app from invoking this screen's
        // handlers.
        app.callAccepted -= HideImage;
        app.callAborted -= Bug;
        app.callProperlyEnded -= Disconnect;

        Debug.Log("Proper disconnect");

        InterfaceManager.Instance.ShowScreen(InterfaceManager.Instance.truePanel);
    }
    void Bug(Byn.Awrtc.CallEndedEventArgs obj)
    {
        Debug.Log("Error");
    }
    public void HideImage()
    {
        activated = true;
        startButton.interactable = true;
    }
    public void HideLoader()
    {
        loader.SetActive(false);

        app.SetMute(false);

        UnityCallFactory.Instance.SetLoudspeakerStatus(true);

        app.Send("allowShow|");

        if (consultation != null)
        {
            GalraVoRequests.LiveCall(consultation.id);
        }

        ui.uLocalVideoImage.enabled = true;

        startCallTime = DateTime.Now;
    }

    public Button startButton;
}
