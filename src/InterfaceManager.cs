/*
 * Drives the app's screen flow through a single scene-wide instance. At start it shows the loading
 * panel and, for owners, checks the app version. It then opens the account saved in PlayerPrefs or
 * falls back to the first panel. ShowScreen swaps panels by placing the new prefab behind the
 * current one and fading the old one out, with raycasts blocked during the fade. It also gives
 * other classes access to the error panel, the loading modal and the generic pop-up.
 */
using System;
using System.Collections;
using Proyecto26;
using UnityEngine;
using UnityEngine.UI;

public class InterfaceManager : MonoBehaviour
{
    private static InterfaceManager _instance;
    private RectTransform parentTransform;

    public CustomPanel firstPanel, loadingPanel, truePanel, addVetPanel;

    private GraphicRaycaster raycaster;
    public FadingObject headerGO, returnGO;

    public Transform panelsTransform;

    private CustomPanel currentPanel;

    public ErrorPanel errorPanel;

    public GameObject loadingModal;

    public GenericPopUp genericPopUp;

    public bool isOwner;

    public static InterfaceManager Instance => _instance;

    private void Awake()
    {
        // A second copy destroys itself, so Instance keeps pointing at the first one.
        if (_instance != null)
        {
            Destroy(gameObject);
            return;
        }
        // Makes culture-sensitive parsing elsewhere, such as float.Parse and DateTime.Parse in
        // Animal and OwnerManager, read a dot as the decimal separator.
        System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
        _instance = this;
        parentTransform = transform.GetComponent<RectTransform>();
        raycaster = GetComponent<GraphicRaycaster>();
    }
    
    public void RequestModal(string title, Action validAction = null, Action cancelAction = null, string cancelButton = "Annuler", string validButton = "Valider")
    {
        genericPopUp.DisplayModal(title, validAction, cancelAction, cancelButton, validButton);
    }
    
    private CustomPanel currentPrefab;

    public PrivacyPolicy privacyPolicyPrefab;
    public GameObject updateRequired;

    void Proceed()
    {
        if (isOwner)
        {
            OwnerRequests.GetVersion(version =>
            {
                // Any mismatch after trimming, whether the version is older or newer, blocks the
                // app behind updateRequired.
                if (version.Trim() == Application.version)
                    AllClear();
                else
                {
                    updateRequired.SetActive(true);
                }
            }, Instance.ShowError);
        }
        else
        {
            AllClear();
        }
    }

    void AllClear()
    {
        // Each role reads its own saved id; if loading that account fails, the first panel is
        // shown instead.
        if (isOwner && PlayerPrefs.HasKey("ownerId"))
        {
            ShowAccount(PlayerPrefs.GetInt("ownerId"), null, y => ShowScreen(firstPanel, null));
        }
        else if (!isOwner && PlayerPrefs.HasKey("clinicId"))
        {
            ShowAccount(PlayerPrefs.GetInt("clinicId"), null, y => ShowScreen(firstPanel, null));
        }
        else
        {
            ShowScreen(firstPanel, null);
        }
    }

    /// <summary>
    /// Loads the account with this id as the app's role (which saves the id), then runs
    /// successCallback and shows the true panel. At start and after a login.
    /// </summary>
    public void ShowAccount(int id, Action successCallback, Action<RequestException> failureCallback)
    {
        if (isOwner)
        {
            OwnerManager.Instance.LoadOwnerData(
                id, 
                () =>
                {
                    successCallback?.Invoke();
                    ShowScreen(truePanel, null);
                },
                failureCallback);
        }
        else
        {
            ClinicManager.Instance.LoadClinicData(id,
                () =>
                {
                    successCallback?.Invoke();
                    // A clinic with no vets gets true as the payload for the true panel.
                    if (ClinicManager.Instance.GetVets().Count != 0) Instance.ShowScreen(truePanel, null);
                    else Instance.ShowScreen(truePanel, true);
                },
                failureCallback);
        }
    }

    IEnumerator Start()
    {
        ShowScreen(loadingPanel,null,false,0f);
        // Waits for the end of the frame so the loading panel is in place before any request
        // starts.
        yield return new WaitForEndOfFrame();
        Proceed();
    }

    public void SeekReturn()
    {
        ShowScreen(currentPanel.returnPanel.GetComponent<CustomPanel>(), true);
    }

    public void ShowScreen(CustomPanel prefab, object payload = null, bool isReturn = false, float durationTime = 0.5f)
    {
        // currentPrefab is set before the fade, so asking again for the prefab just requested does
        // nothing, even while it is still fading in.
        if(currentPrefab == prefab) return;
        currentPrefab = prefab;
        CustomPanel go = Instantiate(prefab, panelsTransform);
        if(payload != null)
        {
            // Only panels with an IPayloadReceiver get the payload. A null payload is never
            // delivered, but a boxed false is.
            go.GetComponent<IPayloadReceiver>()?.ReceivedPayload(payload);
        }
        if (currentPanel != null)
        {
            // Input stays off until the old panel's fade ends and the new panel becomes
            // currentPanel.
            raycaster.enabled = false;
            // As the first sibling, the new panel is drawn behind the one that is fading out.
            go.transform.SetAsFirstSibling();
            currentPanel.FadeToZero(durationTime, () => 
            {
                Destroy(currentPanel.gameObject);
                currentPanel = go;
                raycaster.enabled = true;
            });
            headerGO?.Activate(go.hasHeader);
            returnGO?.Activate(go.returnPanel != null);
        }
        else
        {
            // The first panel appears without a fade, and the header and return indicators are
            // left as they are.
            currentPanel = go;
        }
    }

    public void ShowError(RequestException err)
    {
        errorPanel.Display(err);
    }

    public void ShowLoadingScreen(bool active)
    {
        loadingModal?.SetActive(active);
    }
}
