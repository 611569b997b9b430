// API server stand-in, a stand-in for the real server, which cannot be had here: answers the
// calls of GalraVoRequests, OwnerRequests, the payment page and the demo prescription on
// 127.0.0.1 from a Store filled from seed.json.
using System.Globalization;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;

namespace GalraVoApi;

public class ApiServer : IDisposable
{
    static readonly JsonSerializerOptions Output = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    WebApplication app;
    public string BaseUrl { get; private set; }
    public Store Store { get; private set; }

    /// <summary>Starts on http://127.0.0.1:{port} (0: a free port) with a fresh store from the seed
    /// (default: seed.json beside the assembly).</summary>
    public static ApiServer Start(int port = 0, string seedPath = null)
    {
        var server = new ApiServer { Store = Store.Load(seedPath ?? Path.Combine(AppContext.BaseDirectory, "seed.json")) };
        WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.WebHost.UseUrls($"http://127.0.0.1:{port}");
        server.app = builder.Build();
        server.MapRoutes();
        server.app.StartAsync().GetAwaiter().GetResult();
        string address = server.app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
        server.BaseUrl = $"http://127.0.0.1:{new Uri(address).Port}/api/";
        return server;
    }

    public void Dispose()
    {
        app.StopAsync().GetAwaiter().GetResult();
        ((IDisposable)app).Dispose();
    }

    internal void WaitForShutdown() => app.WaitForShutdown();

    /// <summary>A request: its "data", the token's user, the route's {id} and its stored row.</summary>
    record Req(HttpContext Http, JsonObject Data, int User, int Id, JsonObject Row)
    {
        public string this[string key] => Data[key]?.ToString();
        public string Token => Http.Request.Headers.Authorization.ToString();
    }

    static IResult Ok(JsonNode data) =>
        Results.Text(new JsonObject { ["data"] = data }.ToJsonString(Output), "application/json", Encoding.UTF8);

    static IResult Err(int status, string message) =>
        Results.Text(new JsonObject { ["errors"] = new JsonObject { ["message"] = message } }.ToJsonString(Output), "application/json", Encoding.UTF8, status);

    static IResult PdfFile(IEnumerable<string> text) => Results.Bytes(Pdf.FromText(text), "application/pdf");

    /// <summary>The "data" object of a body; a repeated key keeps its last value.</summary>
    static JsonObject Data(string body)
    {
        var data = new JsonObject();
        if (string.IsNullOrWhiteSpace(body))
            return data;
        using JsonDocument document = JsonDocument.Parse(body);
        if (document.RootElement.ValueKind == JsonValueKind.Object && document.RootElement.TryGetProperty("data", out JsonElement element) && element.ValueKind == JsonValueKind.Object)
            foreach (JsonProperty property in element.EnumerateObject())
                data[property.Name] = JsonNode.Parse(property.Value.GetRawText());
        return data;
    }

    /// <summary>Maps "/api/" + pattern. The handler runs under the store's lock, after the token
    /// check when auth is set and after the lookup of the route's {id} in the table its first
    /// segment names (consultations for live/, reports/, prescriptions/).</summary>
    void Map(string method, string pattern, bool auth, Func<Req, IResult> handler)
    {
        var (table, missing) = pattern.Split('/')[0] switch
        {
            "users" => (Store.Users, "Utilisateur introuvable"),
            "owners" => (Store.Owners, "Propriétaire introuvable"),
            "clinics" => (Store.Clinics, "Clinique introuvable"),
            "vets" => (Store.Vets, "Vétérinaire introuvable"),
            "animals" => (Store.Animals, "Animal introuvable"),
            _ => (Store.Consultations, "Consultation introuvable"),
        };
        app.MapMethods("/api/" + pattern.Replace("{id}", "{id:int}"), new[] { method }, async (HttpContext http) =>
        {
            string body = await new StreamReader(http.Request.Body).ReadToEndAsync();
            lock (Store.Sync)
            {
                int user = 0, id = 0;
                JsonObject data, item = null;
                if (auth && !Store.Tokens.TryGetValue(http.Request.Headers.Authorization.ToString(), out user))
                    return Err(401, "Non authentifié");
                try { data = Data(body); }
                catch (JsonException) { return Err(400, "Requête invalide"); }
                if (pattern.Contains("{id}") && (!table.TryGetValue(id = int.Parse((string)http.Request.RouteValues["id"]), out item) || item["deleted"] != null))
                    return Err(404, missing);
                return handler(new Req(http, data, user, id, item));
            }
        });
    }

