/*
 * Drives the public request calls of OwnerRequests and GalraVoRequests directly, turning each
 * callback-based call into a plain return value with Answer and Done. Results are checked either
 * in the returned JSON or in the managers and panels a later login leaves behind. Every test
 * begins with App.FreshStart before making any call.
 */
using System.Linq;
using Xunit;

/// <summary>P1-P4: the public request calls no screen makes, against the API stand-in on loopback.</summary>
public class PublicCallsTests
{
    /// <summary>
    /// Builds a JSON object from alternating key and value strings, so Data("a", "1", "b", "2")
    /// gives a = "1" and b = "2". An odd count would read past the end on the last key, so callers
    /// always pass whole pairs.
    /// </summary>
    static JSONObject Data(params string[] pairs)
    {
        var data = JSONObject.Create();
        for (int i = 0; i < pairs.Length; i += 2) data.AddField(pairs[i], pairs[i + 1]);
        return data;
    }

    /// <summary>
    /// Joins the name of each element of a JSON list, falling back to firstname when name is
    /// absent, so animals and vets read the same way; a list holding Rex then Mimi gives "Rex,
    /// Mimi".
    /// </summary>
    static string Names(JSONObject list) => string.Join(", ", list.list.Select(o => JSONUtilities.GetCleanString(o["name"] ?? o["firstname"])));

    /// <summary>Runs the call to its answer and gives what it handed back.</summary>
    static T Answer<T>(System.Action<System.Action<T>> call)
    {
        // Stays at the type's default if the call never answers, which is false for Done and null
        // for a JSON answer.
        T answer = default;
        call(x => answer = x);
        // Requests only complete while the host loop runs, so the callback has fired by the time
        // this returns; without this the default would always come back.
        UnityEngine.Host.RunUntilIdle();
        return answer;
    }

    /// <summary>
    /// Adapts a call whose success callback takes no argument: that callback records true, so a
    /// call that never succeeds gives false.
    /// </summary>
    static bool Done(System.Action<System.Action> call) => Answer<bool>(ok => call(() => ok(true)));

    [Fact]
    public void AnOwnerWhoSignsUpCanLogIn()
    {
        App.FreshStart();
        var manager = App.Load(true, "FirstPanel");
        Assert.True(Done(ok => OwnerRequests.Inscription(Data("email", "lea@vetconsult.example", "password", "secret", "firstname", "Léa", "lastname", "Roux", "clinicCode", "TILL01"), ok)));
        App.LogIn(manager, "lea@vetconsult.example", "secret");
        App.Show(manager, "TruePanel");
        // The owner name is expected to be built as a title, then the last name, then the first
        // name; the clinic name is expected to come from the clinic code given at sign-up.
        Assert.Equal(("Monsieur Roux Léa", "Clinique Vétérinaire des Tilleuls"), (OwnerManager.Instance.GetOwnerName(), OwnerManager.Instance.GetClinicName()));
    }

    [Fact]
    public void AClinicThatSignsUpCanLogIn()
    {
        App.FreshStart();
        var manager = App.Load(false, "FirstPanel");
        Assert.True(Done(ok => GalraVoRequests.Inscription(Data("email", "neuve@vetconsult.example", "password", "secret", "name", "Clinique Neuve"), ok)));
        App.LogIn(manager, "neuve@vetconsult.example", "secret");
        App.Show(manager, "TruePanel");
        // A newly signed-up clinic has no vets, so the add-vet form of the pop-up is expected to
        // be open after login.
        Assert.True(manager.GetComponentInChildren<VetPopUp>().addForm.gameObject.activeInHierarchy);
    }

    [Fact]
    public void AnimalsAddedReadUpdatedAndDeletedShowInTheNextGetOwner()
    {
        var store = App.FreshStart();
        App.LoggedIn(true, "proprietaire@vetconsult.example", "motdepasse3");
        // The local function fetches owner 10 again on every call, so each assertion sees the
        // server's current animal list.
        string Animals() => Names(Answer<JSONObject>(ok => OwnerRequests.GetOwner(10, ok))["data"]["animals"]);

        Done(ok => OwnerRequests.AddAnimal(Data("name", "Filou", "species", "CAT", "mois", "3", "annee", "2024"), ok));
        Assert.Equal("Rex, Mimi, Filou", Animals());
        // The month and year sent with the added animal are expected back as a birth date on the
        // first day of that month, 3 and 2024 giving 2024-03-01.
        Assert.Equal("\"2024-03-01\"", Answer<JSONObject>(ok => GalraVoRequests.GetAnimal(23, ok))["data"]["birthDate"].ToString());
        Done(ok => OwnerRequests.UpdateAnimal(23, Data("name", "Filou II"), ok));
        Done(ok => OwnerRequests.DeleteAnimal(21, ok));
        Assert.Equal("Rex, Filou II", Animals());
        // Checks the store itself: updating only the name must keep the animal linked to owner 10.
        Assert.Equal(10, (int)store.Animals[23]["owner"]);
    }

    [Fact]
    public void ADeletedVetLeavesTheClinicsList()
    {
        App.FreshStart();
        App.LoggedIn(false, "clinique@vetconsult.example", "motdepasse1");
        Done(ok => GalraVoRequests.DeleteVet(4, ok, null));
        Assert.Equal("Sophie, Inès", Names(Answer<JSONObject>(ok => GalraVoRequests.GetVets(1, ok))["data"]));
    }

    [Fact]
    public void PartnersAreTheStandInsPartners()
    {
        App.FreshStart();
        App.Load(true, "FirstPanel");
        Assert.Equal("Croquettes & Compagnie, Assur'Animaux", Names(Answer<JSONObject>(ok => GalraVoRequests.GetPartners(ok))["data"]));
    }
}
