/*
 * Serves the endpoints as a minimal ASP.NET Core app whose state is JSON and database files under
 * the store folder, plus an in-memory token table; Build returns the configured app and Main runs
 * it. Login finds the users.json entry and, when its Result is OK, issues a token that stays
 * paired with that user until the process ends, since nothing removes it. The middleware turns the
 * bearer token back into that user and puts it and the token in HttpContext.Items, where Account
 * and Name read it, so report, photo, comment and dictionary lookups see only the caller's
 * account. Handlers that pick the next number for a report, photo or backup do so inside one
 * shared lock.
 */
using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace TheInventoryManager.Server
{
    /// <summary>
    /// Stand-in for the company's web API: only the endpoints that API/*.cs call. Everything is kept
    /// in the folder given by the setting Store: users.json (written by hand), reports/{id}.json,
    /// photos/{id}/{n}.json, comments/{id}.json, databases/{user}.db,
    /// dictionaries/{account}/{id}.json. Settings: --urls, --Store.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args) => Build(args).Run();

        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (builder.Configuration["urls"] == null) builder.WebHost.UseUrls("http://127.0.0.1:5080");
            var app = builder.Build();
            string store = Path.GetFullPath(builder.Configuration["Store"] ?? "store");
            var tokens = new ConcurrentDictionary<string, JsonObject>();
            var gate = new object();
            string P(params string[] parts) => Path.Combine([store, .. parts]);
            JsonNode Read(string path) => File.Exists(path) ? JsonNode.Parse(File.ReadAllText(path)) : null;
            void Write(string path, JsonNode node) { Directory.CreateDirectory(Path.GetDirectoryName(path)); File.WriteAllText(path, node.ToJsonString()); }
            IEnumerable<JsonObject> Files(string dir) => Directory.Exists(dir) ? Directory.GetFiles(dir, "*.json").Select(f => Read(f).AsObject()) : [];
            JsonObject User(HttpContext c) => (JsonObject)c.Items["user"];
            string Name(HttpContext c) => (string)User(c)["UserName"];
            int Account(HttpContext c) => (int)User(c)["AccountNumber"];
            IEnumerable<JsonObject> Reports(HttpContext c) => Files(P("reports")).Where(r => (int?)r["AddressData"]?["AccountNo"] == Account(c));
            JsonObject Report(HttpContext c, int id) => Read(P("reports", id + ".json")) is JsonObject r && (int?)r["AddressData"]?["AccountNo"] == Account(c) ? r : null;
            IResult Error(string message, int status) => Results.Json(message, statusCode: status);

            // Every call but log in and the database file carries "Authorization: Bearer {token}".
            app.Use(async (c, next) =>
            {
                string auth = c.Request.Headers.Authorization.ToString();
                if (!c.Request.Path.StartsWithSegments("/Authentication/Login") && !c.Request.Path.StartsWithSegments("/Export/UserDatabaseFile"))
                {
                    if (!auth.StartsWith("Bearer ") || !tokens.TryGetValue(auth[7..], out var user))
                    {
                        c.Response.StatusCode = 401;
                        await c.Response.WriteAsJsonAsync("Invalid token, please log in again");
                        return;
                    }
                    c.Items["user"] = user;
                    c.Items["token"] = auth[7..];
                }
                await next();
            });

            app.MapGet("/Authentication/Login", (string userName, string password) =>
            {
                var user = (Read(P("users.json")) as JsonArray ?? []).OfType<JsonObject>().FirstOrDefault(u =>
                    string.Equals((string)u["UserName"], userName, StringComparison.OrdinalIgnoreCase) && (string)u["Password"] == password && password != null);
                // LoginPage maps this text (sic) to its own "credentials not found" message.
                if (user == null) return Error("Invalid Username and Passsword", 401);
                var login = user.DeepClone().AsObject();
                login.Remove("Password");
                login.Remove("Options");
                login["UserId"] ??= new Guid(MD5.HashData(Encoding.UTF8.GetBytes(((string)user["UserName"]).ToLowerInvariant()))).ToString();
                login["Result"] ??= "OK";
                if ((string)login["Result"] == "OK")
                {
                    string token = Guid.NewGuid().ToString("N");
                    tokens[token] = user;
                    login["Token"] = token;
                }
                return Results.Json(login);
            });

            app.MapGet("/Reports/GetUserOptionsByAccountNumber/AccountNumber/{accountNumber:int}", (int accountNumber, HttpContext c) =>
                accountNumber != Account(c) ? Error("Not your account", 403) : Results.Json(new JsonArray((Read(P("users.json")) as JsonArray ?? [])
                    .Where(u => (int?)u["AccountNumber"] == accountNumber).SelectMany(u => u["Options"] as JsonArray ?? [])
                    .Select((o, i) => (JsonNode)new JsonObject { ["UserOptionsID"] = i + 1, ["AccountNumber"] = accountNumber, ["OptionName"] = o["OptionName"]?.DeepClone(), ["OptionValue"] = o["OptionValue"]?.DeepClone() }).ToArray())));

            // searchType: All, Address, TownCity, County, Postcode, ReportNumber; All/All = the latest 100.
            app.MapGet("/Address/GetAddressData/{searchType}/{searchText}", (string searchType, string searchText, HttpContext c) =>
                Results.Json(new JsonArray(Reports(c).Select(r => r["AddressData"].AsObject()).Where(a => searchType == "All"
                    || (searchType == "ReportNumber" ? a["InventoryId"].ToString() == searchText.Trim()
                        : ((searchType == "Address" ? (string)a["Addr1"] + " " + (string)a["Addr2"] : (string)a[searchType]) ?? "").Contains(searchText, StringComparison.OrdinalIgnoreCase)))
                    .OrderByDescending(a => a["Latest"].GetValue<DateTime>()).Take(100).Select(a => a.DeepClone()).ToArray())));

            // A report already held for this account keeps its id; any other gets a new one. The
            // answer is the id under which the report and its photos are kept.
            app.MapPost("/Export/ExportReport", async (HttpContext c) =>
            {
                var export = (await JsonNode.ParseAsync(c.Request.Body)).AsObject();
                var address = export["AddressData"].AsObject();
                lock (gate)
                {
                    int id = (int)address["InventoryId"];
                    if (Report(c, id) == null)
                        id = Files(P("reports")).Select(r => (int)r["AddressData"]["InventoryId"]).Append(100000).Max() + 1;
                    SetInventoryId(export, id);
                    var now = DateTime.Now;
                    address["AccountNo"] = Account(c);
                    address["ExportedDateTime"] = now;
                    address["Latest"] = now;
                    if ((bool?)address["Completed"] == true) address["CompletedDateTime"] = now;
                    Write(P("reports", id + ".json"), export);
                    return Results.Json(id);
                }
            });

            // Photo 1 of a run starts the report's photo set anew.
            app.MapPost("/Export/ExportPhoto", async (HttpContext c) =>
            {
                var photo = (await JsonNode.ParseAsync(c.Request.Body)).AsObject();
                var invPhoto = photo["InvPhoto"].AsObject();
                int id = (int)invPhoto["InventoryId"];
                if (Report(c, id) == null) return Error("Report not found", 404);
                string dir = P("photos", id.ToString());
                lock (gate)
                {
                    if ((int?)photo["CurrentPhoto"] == 1 && Directory.Exists(dir)) Directory.Delete(dir, true);
                    int n = Directory.Exists(dir) ? Directory.GetFiles(dir).Length + 1 : 1;
                    invPhoto["Id"] = n;
                    Write(Path.Combine(dir, n + ".json"), invPhoto);
                }
                return Results.Json("PhotoSaved");
            });

            app.MapGet("/Address/GetInventoryDownload/{inventoryId:int}", (int inventoryId, HttpContext c) =>
            {
                if (Report(c, inventoryId) is not JsonObject download) return Error("Report not found", 404);
                // Parts the export did not send stay out, so the app keeps its empty lists.
                foreach (var (from, to) in new[] { ("SOCdatas", "SOCDatas"), ("Actions", "ActionsList") })
                    if (download[from] is JsonNode part) { download.Remove(from); download[to] = part; }
                foreach (string key in new[] { "ExportLog", "Signatures", "IssueDrafts", "ExportInfo", "UserName" }) download.Remove(key);
                // Photos are listed without their bytes; the app fetches each by its id.
                download["InvPhotos"] = new JsonArray(Files(P("photos", inventoryId.ToString())).Select(p => { p["Photo"] = null; return (JsonNode)p; }).ToArray());
                return Results.Json(download);
            });

            app.MapGet("/Dictionary/GetPhotoByIdandInventoryId/{id:int}/{inventoryId:int?}", (int id, int? inventoryId, HttpContext c) =>
                inventoryId != null && Report(c, inventoryId.Value) != null && Read(P("photos", inventoryId.ToString(), id + ".json")) is JsonObject photo
                    ? Results.Json((string)photo["Photo"]) : Error("Photo not found", 404));

            // Tenant comments come from tenant approval, which is outside the app: comments/{id}.json.
            app.MapGet("/Address/GetTenantCommentsList/{inventoryId:int}/{reportType}", (int inventoryId, string reportType, HttpContext c) =>
                Report(c, inventoryId) == null ? Error("Report not found", 404) : Results.Json(Read(P("comments", inventoryId + ".json")) ?? new JsonArray()));

            // Chunks are written at DataStartPosition; the one that reaches TotalDatabaseSize completes the file.
            app.MapPost("/Export/SubmitUserDatabase", async (HttpContext c) =>
            {
                var chunk = (await JsonNode.ParseAsync(c.Request.Body)).AsObject();
                if (!string.Equals((string)chunk["UserName"], Name(c), StringComparison.OrdinalIgnoreCase)) return Results.Json("ErrorLogin");
                byte[] bytes = Convert.FromBase64String((string)chunk["Base64String"]);
                int start = (int)chunk["DataStartPosition"];
                string part = P("databases", Name(c) + ".part");
                Directory.CreateDirectory(P("databases"));
                using (var file = new FileStream(part, start == 0 ? FileMode.Create : FileMode.OpenOrCreate))
                {
                    file.Position = start;
                    file.Write(bytes);
                }
                if (start + bytes.Length < (int)chunk["TotalDatabaseSize"]) return Results.Json("ChunkSaved");
                File.Move(part, P("databases", Name(c) + ".db"), true);
                return Results.Json("FileSaved");
            });

            app.MapGet("/Export/CancelSubmitUserDatabaseProcess", (HttpContext c) =>
            {
                string part = P("databases", Name(c) + ".part");
                if (File.Exists(part)) File.Delete(part);
                return Results.Json(true);
            });

            // The answer is an absolute URL the app downloads without its token header, so the token is in the path.
            app.MapGet("/Export/RestoretUserDatabase/{userName}", (string userName, HttpContext c) =>
                !string.Equals(userName, Name(c), StringComparison.OrdinalIgnoreCase) ? Error("Not your database", 403)
                    : Results.Json(File.Exists(P("databases", Name(c) + ".db")) ? $"{c.Request.Scheme}://{c.Request.Host}/Export/UserDatabaseFile/{c.Items["token"]}" : ""));

            app.MapGet("/Export/UserDatabaseFile/{token}", (string token) =>
                tokens.TryGetValue(token, out var user) && File.Exists(P("databases", (string)user["UserName"] + ".db"))
                    ? Results.File(P("databases", (string)user["UserName"] + ".db"), "application/octet-stream") : Results.NotFound());

            // A dictionary backup is kept under the account with its id and date: dictionaries/{account}/{id}.json.
            app.MapPost("/Dictionary/BackupDictionary", async (HttpContext c) =>
            {
                var backup = (await JsonNode.ParseAsync(c.Request.Body)).AsObject();
                string dir = P("dictionaries", Account(c).ToString());
                lock (gate)
                {
                    int id = Files(dir).Select(d => (int)d["DictionaryId"]).Append(0).Max() + 1;
                    backup["DictionaryId"] = id;
                    backup["AccountNumber"] = Account(c);
                    backup["AddedDateTime"] = DateTime.Now;
                    Write(Path.Combine(dir, id + ".json"), backup);
                }
                return Results.Json(true);
            });

            app.MapGet("/Dictionary/GetDictionaryList", (HttpContext c) =>
                Results.Json(new JsonArray(Files(P("dictionaries", Account(c).ToString())).OrderByDescending(d => (int)d["DictionaryId"])
                    .Select(d => (JsonNode)new JsonObject { ["DictionaryId"] = d["DictionaryId"].DeepClone(), ["AccountNo"] = Account(c), ["AddedDateTime"] = d["AddedDateTime"].DeepClone() }).ToArray())));

            app.MapGet("/Dictionary/GetRecordsByDictionaryId/{dictionaryId:int}", (int dictionaryId, HttpContext c) =>
                Read(P("dictionaries", Account(c).ToString(), dictionaryId + ".json")) is JsonObject backup ? Results.Json(backup) : Error("Dictionary backup not found", 404));

            return app;
        }

        // The report's rows carry the app's local id; they are kept under the server's id.
        static void SetInventoryId(JsonNode node, int id)
        {
            if (node is JsonObject o)
                foreach (var (key, value) in o.ToList())
                    if (key.Equals("InventoryId", StringComparison.OrdinalIgnoreCase) && value is JsonValue) o[key] = id;
                    else SetInventoryId(value, id);
            else if (node is JsonArray a)
                foreach (var item in a) SetInventoryId(item, id);
        }
    }
}
