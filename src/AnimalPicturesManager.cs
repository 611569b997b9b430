/*
 * Gives lazily created singleton access to animal photos, which are fetched from the server,
 * cached in memory by animal id and written as PNG files under the persistent data path. Default
 * dog, cat and vet textures are loaded from Resources on first use and kept in static fields.
 * Callers go through RequestAnimalPicture, which answers from the cache unless forced and
 * otherwise calls LoadAnimalPicture; a null texture means no picture was obtained.
 */
using System;
using System.Collections.Generic;
using Proyecto26;
using UnityEngine;
using UnityEngine.Networking;

public class AnimalPicturesManager : MonoBehaviour
{
    #region Singleton

    static AnimalPicturesManager _instance;

    public static AnimalPicturesManager Instance
    {
        get
        {
            // The first access creates a GameObject carrying this component, so no scene setup is
            // needed.
            if (_instance == null)
            {
                var gameObject = new GameObject(nameof(AnimalPicturesManager), typeof(AnimalPicturesManager));
                _instance = gameObject.GetComponent<AnimalPicturesManager>();
            }
            return _instance;
        }
    }

    #endregion

    // Store All Default Icon once
    #region StaticGetters

    private static Texture2D _defaultDog;
    public static Texture2D DefaultDog
    {
        get
        {
            if (_defaultDog == null)
            {
                _defaultDog = Resources.Load<Texture2D>("defaultDog");
            }
            return _defaultDog;
        }
    }

    private static Texture2D _defaultCat;
    public static Texture2D DefaultCat
    {
        get
        {
            if (_defaultCat == null)
            {
                _defaultCat = Resources.Load<Texture2D>("defaultCat");
            }
            return _defaultCat;
        }
    }

    private static Texture2D _defaultVeto;
    public static Texture2D DefaultVeto
    {
        get
        {
            if (_defaultVeto == null)
            {
                _defaultVeto = Resources.Load<Texture2D>("defaultVeto");
            }
            return _defaultVeto;
        }
    }
    #endregion

    #region Load management

    /// <summary>
    /// Maps animal id to its last successfully loaded picture; created on first use through
    /// PicturesDictionary.
    /// </summary>
    Dictionary<int, Texture2D> _picturesDictionary;

    Dictionary<int, Texture2D> PicturesDictionary
    {
        get
        {
            if (_picturesDictionary == null)
            {
                _picturesDictionary = new Dictionary<int, Texture2D>();
            }

            return _picturesDictionary;
        }
    }

    // Get Image from the server
    void LoadAnimalPicture(int id, Action<Texture2D> callback)
    {
        // The response must hold data.photo; a missing field, JSON null, an empty cleaned string
        // or a failed request all end in callback(null), so the caller is answered on every path.
        OwnerRequests.GetAnimalPicture(id, (x) => 
        {
            x.GetField("data", (data) => {
                data.GetField("photo", (photo) => {
                    if (photo.IsNull || string.IsNullOrEmpty(JSONUtilities.GetCleanString(photo)))
                    {
                        callback(null);
                    }
                    else
                        callback(JSONUtilities.GetJsonAsPicture(JSONUtilities.GetCleanString(photo)));
                }, name => { JSONUtilities.FailedGetField(name); callback(null); });
            }, name => { JSONUtilities.FailedGetField(name); callback(null); });
        }, (x) => callback(null));
    }

    public void RequestAnimalPicture(int id, Action<Texture2D> callback, bool force = false)
    {
        string filePath = $"{Application.persistentDataPath}/{id}.png";

        // Asking for force load, assuming we don't have it loaded
        if (!force && PicturesDictionary.ContainsKey(id))
        {
            callback(PicturesDictionary[id]);
            return;
        }

        LoadAnimalPicture(id, (tex) => {
            // Only a non-null texture refreshes the cache and file; a failed forced reload keeps
            // the old cached entry while the caller still gets null.
            if (tex != null)
            {
                // Refresh
                PicturesDictionary[id] = tex;
                System.IO.File.WriteAllBytes(filePath, tex.EncodeToPNG());
            }
            callback(tex);
        });
    }

    #endregion
}
