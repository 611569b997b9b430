/*
 * Keeps a report snapshot in a static field so a later screen can restore the inputs. Save copies
 * the examination, diagnostic and recommendation texts, the roaster pictures and the action
 * entries into one shared CompteRendu. Load, which runs from Start when loadOnAwake is set, writes
 * them back into the fields and managers.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;

[System.Serializable]
public class CompteRendu {
    public string examen;
    public string diagnostic;
    public string recommendations;
    public List<string> catEntries;
    public List<Texture2D> pictures;
}

public class CompteRenduSaver : MonoBehaviour {
    public TMP_InputField examenText;
    public TMP_InputField diagnosticText;
    public TMP_InputField recommendationsText;
    public CATManager catManager;
    public PicturesRoaster picturesRoaster;
    public bool loadOnAwake;

    /// <summary>
    /// Static, so one snapshot is shared by every instance and outlives the object that saved it.
    /// </summary>
    public static CompteRendu compteRendu;

    [ContextMenu("Save")]

    // Start is called before the first frame update
    void Start() {
        if (loadOnAwake) {
            Load();
        }
    }

    public void Save() {
        // Each save replaces the whole snapshot with a new object.
        compteRendu = new CompteRendu();
        compteRendu.examen = examenText.text;
        compteRendu.diagnostic = diagnosticText.text;
        compteRendu.recommendations = recommendationsText.text;
        compteRendu.pictures = picturesRoaster.GetPictures();
        compteRendu.catEntries = catManager.GetEntriesList();
    }
    [ContextMenu("Load")]
    public void Load() {
        // Before the first Save there is no snapshot, and Load leaves the fields untouched.
        if (compteRendu != null) {
            examenText.text = compteRendu.examen;
            diagnosticText.text = compteRendu.diagnostic;
            recommendationsText.text = compteRendu.recommendations;
            // DisplayPicture runs once for each stored texture, and AddEntryFromString once for
            // each stored entry string.
            foreach (Texture2D tex in compteRendu.pictures) {
                picturesRoaster.DisplayPicture(tex);
            }
            foreach (string entry in compteRendu.catEntries) {
                catManager.AddEntryFromString(entry);
            }
        }
    }
}
