/*
 * Reads an owner record from JSON and formats the owner's display name.
 */
using System;
using Proyecto26;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Owner
{
    public string firstname;
    public string lastname;
    public string phone;
    public int id;
    public int civility;

    public static Owner FromJSONObject(JSONObject owner)
    {
        Owner o = new Owner();
        
        // id and civility are parsed from raw text, so both must be bare JSON numbers. A missing
        // field logs an error and keeps its default of 0 or null.
        owner.GetField("id",id => { o.id = Int32.Parse(id.ToString()); }, JSONUtilities.FailedGetField);
        owner.GetField("civility",civility => { o.civility = Int32.Parse(civility.ToString()); }, JSONUtilities.FailedGetField);
        owner.GetField("firstname",firstname => { o.firstname = JSONUtilities.GetCleanString(firstname); }, JSONUtilities.FailedGetField);
        owner.GetField("lastname",lastname => { o.lastname = JSONUtilities.GetCleanString(lastname); }, JSONUtilities.FailedGetField);
        owner.GetField("phone",phone => { o.phone = JSONUtilities.GetCleanString(phone); }, JSONUtilities.FailedGetField);
        
        Debug.Log("owner ok");

        return o;
    }

    /// <summary>
    /// Civility 1 gives Mr and any other value gives Mme; for example, civility 2 with
    /// includeFirstname false gives Mme followed by the last name.
    /// </summary>
    public string GetFormattedName(bool includeFirstname = true) =>
        (civility == 1 ? "Mr" : "Mme") + " " + lastname + (includeFirstname ? " " + firstname : "");
}
