/*
 * Builds a Client from JSON. It parses the shared owner fields through Owner.FromJSONObject,
 * copies them into a new Client, then converts each element of the optional "animals" array.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Bdd.
/// </summary>
[Serializable]
public class Client : Owner
{
    public List<Animal> animals;

    new public static Client FromJSONObject(JSONObject owner)
    {
        Owner o = Owner.FromJSONObject(owner);
        UnityEngine.Debug.Log("o ok");
        Client client = new Client();
        client.civility = o.civility;
        client.firstname = o.firstname;
        client.lastname = o.lastname;
        client.phone = o.phone;
        client.id = o.id;

        // Starting from an empty list keeps animals non-null even if the "animals" callback never
        // runs.
        client.animals = new List<Animal>();
        owner.GetField("animals", (animals) => 
        {
            foreach (var v in (animals.list))
            {
                client.animals.Add(Animal.FromJSONObject(v));
            }
        }, JSONUtilities.FailedOptionalField);

        return client;
    }

}