    void MapRoutes()
    {
        Store s = Store;
        app.MapGet("/version.txt", () => Results.Text(s.Version, "text/plain"));
        app.MapFallback(() => Err(404, "Ressource introuvable"));

        // Account
        Map("POST", "auth/login", false, r =>
        {
            JsonObject user = s.UserByEmail(r["email"]);
            if (user == null || (string)user["password"] != r["password"])
                return Err(401, "Email ou mot de passe incorrect");
            string token = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
            s.Tokens[token] = (int)user["id"];
            r.Http.Response.Headers.Authorization = token;
            return Ok(new JsonObject { ["id"] = (int)user["id"], ["email"] = (string)user["email"], ["role"] = (string)user["role"] });
        });
        Map("POST", "auth/logout", true, r =>
        {
            s.Tokens.Remove(r.Token);
            return Ok(new JsonObject());
        });
        Map("POST", "auth/resetPassword", false, r =>
        {
            JsonObject user = s.UserByEmail(r["email"]);
            if (user == null)
                return Err(404, "Aucun compte n'est associé à cet email");
            s.ResetMails.Add((string)user["email"]);
            return Ok(new JsonObject());
        });
        Map("PATCH", "users/{id}/password", true, r =>
        {
            if ((string)r.Row["password"] != r["oldPassword"])
                return Err(403, "Ancien mot de passe incorrect");
            r.Row["password"] = r["newPassword"];
            return Ok(new JsonObject());
        });

        // Owners
        Map("POST", "owners", false, r => ClinicCode(r, out int? clinic)
            ? SignUp(r, "owner", Store.Fill(new JsonObject { ["civility"] = 1, ["clinic"] = clinic }, Store.OwnerFields))
            : Err(404, "Code clinique inconnu"));
        Map("GET", "owners/{id}", true, r => Ok(s.OwnerJson(r.Id)));
        Map("PATCH", "owners/{id}", true, r =>
        {
            if (!ClinicCode(r, out int? clinic))
                return Err(404, "Code clinique inconnu");
            if (r.Data.ContainsKey("clinicCode"))
                r.Row["clinic"] = clinic;
            if (!string.IsNullOrWhiteSpace(r["email"]))
                s.Users[r.Id]["email"] = r["email"];
            Store.Set(r.Row, r.Data, Store.OwnerFields);
            return Ok(s.OwnerJson(r.Id));
        });

        // Clinics
        Map("POST", "clinics", false, r => SignUp(r, "clinic", Store.Fill(new JsonObject { ["timezone"] = "Europe/Paris" }, Store.ClinicFields)));
        Map("GET", "clinics/{id}/account", true, r => Ok(s.ClinicJson(r.Id)));
        Map("PATCH", "clinics/{id}", true, r =>
        {
            if ((string)s.Users[r.Id]["password"] != r["password"])
                return Err(403, "Mot de passe incorrect");
            if (!string.IsNullOrWhiteSpace(r["email"]))
                s.Users[r.Id]["email"] = r["email"];
            Store.Set(r.Row, r.Data, Store.ClinicFields);
            return Ok(s.ClinicJson(r.Id));
        });
        Map("GET", "clinics/{id}/vets", true, r => Ok(new JsonArray(s.VetsOf(r.Id).Select(v => (JsonNode)s.VetJson(v)).ToArray())));
        Map("GET", "clinics/{id}/prices", true, r => Ok(new JsonObject(Store.PriceFields.Values.Select(f => KeyValuePair.Create(f, r.Row[f]?.DeepClone())))));
        Map("GET", "clients", true, r =>
        {
            // ?field=text keeps the clients whose field, or one of whose animals' field, holds the text.
            var clients = new JsonObject();
            foreach (int id in s.Owners.Values.Where(o => (int?)o["clinic"] == r.User).Select(o => (int)o["id"]))
            {
                JsonObject client = s.Client(id);
                if (r.Http.Request.Query.All(q => client.ContainsKey(q.Key) ? Contains(client[q.Key], q.Value) : client["animals"].AsArray().Any(a => Contains(a[q.Key], q.Value))))
                    clients[id.ToString()] = client;
            }
            return Ok(clients);
        });

        // Vets
        Map("POST", "vets", true, r =>
        {
            if (!s.Clinics.ContainsKey(r.User))
                return Err(403, "Réservé aux cliniques");
            int id = Store.NextId(s.Vets);
            s.Vets[id] = Store.Fill(new JsonObject { ["id"] = id, ["clinic"] = r.User }, Store.VetFields);
            Store.Set(s.Vets[id], r.Data, Store.VetFields);
            return Ok(s.VetJson(id));
        });
        Map("PATCH", "vets/{id}", true, r =>
        {
            Store.Set(r.Row, r.Data, Store.VetFields);
            return Ok(s.VetJson(r.Id));
        });

        // Animals
        Map("POST", "animals", true, r =>
        {
            if (!s.Owners.ContainsKey(r.User))
                return Err(403, "Réservé aux propriétaires");
            int id = Store.NextId(s.Animals);
            s.Animals[id] = new JsonObject { ["id"] = id, ["owner"] = r.User, ["photo"] = null };
            return SetAnimal(s.Animals[id], r);
        });
        Map("GET", "animals/{id}", true, r => Ok(s.AnimalJson(r.Id)));
        Map("PATCH", "animals/{id}", true, r => SetAnimal(r.Row, r));
        Map("GET", "animals/{id}/photo", true, r => Ok(new JsonObject { ["photo"] = r.Row["photo"]?.DeepClone() }));
        foreach (string table in new[] { "vets", "animals" })
            Map("DELETE", table + "/{id}", true, r =>
            {
                r.Row["deleted"] = true;
                return Ok(new JsonObject());
            });

        // Consultations
        Map("GET", "consultations", true, r =>
        {
            var list = new JsonObject();
            foreach (JsonObject c in s.Consultations.Values)
                if (c["awaitingPayment"] == null && ((int)c["owner"] == r.User || (int)c["clinic"] == r.User)
                    && r.Http.Request.Query.All(q => Matches(c, q.Key, q.Value)))
                    list[c["id"].ToString()] = s.ConsultJson(c);
            return Ok(list);
        });
        Map("POST", "consultations", true, r =>
        {
            if (!s.Owners.TryGetValue(r.User, out JsonObject owner))
                return Err(403, "Réservé aux propriétaires");
            if (!Store.PriceFields.TryGetValue(r["type"] ?? "", out string priceField))
                return Err(400, "Type de consultation inconnu");
            if (owner["clinic"] == null)
                return Err(400, "Aucune clinique associée");
            if (!int.TryParse(r["animalId"], out int animal) || !s.AnimalsOf(r.User).Contains(animal))
                return Err(404, "Animal introuvable");
            // The price is the clinic's (without tax); a paid one awaits its payment before it is listed.
            int id = Store.NextId(s.Consultations), clinic = (int)owner["clinic"];
            double price = (double?)Store.Number(s.Clinics[clinic][priceField]) ?? 0;
            var c = new JsonObject { ["id"] = id, ["type"] = r["type"], ["animal"] = animal, ["owner"] = r.User, ["clinic"] = clinic, ["price"] = price };
            if (price > 0)
                c["awaitingPayment"] = true;
            Store.Complete(c);
            s.Consultations[id] = c;
            JsonObject json = s.ConsultJson(c);
            json["consultationId"] = id;
            return Ok(json);
        });
        Map("PATCH", "consultations/{id}", true, r =>
        {
            if (r.Data.ContainsKey("vetId"))
            {
                if (!int.TryParse(r["vetId"], out int vet) || !s.VetsOf((int)r.Row["clinic"]).Contains(vet))
                    return Err(404, "Vétérinaire introuvable");
                r.Row["vet"] = vet;
            }
            if (r.Data.ContainsKey("scheduldedAt"))
            {
                if (!DateTimeOffset.TryParse(r["scheduldedAt"], CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTimeOffset date))
                    return Err(400, "Date invalide");
                r.Row["scheduldedAt"] = Store.Date(date);
            }
            return Ok(s.ConsultJson(r.Row));
        });
        Map("DELETE", "consultations/{id}", true, r => Stamp(r.Row, "canceledAt"));
        // The payment page loads, then its refresh answers through the app's scheme, with no user.
        Map("GET", "consultations/{id}/payment", true, r => Results.Content("<!DOCTYPE html><title>Paiement</title><meta http-equiv=\"refresh\" content=\"0; url="
            + WebUtility.HtmlEncode(s.Paid.Contains(r.Id)
                ? "galravo://complete?message=" + Uri.EscapeDataString(r.Token)
                : "galravo://error?code=402&message=" + Uri.EscapeDataString("Paiement refusé")) + "\">", "text/html", Encoding.UTF8));

        // Live consultation and its papers
        Map("PATCH", "live/connect/{id}", true, r => r.Row["startedAt"] == null ? Stamp(r.Row, "startedAt") : Ok(s.ConsultJson(r.Row)));
        Map("PATCH", "live/call/{id}", true, r => Stamp(r.Row, "calledAt"));
        Map("PATCH", "live/hangup/{id}", true, r => Stamp(r.Row, "hungUpAt"));
        Map("PATCH", "live/finish/{id}", true, r =>
        {
            // discount: FULL pays all, HALF gets half the price with tax back, FREE all of it.
            r.Row["report"] = r.Data.DeepClone();
            double price = Math.Round(((double?)Store.Number(r.Row["price"]) ?? 0) * 1.2, 2);
            r.Row["paymentRefundAmount"] = r["discount"] == "HALF" ? Math.Round(price / 2, 2) : r["discount"] == "FREE" ? price : 0;
            return Stamp(r.Row, "finishedAt");
        });
        foreach (bool prescription in new[] { false, true })
        {
            Map("POST", (prescription ? "live/prescriptionPreview" : "live/reportPreview") + "/{id}", true, r => PdfFile(Paper(r.Row, r.Data, prescription)));
            Map("GET", (prescription ? "prescriptions" : "reports") + "/{id}", true, r => r.Row["finishedAt"] == null
                ? Err(409, "La consultation n'est pas terminée")
                : PdfFile(Paper(r.Row, r.Row["report"].AsObject(), prescription)));
        }
        Map("POST", "demo/prescription", false, r => r.Data["consultation"] is JsonObject c
            ? PdfFile(new[] { "Ordonnance (démonstration)", "Date : " + c["scheduldedAt"], "", "Prescription :", c["reportRecommandations"]?.ToString() })
            : Err(400, "Requête invalide"));
        Map("GET", "partners", false, r => Ok(s.Partners.DeepClone()));
    }

