using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The call's screenshots. Displayed ones get a TakenPicture in the roster that opens the editor
/// when picked; stored ones (the peer's copies) are only kept for the report.
/// </summary>
public class PicturesRoaster : MonoBehaviour
{
    public Transform roasterTransform;
    public TakenPicture picturePrefab;
    public PictureEditor editor;

    List<Texture2D> pictures = new List<Texture2D>();
    TakenPicture selected;

    public void DisplayPicture(Texture2D picture)
    {
        pictures.Add(picture);
        TakenPicture taken = Instantiate(picturePrefab, roasterTransform);
        taken.FeedPicture(picture, Select);
    }

    public void StorePicture(Texture2D picture)
    {
        pictures.Add(picture);
    }

    /// <summary>
    /// A copy, in the order taken, so displaying the result again does not change it.
    /// </summary>
    public List<Texture2D> GetPictures()
    {
        return new List<Texture2D>(pictures);
    }

    void Select(TakenPicture picture)
    {
        if (selected != null)
            selected.ShowSelect(false);
        selected = picture;
        selected.ShowSelect(true);
        editor.Edit(picture);
    }
}
