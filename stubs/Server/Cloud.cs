// Stands in for the school's server: the cloud API (JWT, configuration, ids, benefits, learning maps, school activities, signed file URLs).
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using static ZalvoTra.Server.Store;

namespace ZalvoTra.Server;

/// <summary>The cloud JWT: standard Base64 payload (no '-', '_', '+', '/'), HMAC-SHA256 signature in hex.</summary>
public static class Token
{
    static byte[] Clave => Encoding.UTF8.GetBytes("stand-in:" + S(Colegio, "uuid"));
    static string B64(string s) => Convert.ToBase64String(Encoding.UTF8.GetBytes(s)).TrimEnd('=');
    public static string Firma(string s) => Convert.ToHexString(HMACSHA256.HashData(Clave, Encoding.UTF8.GetBytes(s))).ToLower();

    public static string Crear(HttpContext c, JsonObject u)
    {
        var q = QuienDe(u);
        string cabecera = B64("{\"alg\":\"HS256\",\"typ\":\"JWT\"}"), carga;
        int n = 0;
        do
        {
            carga = B64(new JsonObject
            {
                ["uuid"] = S(u, "uuid"), ["login"] = S(u, "login"), ["tipo"] = q.Tipo, ["idPersona"] = q.IdPersona, ["idColegio"] = IdColegio,
                ["clienteActual"] = new JsonObject { ["uuid"] = S(Colegio, "uuid"), ["logo"] = Base(c) + "archivos/logo.png", ["nombre"] = S(Colegio, "nombre") },
                ["iat"] = DateTimeOffset.Now.ToUnixTimeSeconds(), ["n"] = n++
            }.ToJsonString());
        } while (carga.Contains('+') || carga.Contains('/'));
        return cabecera + "." + carga + "." + Firma(cabecera + "." + carga);
    }

    /// <summary>The user of a Bearer token this server signed, or null.</summary>
    public static JsonObject Usuario(string jwt)
    {
        var p = jwt?.Split('.');
        if (p == null || p.Length != 3 || Firma(p[0] + "." + p[1]) != p[2]) return null;
        try
        {
            string b = p[1].PadRight((p[1].Length + 3) / 4 * 4, '=');
            return Store.Usuario(S(JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(b))), "login"));
        }
        catch (FormatException) { return null; }
    }
}

public static class Cloud
{
    public static string Jwt(HttpContext c) => c.Request.Headers.Authorization.ToString() is string h && h.StartsWith("Bearer ") ? h[7..].Trim() : null;

    /// <summary>Endpoints under /cloud that need the JWT V2-14 handed out (401 otherwise).</summary>
    public static RouteGroupBuilder Grupo(WebApplication app, string prefijo = "/cloud")
    {
        var g = app.MapGroup(prefijo);
        g.AddEndpointFilter(async (ctx, next) =>
        {
            var u = Token.Usuario(Jwt(ctx.HttpContext));
            if (u == null) return Results.Unauthorized();
            ctx.HttpContext.Items["quien"] = QuienDe(u);
            return await next(ctx);
        });
        return g;
    }
    public static Quien Yo(HttpContext c) => (Quien)c.Items["quien"];
    public static IResult Resp(HttpContext c, JsonObject respuesta) => Json(new JsonObject { ["respuesta"] = respuesta, ["newToken"] = Jwt(c) });
    static bool MiAlumno(HttpContext c, JsonObject a) => a != null && Yo(c).Alumnos.Any(x => I(x, "id") == I(a, "id"));

