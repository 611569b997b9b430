// API server stand-in, a stand-in for the real server, which cannot be had here: its in-memory
// data, filled from seed.json, and the JSON shapes the apps' parsers read.
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace GalraVoApi;

public class Store
{
    public static readonly string[] ClinicFields = { "name", "phone", "bankName", "bankAccountName", "bankAccountIBAN", "bankAccountBIC", "address_1", "address_2", "zipCode", "city", "timezone", "logo", "registrationNumber", "priceConsultation", "pricePostoperative", "pricePrevention", "priceUrgency" };
    public static readonly string[] OwnerFields = { "firstname", "lastname", "phone", "civility" };
    public static readonly string[] VetFields = { "firstname", "lastname", "councilNumber", "photo", "signature" };
    public static readonly string[] AnimalFields = { "name", "weight", "breed", "coatColour", "species", "isSterilized", "sex", "birthDate", "photo" };
    static readonly string[] Numbers = { "civility", "weight", "priceConsultation", "pricePostoperative", "pricePrevention", "priceUrgency" };
    static readonly string[] Dates = { "scheduldedAt", "startedAt", "calledAt", "hungUpAt", "finishedAt", "refusedAt", "canceledAt" };
    /// <summary>Consultation type to the clinic's price field.</summary>
    public static readonly Dictionary<string, string> PriceFields = new() { ["CONSLT"] = "priceConsultation", ["POSTOP"] = "pricePostoperative", ["PREVNT"] = "pricePrevention", ["URGNCY"] = "priceUrgency" };

    /// <summary>The lock every request holds while it uses the store.</summary>
    public readonly object Sync = new object();
    public string Version;
    // By id; a clinic's and an owner's id are their user's. Users: email, password, role. Clinics:
    // ClinicFields, clinicCode. Owners: OwnerFields, clinic. Vets: VetFields, clinic. Animals:
    // AnimalFields, owner. Deleted vets and animals stay, "deleted": true. Consultations: type,
    // animal, owner, clinic, vet (ids), dates (null: unset), price, paymentRefundAmount, token,
    // reference, report (from live/finish), "awaitingPayment": true while unpaid (then unlisted).
    public Dictionary<int, JsonObject> Users, Clinics, Vets, Owners, Animals, Consultations;
    public JsonArray Partners;
    /// <summary>Auth token to user id.</summary>
    public Dictionary<string, int> Tokens = new();
    /// <summary>The emails a password reset mail was sent to.</summary>
    public List<string> ResetMails = new();
    public HashSet<int> Paid = new();

    public static Store Load(string path)
    {
        JsonNode seed = JsonNode.Parse(File.ReadAllText(path));
        var store = new Store
        {
            Version = (string)seed["version"],
            Users = ById(seed["users"]),
            Clinics = ById(seed["clinics"]),
            Vets = ById(seed["vets"]),
            Owners = ById(seed["owners"]),
            Animals = ById(seed["animals"]),
            Consultations = ById(seed["consultations"]),
            Partners = seed["partners"].DeepClone().AsArray(),
        };
        foreach (JsonObject c in store.Consultations.Values)
            Complete(c);
        foreach (JsonObject c in store.Clinics.Values)
            Fill(c, ClinicFields);
        foreach (JsonObject v in store.Vets.Values)
            Fill(v, VetFields);
        return store;
    }

    static Dictionary<int, JsonObject> ById(JsonNode list) =>
        list.AsArray().Select(n => n.DeepClone().AsObject()).ToDictionary(o => (int)o["id"]);

    /// <summary>The user a token was given to, null for a token unknown or logged out.</summary>
    public int? UserOfToken(string token)
    {
        lock (Sync)
            return token != null && Tokens.TryGetValue(token, out int user) ? user : null;
    }

    /// <summary>The only way a consultation becomes paid: its payment page then completes.</summary>
    public void MarkPaid(int consultationId)
    {
        lock (Sync)
        {
            Paid.Add(consultationId);
            Consultations[consultationId].Remove("awaitingPayment");
        }
    }

    /// <summary>Gives a consultation the fields it lacks; seed dates such as "now-2d+30m" become dates.</summary>
    public static void Complete(JsonObject c)
    {
        foreach (string key in Dates)
        {
            string value = c[key]?.ToString();
            c[key] = value != null && value.StartsWith("now") ? Date(Relative(value)) : value;
        }
        if (!c.ContainsKey("vet"))
            c["vet"] = null;
        c["paymentRefundAmount"] ??= 0;
        c["token"] ??= "room-" + c["id"];
        c["reference"] ??= "GV-" + ((int)c["id"]).ToString("D6");
    }

    static DateTimeOffset Relative(string value)
    {
        DateTimeOffset date = DateTimeOffset.UtcNow;
        date = date.AddTicks(-(date.Ticks % TimeSpan.TicksPerMinute));
        foreach (Match m in Regex.Matches(value, @"([+-]\d+)([dhm])"))
            date = date.AddMinutes(int.Parse(m.Groups[1].Value) * (m.Groups[2].Value == "d" ? 1440 : m.Groups[2].Value == "h" ? 60 : 1));
        return date;
    }