    /// <summary>The clinic whose code was sent (null: none sent or empty); false for an unknown code.</summary>
    bool ClinicCode(Req r, out int? clinic)
    {
        clinic = string.IsNullOrWhiteSpace(r["clinicCode"]) ? null : Store.ClinicByCode(r["clinicCode"]);
        return clinic != null || string.IsNullOrWhiteSpace(r["clinicCode"]);
    }

    /// <summary>A new account that can log in: its user, and its owner or clinic.</summary>
    IResult SignUp(Req r, string role, JsonObject account)
    {
        string email = r["email"]?.Trim(), password = r["password"];
        if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
            return Err(400, "Email et mot de passe requis");
        if (Store.UserByEmail(email) != null)
            return Err(409, "Un compte existe déjà avec cet email");
        int id = Store.NextId(Store.Users);
        Store.Users[id] = new JsonObject { ["id"] = id, ["email"] = email, ["password"] = password, ["role"] = role };
        account["id"] = id;
        if (role == "owner")
        {
            Store.Set(account, r.Data, Store.OwnerFields);
            Store.Owners[id] = account;
            return Ok(Store.OwnerJson(id));
        }
        account["clinicCode"] = "VET" + id.ToString("D3");
        Store.Set(account, r.Data, Store.ClinicFields);
        Store.Clinics[id] = account;
        return Ok(Store.ClinicJson(id));
    }

