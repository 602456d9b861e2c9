// Stands in for the school's server: the v1 account calls, the pages the app opens in WebViews (SN4, news, resources), photos and logo, and the test-only state switch.
using System.Net;
using System.Text.Json.Nodes;
using static ZalvoTra.Server.Store;

namespace ZalvoTra.Server;

public static class Web
{
    public static void Map(WebApplication app)
    {
        app.Post("/api/snt/usuarios/u/p", async c =>
        {
            var b = await Body(c);
            var u = Usuario(S(b, "usr"));
            if (u == null || S(u, "password") != S(b, "pass")) return Json(new JsonObject { ["status"] = "1" });
            Cuenta.Dispositivo(S(u, "login"), S(b, "device_token"), S(b, "os"), null);
            return Json(new JsonObject { ["status"] = "0", ["usuario"] = Cuenta.UsuarioJson(c, u) });
        });
        app.Get("/api/snt/usuarios/u/recuperapass", c => Json(new JsonObject
        {
            ["status"] = L("usuarios").Any(u => string.Equals(S(u, "email"), Q(c, "email"), StringComparison.OrdinalIgnoreCase)) ? "0" : "1"
        }));
        app.Post("/api/snt/savedevicetoken", async c =>
        {
            var b = await Body(c);
            Cuenta.Dispositivo(S(b, "usr"), S(b, "device_token"), S(b, "os"), null);
            return Json(new JsonObject { ["status"] = "0" });
        });

        app.Get("/archivos/logo.png", c => Results.File(Pdf.Png, "image/png"));
        app.Get("/archivos/foto/{uuid}.png", c => Results.File(Pdf.Png, "image/png"));
        app.Get("/noticias", c => Pagina("Noticias - " + S(Colegio, "nombre"), string.Concat(L("noticias").OrderByDescending(n => S(n, "fecha")).Select(n =>
            $"<article><h2>{H(S(n, "titulo"))}</h2><p>{H(S(n, "fecha"))}</p><p>{H(S(n, "texto"))}</p>"
            + (string.IsNullOrEmpty(S(n, "archivo")) ? "" : $"<a href=\"{Base(c)}noticias/{I(n, "id")}/{H(S(n, "archivo"))}\">{H(S(n, "archivo"))}</a>") + "</article>"))));
        app.Get("/noticias/{id}/{archivo}", c =>
        {
            var n = L("noticias").FirstOrDefault(x => S(x, "id") == R(c, "id") && S(x, "archivo") == R(c, "archivo"));
            return n == null ? Results.NotFound() : Results.File(Pdf.Crear(S(Colegio, "nombre"), S(n, "titulo"), S(n, "fecha"), S(n, "texto")), "application/pdf", S(n, "archivo"));
        });
        app.MapMethods("/recursos/{id}", new[] { "GET", "HEAD" }, (Func<HttpContext, IResult>)(c =>
        {
            var m = L("materialdocente").Select(x => (n: S(x, "nombre_archivo"), d: S(x, "descripcion"), u: S(x, "url")))
                .Concat(L("planesadjuntos").Select(x => (n: S(x, "nombre"), d: S(x, "descripcion"), u: S(x, "url")))).FirstOrDefault(x => x.u == "recursos/" + R(c, "id"));
            if (m.u == null) return Results.NotFound();
            return m.n.EndsWith(".pdf") ? Results.File(Pdf.Crear(S(Colegio, "nombre"), m.n, m.d), "application/pdf", m.n) : Pagina(m.n, $"<p>{H(m.d)}</p>");
        }));

        // SN4 pages opened in WebViews with the cloud JWT in jwtSSOAccessSection.
        app.Get("/sn4/encuesta_covid", c =>
        {
            var u = Token.Usuario(Q(c, "jwtSSOAccessSection"));
            if (u == null) return Pagina("Encuesta", "<p>Sesión no válida.</p>", 401);
            var previa = Objs(D["encuestas"]).LastOrDefault(e => S(e, "login") == S(u, "login"));
            return Pagina("Encuesta de salud", (previa == null ? "" : $"<p id=\"previa\">Última respuesta: {H(S(previa, "fecha"))}</p>")
                + $"<form method=\"post\" action=\"{Base(c)}sn4/encuesta_covid?jwtSSOAccessSection={WebUtility.UrlEncode(Q(c, "jwtSSOAccessSection"))}\">"
                + "<label><input type=\"checkbox\" name=\"sintomas\" value=\"si\"> Presenta síntomas</label><button type=\"submit\">Enviar</button></form>");
        });
        app.Post("/sn4/encuesta_covid", async c =>
        {
            var u = Token.Usuario(Q(c, "jwtSSOAccessSection"));
            if (u == null) return Pagina("Encuesta", "<p>Sesión no válida.</p>", 401);
            var form = c.Request.HasFormContentType ? await c.Request.ReadFormAsync() : null;
            (D["encuestas"] ??= new JsonArray()).AsArray().Add(new JsonObject { ["login"] = S(u, "login"), ["sintomas"] = form?["sintomas"].ToString() == "si", ["fecha"] = Iso(DateTime.Now) });
            return Pagina("Encuesta de salud", "<p id=\"estado\">Respuesta registrada.</p>");
        });
        app.Get("/sn4/{pagina}", c =>
        {
            var u = Token.Usuario(Q(c, "jwtSSOAccessSection"));
            if (u == null) return Pagina("SchoolNet", "<p>Sesión no válida.</p>", 401);
            var q = QuienDe(u);
            return Pagina(R(c, "pagina"), string.Concat(q.Alumnos.Select(a => $"<p>{H(Nombre(a))} - {H(S(a, "curso"))}</p>")));
        });
        Actividades.MapSn4(Cloud.Grupo(app, "/sn4api"));

        // Stands in for the maps place search the classmate's detail asks (results[].geometry.location), over data.json's "lugares".
        app.Get("/maps/api/place/textsearch/json", c =>
        {
            string Normal(string s) => string.Join(" ", (s ?? "").ToLowerInvariant().Replace(",", " ").Split(' ', StringSplitOptions.RemoveEmptyEntries));
            // Google's Places Text Search geocodes the query and ranks loose matches. Unlike that
            // service, this stub keeps only the "lugares" entries whose address, lower-cased with
            // commas made into spaces and spaces collapsed, appears whole inside the query, in
            // data order. It also ignores the key and any other parameters.
            var lugares = L("lugares").Where(l => Normal(Q(c, "query")).Contains(Normal(S(l, "direccion")))).Select(l => new JsonObject
            {
                ["formatted_address"] = S(l, "direccion"), ["geometry"] = new JsonObject { ["location"] = new JsonObject { ["lat"] = l["lat"]?.DeepClone(), ["lng"] = l["lng"]?.DeepClone() } }
            });
            var results = Arr(lugares);
            // The only statuses returned are OK and ZERO_RESULTS. The public service can also
            // answer REQUEST_DENIED, INVALID_REQUEST or OVER_QUERY_LIMIT.
            return Json(new JsonObject { ["results"] = results, ["status"] = results.Count > 0 ? "OK" : "ZERO_RESULTS" });
        });

        // TEST-ONLY: {"login": "...", "codigo": N} makes the next v2 answer for that login carry estado.codigo N (forced logout, obsolete version...);
        // with "ruta": "usuario/cambiarcorreo" only the next answer of that path does (a rejected change).
        app.Post("/test/estado", async c =>
        {
            var b = await Body(c);
            if (Usuario(S(b, "login")) == null) return Results.NotFound();
            EstadoSiguiente[S(b, "login") + (S(b, "ruta") is string ruta ? " " + ruta : "")] = I(b, "codigo");
            return Results.Ok();
        });
        // TEST-ONLY: the usage statistics the app has sent so far, as stored.
        app.Get("/test/estadisticas", c => Json(D["estadisticas"]?.DeepClone() ?? new JsonArray()));
    }

    static string H(string s) => WebUtility.HtmlEncode(s ?? "");
    static IResult Pagina(string titulo, string cuerpo, int status = 200) => Results.Content(
        $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{H(titulo)}</title></head><body><h1>{H(titulo)}</h1>{cuerpo}</body></html>", "text/html; charset=utf-8", null, status);
}