    public static void Map(WebApplication app)
    {
        var g = Grupo(app);
        g.Get("configuracion/obtenerConfiguracion/{idColegio}", Configuracion);
        g.Get("configuracion/obtenerConfiguracionEFFM/{idColegio}", Configuracion);
        g.Post("personas/obtenerUUID", async c =>
        {
            var a = Alumno(I(await Body(c), "id_persona"));
            if (!MiAlumno(c, a)) return Resp(c, new JsonObject { ["error"] = true });
            var datos = new JsonObject { ["idcloud"] = S(a, "uuid"), ["uuid_curso"] = S(Curso(a), "uuid") };
            return Json(new JsonObject { ["datos"] = datos, ["respuesta"] = new JsonObject { ["error"] = false, ["datos"] = datos.DeepClone() }, ["newToken"] = Jwt(c) });
        });
        g.Get("beneficios/obtenerCodigo/{uuid}", Beneficio);
        g.Get("mapasAprendizaje/obtenerFiltros/{idAlumno}", FiltrosMapas);
        g.Get("mapasAprendizaje/obtenerMapas/{idAlumno}/{idAsignatura}/{idPeriodo}", Mapas);
        Actividades.Map(g);
        foreach (var r in new[] { Grupo(app), Grupo(app, "/") })
        {
            r.Get("archivos/getUploadSignedURL", c => Firmada(c, "PUT"));
            r.Get("archivos/getDownloadSignedURL", c => Firmada(c, "GET"));
            r.Post("archivos/ingresarBucketArchivo", async c =>
            {
                var b = await Body(c);
                b["usuario"] = Yo(c).Login;
                (D["registrados"] ??= new JsonArray()).AsArray().Add(b);
                return Resp(c, new JsonObject { ["error"] = null, ["uuidArchivo"] = S(b, "uuidArchivo") });
            });
        }
        app.Get("/archivos/blob/{**ruta}", c => Firmado(c, "GET") ? Descarga(Archivo(R(c, "ruta"))) : Results.StatusCode(403));
        app.Put("/archivos/blob/{**ruta}", async c =>
        {
            if (!Firmado(c, "PUT")) return Results.StatusCode(403);
            using var ms = new MemoryStream();
            await c.Request.Body.CopyToAsync(ms);
            D["subidos"][R(c, "ruta")] = new JsonObject { ["mime"] = c.Request.ContentType, ["datos"] = Convert.ToBase64String(ms.ToArray()), ["fecha"] = Iso(DateTime.Now) };
            return Results.Ok();
        });
    }

    static IResult Configuracion(HttpContext c)
    {
        if (R(c, "idColegio") != IdColegio.ToString()) return Resp(c, new JsonObject { ["error"] = true });
        var cfg = D["cloud"];
        var ben = Copy(cfg["beneficios"]).AsObject();
        ben["beneficios"] = Arr(L("beneficios").Select(x => new JsonObject { ["uuid_beneficio"] = S(x, "uuid"), ["nombre_beneficio"] = S(x, "nombre"), ["descripcion_beneficio"] = S(x, "descripcion") }));
        var datos = new JsonObject
        {
            ["accountTrack"] = new JsonObject { ["permite_pago_parcial"] = Bool(cfg, "permite_pago_parcial") }, ["actividadesEscolares"] = Copy(cfg["actividadesEscolares"]),
            ["retiros"] = Copy(cfg["retiros"]), ["encuestaCovid"] = Copy(cfg["encuestaCovid"]), ["mapasAprendizaje"] = Copy(cfg["mapasAprendizaje"]), ["beneficios"] = ben,
            ["comunicaciones"] = Copy(cfg["comunicaciones"])
        };
        return Resp(c, new JsonObject { ["error"] = false, ["datos"] = datos });
    }

    /// <summary>The person's code for a benefit (same code every time it is asked); each request is kept.</summary>
    static IResult Beneficio(HttpContext c)
    {
        var b = L("beneficios").FirstOrDefault(x => S(x, "uuid") == R(c, "uuid"));
        if (b == null || !Bool(D["cloud"]["beneficios"], "habilitado")) return Resp(c, new JsonObject { ["error"] = true, ["datos"] = new JsonObject() });
        string codigo = S(b, "prefijo") + "-" + Md5(S(Yo(c).Usuario, "uuid") + S(b, "uuid"))[..6].ToUpper();
        (D["canjes"] ??= new JsonArray()).AsArray().Add(new JsonObject { ["login"] = Yo(c).Login, ["beneficio"] = S(b, "uuid"), ["codigo"] = codigo, ["fecha"] = Iso(DateTime.Now) });
        return Resp(c, new JsonObject { ["error"] = null, ["datos"] = new JsonObject { ["codigo"] = codigo } });
    }

