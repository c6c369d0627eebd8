// Part of the stand-in for the insurer's server: builds the web application and maps every route.
using System.Text.Json.Serialization;
using ApiServer.Routes;

namespace ApiServer;

public static class ApiServerHost
{
    public const string DefaultUrl = "http://127.0.0.1:5080";

    /// <summary>
    /// Builds the server. Addresses come from --urls (or ASPNETCORE_URLS), else DefaultUrl. State is
    /// read fresh from dataFile, or from data.json beside the assembly.
    /// </summary>
    public static WebApplication Create(string[] args, string dataFile = null)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions
        {
            Args = args ?? Array.Empty<string>(),
            ContentRootPath = AppContext.BaseDirectory,
        });
        if (string.IsNullOrEmpty(builder.Configuration["urls"]))
            builder.WebHost.UseUrls(DefaultUrl);

        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        builder.Services.ConfigureHttpJsonOptions(o =>
        {
            o.SerializerOptions.PropertyNamingPolicy = null;
            o.SerializerOptions.DictionaryKeyPolicy = null;
            o.SerializerOptions.PropertyNameCaseInsensitive = true;
            o.SerializerOptions.NumberHandling = JsonNumberHandling.AllowReadingFromString;
        });

        var store = Store.Load(dataFile ?? Path.Combine(AppContext.BaseDirectory, "data.json"));
        builder.Services.AddSingleton(store);

        var app = builder.Build();
        LoginRoutes.Map(app, store);
        HomeRoutes.Map(app, store);
        HospitalRoutes.Map(app, store);
        ClaimRoutes.Map(app, store);
        TrackClaimRoutes.Map(app, store);
        DocumentRoutes.Map(app, store);
        ProfileRoutes.Map(app, store);
        EnrollmentRoutes.Map(app, store);
        ECardRoutes.Map(app, store);
        return app;
    }
}
