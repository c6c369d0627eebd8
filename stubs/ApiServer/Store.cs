// Part of the stand-in for the insurer's server: the in-memory state and the card/token check.
using System.Text.Json.Nodes;

namespace ApiServer;

/// <summary>The member and the policy behind a card id whose token was accepted.</summary>
public sealed record Caller(JsonObject User, JsonObject Policy, string CardId);

/// <summary>
/// Everything the server knows, read from the data file when the server is built. Changes stay in
/// memory until the server stops. Lock <see cref="Sync"/> around any read-modify-write of Data.
/// </summary>
public sealed class Store
{
    sealed class Session
    {
        public string Token;
        public string CardId;
        public DateTime ExpiresUtc;
    }

    // One live session per login user (keyed by UserName): a new token replaces the old one.
    readonly Dictionary<string, Session> sessions = new(StringComparer.OrdinalIgnoreCase);

    public object Sync { get; } = new();
    public JsonObject Data { get; }

    public Store(JsonObject data) => Data = data;

    public static Store Load(string path) => new Store(JsonNode.Parse(File.ReadAllText(path)).AsObject());

    public JsonObject Settings => Data["settings"]?.AsObject() ?? new JsonObject();
    public JsonArray Users => Data["users"]?.AsArray() ?? new JsonArray();
    public JsonArray Policies => Data["policies"]?.AsArray() ?? new JsonArray();

    /// <summary>A string field of a JSON object ("" when missing; numbers and bools as text).</summary>
    public static string Text(JsonNode node, string key)
    {
        var value = node?[key];
        if (value == null) return "";
        if (value is JsonValue v && v.TryGetValue<string>(out var s)) return s;
        return value.ToJsonString();
    }

    static bool Same(string a, string b) => string.Equals(a, b, StringComparison.OrdinalIgnoreCase);

    /// <summary>The login user with this user name (case-insensitive), or null.</summary>
    public JsonObject FindUser(string userName)
    {
        if (string.IsNullOrWhiteSpace(userName)) return null;
        lock (Sync)
            return Users.OfType<JsonObject>().FirstOrDefault(u => Same(Text(u, "UserName"), userName.Trim()));
    }

    /// <summary>The policy whose ClientCode (the card id the app keeps in Settings.CardId) is card, or null.</summary>
    public JsonObject FindPolicy(string card)
    {
        if (string.IsNullOrEmpty(card)) return null;
        lock (Sync)
            return Policies.OfType<JsonObject>().FirstOrDefault(p => Same(Text(p, "ClientCode"), card));
    }

    /// <summary>The login user that holds the policy with this card id, or null.</summary>
    public JsonObject OwnerOf(string card)
    {
        if (string.IsNullOrEmpty(card)) return null;
        lock (Sync)
            return Users.OfType<JsonObject>().FirstOrDefault(u =>
                (u["Cards"] as JsonArray)?.Any(c => Same(c?.ToString(), card)) == true);
    }

    /// <summary>The user's policies in the order of the user's Cards list (the first is the login card).</summary>
    public List<JsonObject> PoliciesOf(JsonObject user)
    {
        lock (Sync)
            return ((user?["Cards"] as JsonArray) ?? new JsonArray())
                .Select(c => FindPolicy(c?.ToString()))
                .Where(p => p != null)
                .ToList();
    }

    /// <summary>
    /// A new token for the user, valid for this card id only, for settings.TokenMinutes (default 600).
    /// It replaces the user's previous token, which is refused from then on.
    /// </summary>
    public string IssueToken(JsonObject user, string card)
    {
        var minutes = 600.0;
        var configured = Settings["TokenMinutes"];
        if (configured is JsonValue v && v.TryGetValue<double>(out var m)) minutes = m;
        var token = Guid.NewGuid().ToString("N");
        lock (Sync)
            sessions[Text(user, "UserName")] = new Session { Token = token, CardId = card, ExpiresUtc = DateTime.UtcNow.AddMinutes(minutes) };
        return token;
    }

    /// <summary>
    /// The caller behind card + token, or null when the card is unknown, the token is not the
    /// current token issued for that card, or it has expired. Routes answer null with <see cref="Refused"/>.
    /// </summary>
    public Caller Authenticate(string card, string token)
    {
        if (string.IsNullOrEmpty(card) || string.IsNullOrEmpty(token)) return null;
        lock (Sync)
        {
            var policy = FindPolicy(card);
            var user = OwnerOf(card);
            if (policy == null || user == null) return null;
            if (!sessions.TryGetValue(Text(user, "UserName"), out var s)) return null;
            if (s.Token != token || !Same(s.CardId, card) || DateTime.UtcNow >= s.ExpiresUtc) return null;
            return new Caller(user, policy, Text(policy, "ClientCode"));
        }
    }

    /// <summary>HTTP 401 with no body: the app's RestClient logs the member out.</summary>
    public static IResult Refused() => Results.StatusCode(StatusCodes.Status401Unauthorized);
}
