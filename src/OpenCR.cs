/*
 * Exports a report to the streaming assets folder and opens it. The ticked pictures from the
 * roaster are written as numbered PNG files and the text fields as config.json. CR.html and
 * Ordonnance.html in that folder are then opened.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class OpenCR : MonoBehaviour
{
    public PicturesRoaster roaster;
    public TMP_Text motifPrecision;
    public TMP_Text examenClinique;
    public TMP_Text diagnostique;
    public TMP_Text recommandations;
    public TMP_Text informationsSup;

    public void Open()
    {
        List<Texture2D> textures = new List<Texture2D>();
        // GetComponentsInChildren skips inactive children by default, so only active pictures
        // whose tick is showing are exported.
        foreach(var picture in roaster.roasterTransform.GetComponentsInChildren<TakenPicture>())
        {
            if(picture.tick.activeSelf)
            {
                textures.Add(picture.rawImage.texture as Texture2D);
            }
        }
        int index = 0;
        foreach(var texture in textures)
        {
            var bytes = texture.EncodeToPNG();
            // Files are named by position in child order: 0.png, 1.png and so on.
            System.IO.File.WriteAllBytes(Application.streamingAssetsPath + "/" + index++ + ".png", bytes);
        }

        string config = JsonUtility.ToJson(new CRJson
        {
            motifPrecision = motifPrecision.text,
            examenClinique = examenClinique.text,
            diagnostique = diagnostique.text,
            recommandations = recommandations.text,
            informationsSup = informationsSup.text
        });

        System.IO.File.WriteAllText(Application.streamingAssetsPath + "/config.json", config);

        Application.OpenURL(Application.streamingAssetsPath + "/CR.html");
        Application.OpenURL(Application.streamingAssetsPath + "/Ordonnance.html");
    }
}

/// <summary>
/// Serialized with JsonUtility, so each field name becomes a key in config.json.
/// </summary>
[System.Serializable]
public class CRJson
{
    public string motifPrecision;
    public string examenClinique;
    public string diagnostique;
    public string recommandations;
    public string informationsSup;
}