    // ---- learning maps ----
    static IResult FiltrosMapas(HttpContext c)
    {
        var a = Alumno(int.TryParse(R(c, "idAlumno"), out int id) ? id : 0);
        if (!MiAlumno(c, a)) return Resp(c, new JsonObject { ["error"] = true });
        var conMapa = L("mapas").Where(m => I(m, "nivel") == I(a, "nivelnumero")).ToList();
        return Resp(c, new JsonObject
        {
            ["error"] = null,
            ["asignaturas"] = Arr(AsignaturasDe(a).Where(s => conMapa.Any(m => I(m, "idasignatura") == I(s, "id"))).Select(s => new JsonObject
            {
                ["id"] = I(s, "id"), ["nombreinterno"] = S(s, "nombreinterno"), ["ordengeneral"] = S(s, "orden")
            })),
            ["periodos"] = Arr(L("periodos").Select(p => new JsonObject
            {
                ["numero"] = I(p, "numero"), ["nombre"] = S(p, "nombre"), ["fechainicio"] = S(p, "fechainicio"), ["fechatermino"] = S(p, "fechatermino"), ["orden"] = I(p, "numero")
            })),
            ["publicar"] = Bool(D["cloud"]["mapasAprendizaje"], "habilitado")
        });
    }

    static JsonObject Mapa(JsonObject m, int idAlumno, int nivel, int padre, int tipoPadre)
    {
        var ev = L("evaluacionesmapa").FirstOrDefault(e => I(e, "idalumno") == idAlumno && I(e, "id") == I(m, "id"));
        var o = new JsonObject
        {
            ["id"] = I(m, "id"), ["enunciado"] = S(m, "enunciado"), ["orden"] = I(m, "orden"), ["tipo"] = I(m, "tipo"), ["padre"] = padre, ["tipo_padre"] = tipoPadre,
            ["indicador"] = S(ev, "indicador"), ["eval"] = S(ev, "eval"), ["observacion"] = S(ev, "observacion"), ["fechaaprobacion"] = S(ev, "fechaaprobacion"), ["nivel"] = nivel
        };
        if (m["aprendizajes"] is JsonArray hijos) o["aprendizajes"] = Arr(Objs(hijos).Select(h => Mapa(h, idAlumno, nivel + 1, I(m, "id"), I(m, "tipo"))));
        return o;
    }

    static IResult Mapas(HttpContext c)
    {
        var a = Alumno(int.TryParse(R(c, "idAlumno"), out int id) ? id : 0);
        if (!MiAlumno(c, a)) return Resp(c, new JsonObject { ["error"] = true });
        var mapas = L("mapas").Where(m => I(m, "nivel") == I(a, "nivelnumero") && S(m, "idasignatura") == R(c, "idAsignatura") && S(m, "periodo") == R(c, "idPeriodo"));
        return Resp(c, new JsonObject { ["error"] = null, ["mapas"] = Arr(mapas.Select(m => Mapa(m, id, 1, 0, 0))) });
    }

    // ---- signed file URLs ----
    /// <summary>A URL on this server for fileName, signed for one verb; a download URL is only given for a file that exists.</summary>
    static IResult Firmada(HttpContext c, string verbo)
    {
        string ruta = Q(c, "fileName")?.TrimStart('/');
        if (string.IsNullOrEmpty(ruta) || (verbo == "GET" && Archivo(ruta) == null)) return Resp(c, new JsonObject { ["error"] = "El archivo no existe", ["url"] = null });
        long exp = DateTimeOffset.Now.ToUnixTimeSeconds() + (long.TryParse(Q(c, "expires"), out long e) ? e : 3600);
        string url = Base(c) + "archivos/blob/" + string.Join("/", ruta.Split('/').Select(Uri.EscapeDataString)) + $"?exp={exp}&sig={Token.Firma(verbo + ruta + exp)}";
        return Resp(c, new JsonObject { ["error"] = null, ["url"] = url });
    }
    static bool Firmado(HttpContext c, string verbo) => long.TryParse(Q(c, "exp"), out long exp) && exp >= DateTimeOffset.Now.ToUnixTimeSeconds()
        && Q(c, "sig") == Token.Firma(verbo + R(c, "ruta") + exp);
}
