/*
 * Builds a Veterinary from a JSONObject field by field with cleaned strings, then decodes the
 * photo into a texture when one is present. Missing id, firstname or lastname go to
 * FailedGetField, and the other three go to FailedOptionalField. Fields that are never found keep
 * their defaults. GetDictionary returns the five text fields, leaving out id and the texture.
 */
using System.Collections.Generic;
using UnityEngine;



[System.Serializable]
public class Veterinary
{
    public int id;
    public string firstname;
    public string lastname;
    public string councilNumber;
    public string photo;
    public string signature;
    public Texture2D photoTexture;

    public static Veterinary FromJSONObject(JSONObject vet)
    {
        Veterinary v = new Veterinary();
        vet.GetField("id", (id) =>
        {
            // int.Parse throws if the cleaned id is not a whole number.
            v.id = int.Parse(JSONUtilities.GetCleanString(id));
        }, JSONUtilities.FailedGetField);
        vet.GetField("firstname", (firstname) =>
        {
            v.firstname = JSONUtilities.GetCleanString(firstname);
        }, JSONUtilities.FailedGetField);
        vet.GetField("lastname", (lastname) =>
        {
            v.lastname = JSONUtilities.GetCleanString(lastname);
        }, JSONUtilities.FailedGetField);
        vet.GetField("councilNumber", (councilNumber) =>
        {
            v.councilNumber = JSONUtilities.GetCleanString(councilNumber);
        }, JSONUtilities.FailedOptionalField);
        vet.GetField("photo", (photo) =>
        {
            v.photo = JSONUtilities.GetCleanString(photo);
        }, JSONUtilities.FailedOptionalField);
        vet.GetField("signature", (signature) =>
        {
            v.signature = JSONUtilities.GetCleanString(signature);
        }, JSONUtilities.FailedOptionalField);
        // A null or empty photo leaves photoTexture null.
        if (string.IsNullOrEmpty(v.photo) == false)
        {
            v.photoTexture = JSONUtilities.GetJsonAsPicture(v.photo);
        }
        return v;
    }

    public string GetFormattedName()
    {
        // First name A and last name B give "Dr. A B"; a null part just leaves an empty gap.
        return "Dr. " + firstname + " " + lastname;
    }

    public Dictionary<string, string> GetDictionary()
    {
        return new Dictionary<string, string>() {
            { "firstname",firstname },
            { "lastname",lastname },
            { "councilNumber",councilNumber },
            { "photo",photo },
            { "signature",signature }
        };
    }
}