    public static string Date(DateTimeOffset date) => date.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:sszzz", CultureInfo.InvariantCulture);

    public static int NextId(Dictionary<int, JsonObject> table) => table.Count == 0 ? 1 : table.Keys.Max() + 1;

    public JsonObject UserByEmail(string email) =>
        Users.Values.FirstOrDefault(u => string.Equals((string)u["email"], email?.Trim(), StringComparison.OrdinalIgnoreCase));

    public int? ClinicByCode(string code) =>
        Clinics.Values.Where(c => string.Equals((string)c["clinicCode"], code.Trim(), StringComparison.OrdinalIgnoreCase)).Select(c => (int?)(int)c["id"]).FirstOrDefault();

    /// <summary>Adds the fields the object lacks: prices 0, the others null.</summary>
    public static JsonObject Fill(JsonObject o, string[] fields)
    {
        foreach (string key in fields.Where(f => !o.ContainsKey(f)))
            o[key] = key.StartsWith("price") ? 0 : null;
        return o;
    }

    /// <summary>Copies the fields the request sent; numeric fields sent as text become numbers.</summary>
    public static void Set(JsonObject target, JsonObject sent, string[] fields)
    {
        foreach (string key in fields.Where(sent.ContainsKey))
            target[key] = Numbers.Contains(key) ? Number(sent[key]) : sent[key]?.DeepClone();
    }

    public static JsonNode Number(JsonNode node) =>
        double.TryParse(node?.ToString().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? JsonValue.Create(value) : null;

    static JsonObject Copy(JsonObject source, bool dropNulls, params string[] skip) =>
        new JsonObject(source.Where(p => !skip.Contains(p.Key) && !(dropNulls && p.Value == null)).Select(p => KeyValuePair.Create(p.Key, p.Value?.DeepClone())));

    public IEnumerable<int> AnimalsOf(int owner) =>
        Animals.Values.Where(a => (int)a["owner"] == owner && a["deleted"] == null).Select(a => (int)a["id"]);

    public IEnumerable<int> VetsOf(int clinic) =>
        Vets.Values.Where(v => (int)v["clinic"] == clinic && v["deleted"] == null).Select(v => (int)v["id"]);

    /// <summary>No photo (the app asks animals/{id}/photo; only the owner's account has it inline) and no nulls, as Animal.FromJSONObject reads.</summary>
    public JsonObject AnimalJson(int id) => Copy(Animals[id], true, "photo", "owner", "deleted");

    public JsonObject VetJson(int id) => Copy(Vets[id], false, "clinic", "deleted");

    JsonObject ClinicBrief(int id) => new JsonObject { ["id"] = id, ["name"] = (string)Clinics[id]["name"], ["phone"] = (string)Clinics[id]["phone"] };

    /// <summary>An item of GET clients: the owner as Owner.FromJSONObject reads it, email, animals.</summary>
    public JsonObject Client(int id)
    {
        JsonObject client = Copy(Owners[id], false, "clinic");
        client["email"] = (string)Users[id]["email"];
        client["animals"] = new JsonArray(AnimalsOf(id).Select(a => (JsonNode)AnimalJson(a)).ToArray());
        return client;
    }

    /// <summary>GET owners/{id}, as OwnerManager reads it: the animals carry their photo inline when they have one
    /// (Animal.FromJSONObject decodes it); clinic is {} for an owner without one.</summary>
    public JsonObject OwnerJson(int id)
    {
        JsonObject owner = Client(id);
        foreach (JsonNode animal in owner["animals"].AsArray())
            if (Animals[(int)animal["id"]]["photo"] is JsonNode photo)
                animal["photo"] = photo.DeepClone();
        int? clinic = (int?)Owners[id]["clinic"];
        owner["clinicCode"] = clinic == null ? null : (string)Clinics[clinic.Value]["clinicCode"];
        owner["user"] = new JsonObject { ["id"] = id, ["email"] = owner["email"].DeepClone() };
        owner["clinic"] = clinic == null ? new JsonObject() : ClinicBrief(clinic.Value);
        owner.Remove("email");
        return owner;
    }

    /// <summary>GET clinics/{id}/account, as ClinicManager reads it.</summary>
    public JsonObject ClinicJson(int id)
    {
        JsonObject clinic = Copy(Clinics[id], false);
        clinic["user"] = new JsonObject { ["id"] = id, ["email"] = (string)Users[id]["email"] };
        return clinic;
    }

    /// <summary>A consultation as Consultation.FromJSONObject reads it, its ids expanded.</summary>
    public JsonObject ConsultJson(JsonObject c)
    {
        JsonObject json = Copy(c, false, "report", "awaitingPayment");
        json["animal"] = AnimalJson((int)c["animal"]);
        json["vet"] = c["vet"] == null ? null : VetJson((int)c["vet"]);
        json["owner"] = Copy(Owners[(int)c["owner"]], false, "clinic");
        json["clinic"] = ClinicBrief((int)c["clinic"]);
        return json;
    }
}
