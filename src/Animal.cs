/*
 * Builds Animal records from the server's JSON and turns them back into string dictionaries for
 * requests. FromJSONObject reads each field through JSONUtilities. It then gets the picture in one
 * of two ways: from an inline base64 photo field, or, when that field is absent, by asking
 * AnimalPicturesManager for it by id. On the second path photoTexture is filled later and
 * doneLoadingPhoto is signalled, so UI code hooks that action after the record is built.
 * GetDictionary works the other way and reduces the birth date to month and year.
 */
using System;
using System.Collections.Generic;
using Proyecto26;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Animal
{
    public int id;
    public string name;
    public float weight;
    public string breed;
    public string coatColour;
    public string species;
    /// <summary>
    /// Kept as the cleaned JSON text rather than a bool, and sent back unchanged by GetDictionary.
    /// </summary>
    public string isSterilized;
    /// <summary>
    /// Base64 image data as received; it is only filled when the JSON carries a photo field.
    /// </summary>
    public string photo;
    public string sex;
    public DateTime birthDate;
    public Texture2D photoTexture;

    /// <summary>
    /// Fired at most once, when a remote picture arrives with a non-null texture; it is never fired
    /// on the inline photo path.
    /// </summary>
    public Action doneLoadingPhoto;

    public static Animal FromJSONObject(JSONObject j)
    {
        Animal animal = new Animal();
        j.GetField("name", name => { animal.name = JSONUtilities.GetCleanString(name); }, JSONUtilities.FailedGetField);
        // The raw text is parsed without stripping quotes, so id must come as a bare JSON number.
        // It is read before the picture request below, which needs it.
        j.GetField("id", id => { animal.id = Int32.Parse(id.ToString()); }, JSONUtilities.FailedGetField);

        // float.Parse uses the current culture, which InterfaceManager.Awake sets to invariant, so
        // a value such as 12.5 parses with a dot.
        j.GetField("weight", weight => { animal.weight = float.Parse(JSONUtilities.GetCleanString(weight)); },
            JSONUtilities.FailedOptionalField);
        j.GetField("breed", breed => { animal.breed = JSONUtilities.GetCleanString(breed); },
            JSONUtilities.FailedOptionalField);
        j.GetField("coatColour", coatColour => { animal.coatColour = JSONUtilities.GetCleanString(coatColour); },
            JSONUtilities.FailedOptionalField);
        j.GetField("species", species => { animal.species = JSONUtilities.GetCleanString(species); },
            JSONUtilities.FailedOptionalField);
        j.GetField("isSterilized", isSterilized =>
            {
                animal.isSterilized = JSONUtilities.GetCleanString(isSterilized);
            },
            JSONUtilities.FailedOptionalField);
        
        j.GetField("sex", sex => { animal.sex = JSONUtilities.GetCleanString(sex); },
            JSONUtilities.FailedOptionalField);
        

        // Two layouts are accepted: a flat birthDate string, or a birtDate object holding a date
        // field. If neither is present, birthDate keeps DateTime's default value.
        if (j.HasField("birthDate"))
        {
            j.GetField("birthDate", birthDate =>
                {
                    Debug.Log(birthDate.ToString());
                    Debug.Log(JSONUtilities.GetCleanString(birthDate));
                    animal.birthDate = DateTime.Parse(JSONUtilities.GetCleanString(birthDate));
                    Debug.Log(animal.birthDate);
                },
                JSONUtilities.FailedOptionalField);
        }
        else
        {
            j.GetField("birtDate", birthDate =>
                {
                    birthDate.GetField("date", date =>
                        {
                            Debug.Log(date.ToString());
                            Debug.Log(JSONUtilities.GetCleanString(date));
                            animal.birthDate = DateTime.Parse(JSONUtilities.GetCleanString(date));
                            Debug.Log(animal.birthDate);
                        },
                        JSONUtilities.FailedOptionalField);
                },
                JSONUtilities.FailedOptionalField);
        }

        // A photo field that is present but empty leaves photoTexture null and does not fall back
        // to the remote request.
        if (j.HasField("photo"))
        {
            j.GetField("photo", photo => { animal.photo = JSONUtilities.GetCleanString(photo); },
                JSONUtilities.FailedOptionalField);
            if (!String.IsNullOrEmpty(animal.photo))
            {
                animal.photoTexture = JSONUtilities.GetJsonAsPicture(animal.photo);
            }
        }
        else
        {
            // The request is keyed by id. The texture is stored even when it is null, but
            // listeners are only told about a non-null one.
            AnimalPicturesManager.Instance.RequestAnimalPicture(animal.id, t =>
            {
                animal.photoTexture = t;
                if (t != null)
                {
                    animal.doneLoadingPhoto?.Invoke();
                    // Cleared after invoking so the listeners run only once, even if this callback
                    // fires again.
                    animal.doneLoadingPhoto = null;
                }
            }, false);
        }

        return animal;
    }
    
    /// <summary>
    /// breed, coatColour, species, isSterilized and sex must be non-null, since ToString is called
    /// on each; name and photo go in as they are. The date is sent as mois and annee (month number
    /// and year), so the day of the month is dropped.
    /// </summary>
    public Dictionary<string, string> GetDictionary()
    {
        return new Dictionary<string, string>()
        {
            {"name", name},
            {"id",id.ToString()},
            {"weight", weight.ToString()},
            {"breed", breed.ToString()},
            {"coatColour", coatColour.ToString()},
            {"species", species.ToString()},
            {"isSterilized", isSterilized.ToString()},
            {"sex", sex.ToString()},
            {"mois", birthDate.Month.ToString()},
            {"annee", birthDate.Year.ToString()},
            {"photo", photo},
        };
    }
}
