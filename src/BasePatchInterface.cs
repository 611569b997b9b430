/*
 * Adds editing to the base request form: FeedDataFields copies stored values from valueKeys into
 * text inputs, radio groups and image displays, and PrepareRequest compares each key's widget
 * value with its stored one and submits only changed fields. PrepareRequest loops over valueKeys,
 * so a widget whose key is absent there is never sent.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class BasePatchInterface : BaseRequestInterface
{
    protected void FeedDataFields()
    {
        if (valueKeys == null) Debug.LogError("NO VALUE KEYS");

        foreach (KeyValuePair<string, TMPro.TMP_InputField> pair in inputsKeys)
        {
            if (valueKeys != null && valueKeys.ContainsKey(pair.Key) && valueKeys[pair.Key] != null)
            {
                inputsKeys[pair.Key].text = valueKeys[pair.Key];
                inputsKeys[pair.Key].textComponent.ForceMeshUpdate();
            }
            else {
                // Inputs without a value are blanked so earlier text does not remain; radio groups
                // and images keep their state.
                inputsKeys[pair.Key].text = "";
            }
        }

        foreach (KeyValuePair<string, RadioButtonGroup> pair in buttonGroupKeys)
        {
            if (valueKeys != null && valueKeys.ContainsKey(pair.Key) && valueKeys[pair.Key] != null)
            {
                buttonGroupKeys[pair.Key].SetValue(valueKeys[pair.Key]);
            }
        }

        foreach (KeyValuePair<string, ImageDisplayer> pair in imageKeys)
        {
            if (valueKeys != null && valueKeys.ContainsKey(pair.Key) && valueKeys[pair.Key] != null && !string.IsNullOrEmpty(valueKeys[pair.Key]))
            {
                // A value that does not decode to a texture leaves the displayer unchanged.
                Texture2D tex = JSONUtilities.GetJsonAsPicture(valueKeys[pair.Key]);
                if (tex != null)
                {
                    imageKeys[pair.Key].Display(tex);
                }
            }
        }
    }

    public void PrepareRequest()
    {
        JSONObject data = JSONObject.Create();

        foreach (KeyValuePair<string, string> de in valueKeys)
        {
            string newVal = "";

            // Checked in order input, radio group, image; a key matching none keeps its stored
            // value and is never sent.
            if (inputsKeys.ContainsKey(de.Key) && inputsKeys[de.Key] != null)
            {
                newVal = inputsKeys[de.Key].text;
            }
            else if (buttonGroupKeys.ContainsKey(de.Key) && buttonGroupKeys[de.Key] != null && !string.IsNullOrEmpty(buttonGroupKeys[de.Key].GetValue()))
            {
                newVal = buttonGroupKeys[de.Key].GetValue();
            }
            else if (imageKeys.ContainsKey(de.Key) && imageKeys[de.Key] != null && imageKeys[de.Key].image.mainTexture != null)
            {
                // Any displayed texture is resized and re-encoded; it is sent whenever that
                // encoding differs from the stored string.
                newVal = JSONUtilities.GetPictureAsJson(imageKeys[de.Key].GetResizedTexture());
            }
            else
            {
                newVal = de.Value;
            }

            // A blank field over a null value is unchanged.
            if ((newVal ?? "") != (de.Value ?? ""))
            {
                data.AddField(de.Key, newVal);
            }
        }

        Debug.Log(data.ToString(true));

        SubmitData(data);
    }
}
