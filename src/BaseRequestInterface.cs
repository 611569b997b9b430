using System.Collections.Generic;
using Proyecto26;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine.Events;

/// <summary>
/// Base for the request forms. Input fields, radio groups and images are keyed by the API field
/// they fill; Submit gathers them into one object and hands it to SubmitData.
/// </summary>
public abstract class BaseRequestInterface : SerializedMonoBehaviour
{
    public Dictionary<string, TMP_InputField> inputsKeys = new Dictionary<string, TMP_InputField>();
    public Dictionary<string, RadioButtonGroup> buttonGroupKeys = new Dictionary<string, RadioButtonGroup>();
    public Dictionary<string, ImageDisplayer> imageKeys = new Dictionary<string, ImageDisplayer>();
    public Dictionary<string, string> valueKeys;

    public UnityEvent success = new UnityEvent();

    /// <summary>
    /// Every input field is sent, even empty. A radio group without a choice and an image without
    /// a texture are left out.
    /// </summary>
    public void Submit()
    {
        JSONObject data = JSONObject.Create();

        foreach (KeyValuePair<string, TMP_InputField> pair in inputsKeys)
        {
            data.AddField(pair.Key, pair.Value.text);
        }

        foreach (KeyValuePair<string, RadioButtonGroup> pair in buttonGroupKeys)
        {
            if (!string.IsNullOrEmpty(pair.Value.GetValue()))
                data.AddField(pair.Key, pair.Value.GetValue());
        }

        foreach (KeyValuePair<string, ImageDisplayer> pair in imageKeys)
        {
            if (pair.Value.image.texture != null)
                data.AddField(pair.Key, JSONUtilities.GetPictureAsJson(pair.Value.GetResizedTexture()));
        }

        SubmitData(data);
    }

    protected abstract void SubmitData(JSONObject data);

    protected virtual void SuccessCallback()
    {
        success?.Invoke();
    }

    protected virtual void FailureCallback(RequestException err)
    {
        InterfaceManager.Instance.ShowError(err);
    }
}
