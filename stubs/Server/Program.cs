// Stands in for the school's server: starts on the --urls given (loopback), serves every path the app's Connection, Connection2 and Connection3 call.
// Usage: dotnet run --project stubs/Server -- --urls http://127.0.0.1:5080 [--state FILE]
// Without --state, changes live in memory for the run; data.json is never rewritten.
using ZalvoTra.Server;

var builder = WebApplication.CreateBuilder(args);
builder.Logging.SetMinimumLevel(LogLevel.Warning);
var app = builder.Build();
Store.Load(builder.Configuration["state"]);

// One request at a time over the shared data; changes are written to --state after each non-GET request.
app.Use(async (c, next) =>
{
    await Store.Gate.WaitAsync();
    try { await next(); }
    finally
    {
        if (!HttpMethods.IsGet(c.Request.Method) && !HttpMethods.IsHead(c.Request.Method)) Store.Save();
        Store.Gate.Release();
    }
});

Cuenta.Map(app);
Academico.Map(app);
Comunicaciones.Map(app);
Pagos.Map(app);
Cloud.Map(app);
Retiros.Map(app);
DatosPersonales.Map(app);
Web.Map(app);

app.Run();