    /// <summary>The animal fields sent; a birth month and year ("mois", "annee") make the birth date.</summary>
    IResult SetAnimal(JsonObject animal, Req r)
    {
        Store.Set(animal, r.Data, Store.AnimalFields);
        if (int.TryParse(r["annee"], out int year) && year > 0)
            animal["birthDate"] = new DateTime(year, int.TryParse(r["mois"], out int month) && month is >= 1 and <= 12 ? month : 1, 1).ToString("yyyy-MM-dd");
        return Ok(Store.AnimalJson((int)animal["id"]));
    }

    IResult Stamp(JsonObject c, string field)
    {
        c[field] = Store.Date(DateTimeOffset.UtcNow);
        return Ok(Store.ConsultJson(c));
    }

    static bool Contains(JsonNode node, string value) =>
        node != null && node.ToString().Contains(value.Trim(), StringComparison.OrdinalIgnoreCase);

    /// <summary>One filter of GET consultations: "%00" for unset, fieldMin/fieldMax for a date
    /// range (a date that does not parse sets no bound; an unset date counts as the latest, so
    /// fieldMin alone keeps the recent and the upcoming), vets=3,7, otherwise the field's value.</summary>
    static bool Matches(JsonObject c, string key, string value)
    {
        if (key == "vets")
            return c["vet"] != null && value.Split(',').Contains(c["vet"].ToString());
        if (value == "\0")
            return c[key] == null;
        if (key.EndsWith("Min") || key.EndsWith("Max"))
        {
            JsonNode field = c[key[..^3]];
            if (field == null)
                return key.EndsWith("Min");
            if (!DateTimeOffset.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTimeOffset bound))
                return true;
            int order = DateTimeOffset.Parse(field.ToString(), CultureInfo.InvariantCulture).CompareTo(bound);
            return key.EndsWith("Min") ? order >= 0 : order <= 0;
        }
        return c[key]?.ToString() == value;
    }

    /// <summary>The text of a consultation's report or prescription, from its report fields.</summary>
    IEnumerable<string> Paper(JsonObject c, JsonObject report, bool prescription)
    {
        JsonObject vet = c["vet"] == null ? null : Store.Vets[(int)c["vet"]];
        JsonObject owner = Store.Owners[(int)c["owner"]], animal = Store.Animals[(int)c["animal"]];
        string date = (c["startedAt"] ?? c["scheduldedAt"])?.ToString();
        yield return prescription ? "Ordonnance" : "Compte rendu de consultation";
        yield return "Référence : " + c["reference"];
        yield return "Date : " + (date == null ? "" : DateTimeOffset.Parse(date, CultureInfo.InvariantCulture).ToString("dd/MM/yyyy HH:mm 'UTC'"));
        yield return "Clinique : " + Store.Clinics[(int)c["clinic"]]["name"];
        yield return "Vétérinaire : Dr. " + vet?["firstname"] + " " + vet?["lastname"];
        yield return "Propriétaire : " + owner["firstname"] + " " + owner["lastname"];
        yield return "Animal : " + animal["name"] + " (" + animal["species"] + ", " + animal["breed"] + ")";
        var parts = prescription
            ? new[] { ("Prescription", "reportRecommandations") }
            : new[] { ("Motifs", "reportReasons"), ("Examen", "reportExamination"), ("Hypothèses", "reportHypotheses"), ("Conduite à tenir", "reportTakeActions"), ("Recommandations", "reportRecommandations") };
        foreach (var (title, key) in parts)
        {
            yield return "";
            yield return title + " :";
            yield return report[key]?.ToString();
        }
    }
}
