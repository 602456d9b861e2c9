// Stands in for the school's server: communications, both the EF ones of the v2 API and the cloud messages with threads, replies and attachments.
using System.Text;
using System.Text.Json.Nodes;
using static ZalvoTra.Server.Store;

namespace ZalvoTra.Server;

public static class Comunicaciones
{
    const string P = Cuenta.P;

    public static void Map(WebApplication app)
    {
        app.Post(P + "comunicaciones", Lista);
        app.Post(P + "comunicaciones/contenido", Contenido);
        app.Post("/api/snt/comunicaciones", Lista);
        app.Post("/api/snt/contenidocomunicacion", Contenido);
        app.Get("/api/snt/obtieneadjunto", c => AdjuntoEF(Q(c, "ruta")));
        app.Get("/snt/archivos/comunicaciones/{id}", c => AdjuntoEF("snt/archivos/comunicaciones/" + R(c, "id")));
        app.Get(P + "comunicaciones/descargarAdjuntoNuevaComm", c => Q(c, "url") is string u && u.StartsWith(Base(c)) ? Results.Redirect(u) : Results.NotFound());

        var g = Cloud.Grupo(app);
        g.Post("comunicaciones/obtenerComunicacionesExterno", ListaCloud);
        g.Get("comunicaciones/detalle/{uuid}", Detalle);
        g.Post("comunicaciones/marcarComoLeido", MarcarLeido);
        g.Post("comunicaciones/responderComunicacion", Responder);
        g.Post("comunicaciones/obtenerDestinatariosUsuario", Destinatarios);
        g.Post("comunicaciones/enviarComunicacionExternoMultiple", Enviar);
        g.Get("comunicaciones/adjunto/{uuid}", c =>
        {
            var adj = L("mensajes").SelectMany(m => Objs(m["adjuntos"])).FirstOrDefault(a => S(a, "uuid") == R(c, "uuid"));
            if (adj == null) return Results.NotFound();
            return Descarga(Archivo("comunicaciones/" + S(adj, "uuid")) ?? Generado(S(adj, "nombre"), S(Colegio, "nombre"), S(adj, "nombre")), S(adj, "nombre"));
        });
    }

    // ---- EF (v2) ----
    static bool Para(JsonObject com, JsonObject alumno, params string[] a) => a.Contains(S(com, "para")) && (com["cursos"] as JsonArray).Any(x => x.ToString() == S(alumno, "curso"));
    static JsonObject ComunicacionJson(JsonObject m, string login)
    {
        var p = Profesor(I(m, "idprofesor"));
        return new JsonObject
        {
            ["id_comunicacion"] = I(m, "id"), ["asunto"] = S(m, "asunto"), ["adjunto"] = (m["adjuntos"] as JsonArray).Count, ["importancia"] = I(m, "importancia"),
            ["fecha_ingreso"] = F(S(m, "fecha")).ToString("s", Inv), ["estado"] = L("leidas").Any(x => S(x, "login") == login && I(x, "id") == I(m, "id")) ? 2 : 1,
            ["nombre"] = S(p, "nombres"), ["apellido"] = S(p, "appaterno"), ["mail_replayto"] = S(p, "email"), ["usuarioct"] = I(m, "idprofesor")
        };
    }

    static async Task<IResult> Lista(HttpContext c)
    {
        var b = await Body(c);
        var q = Quien(b, c);
        if (q == null) return Estado(1);
        var contenido = new JsonObject
        {
            ["ruta_colegio"] = S(Colegio, "ruta_colegio"),
            ["comunicaciones"] = Arr(q.Alumnos.Select(a => new JsonObject
            {
                ["idalumno"] = I(a, "id"), ["comunicaciones"] = Arr(L("comunicaciones").Where(m => Para(m, a, "alumnos", "todos")).Select(m => (JsonNode)ComunicacionJson(m, q.Login)))
            })),
            ["comunicacionesApo"] = q.Tipo == 1 ? Arr(L("comunicaciones").Where(m => q.Alumnos.Any(a => Para(m, a, "apoderados", "todos"))).Select(m => (JsonNode)ComunicacionJson(m, q.Login))) : new JsonArray(),
            ["comunicacioneshijos"] = new JsonArray(),
            ["config"] = Cuenta.ConfigDe(q, "comunicaciones_"),
            ["secciones"] = null
        };
        return Env(q, contenido, 0, new JsonObject { ["permisos"] = Permisos() });
    }

    /// <summary>The message body (base64 of its HTML) and attachments; reading it marks it read for the person of tk2.</summary>
    static async Task<IResult> Contenido(HttpContext c)
    {
        var b = await Body(c);
        var m = L("comunicaciones").FirstOrDefault(x => S(x, "id") == S(b, "idcomunicacion"));
        if (m == null) return Results.NotFound();
        var q = Quien(b, c);
        if (q != null && !L("leidas").Any(x => S(x, "login") == q.Login && I(x, "id") == I(m, "id")))
            A("leidas").Add(new JsonObject { ["login"] = q.Login, ["id"] = I(m, "id"), ["fecha"] = Iso(DateTime.Now) });
        return Json(new JsonObject
        {
            ["html"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(S(m, "html"))),
            ["adjuntos"] = Arr(Objs(m["adjuntos"]).Select(a => new JsonObject
            {
                ["id_adjunto"] = I(a, "id_adjunto"), ["nombre"] = S(a, "nombre"), ["tamano"] = (long)AdjuntoPdf(m, a).Length,
                ["ruta"] = "snt/archivos/comunicaciones/" + I(a, "id_adjunto"), ["id_tipo"] = 1
            }))
        });
    }
    static byte[] AdjuntoPdf(JsonObject m, JsonObject a) => Pdf.Crear(S(Colegio, "nombre"), S(m, "asunto"), S(a, "nombre"), S(m, "fecha"));
    static IResult AdjuntoEF(string ruta)
    {
        foreach (var m in L("comunicaciones"))
            foreach (var a in Objs(m["adjuntos"]))
                if ("snt/archivos/comunicaciones/" + I(a, "id_adjunto") == ruta?.TrimStart('/')) return Results.File(AdjuntoPdf(m, a), "application/pdf", S(a, "nombre"));
        return Results.NotFound();
    }

    // ---- cloud ----
    static string Yo(HttpContext c) => S(Cloud.Yo(c).Usuario, "uuid");
    public static string NombrePersona(string uuid)
    {
        var p = ProfesorUuid(uuid) ?? L("relfams").FirstOrDefault(r => S(r, "uuid") == uuid) ?? AlumnoUuid(uuid);
        return p == null ? "" : Nombre(p);
    }
    static bool ParaMi(JsonObject m, string yo) => (m["para"] as JsonArray).Any(x => x.ToString() == yo);
    static bool Leido(JsonObject m, string yo) => !ParaMi(m, yo) || L("mensajesleidos").Any(x => S(x, "persona") == yo && S(x, "uuid") == S(m, "uuid"));
    static List<JsonObject> Hilo(string raiz) => L("mensajes").Where(m => S(m, "raiz") == raiz).OrderBy(m => S(m, "fecha")).ToList();

    static async Task<IResult> ListaCloud(HttpContext c)
    {
        var b = await Body(c);
        string yo = Yo(c);
        int offset = I(b, "offset"), limit = I(b, "limit") is int l && l > 0 ? l : 10;
        var hilos = L("mensajes").GroupBy(m => S(m, "raiz")).Select(g => g.OrderBy(m => S(m, "fecha")).ToList())
            .Where(h => h.Any(m => S(m, "de") == yo || ParaMi(m, yo))).OrderByDescending(h => S(h[^1], "fecha")).Skip(offset).Take(limit);
        var lista = Arr(hilos.Select(h =>
        {
            var raiz = h[0];
            return new JsonObject
            {
                ["uuid_comunicacion"] = S(raiz, "uuid"), ["fecha"] = S(h[^1], "fecha"), ["asunto"] = S(raiz, "asunto"), ["adjuntos"] = h.Sum(m => (m["adjuntos"] as JsonArray).Count),
                ["remitente"] = NombrePersona(S(raiz, "de")), ["uuid_remitente"] = S(raiz, "de"), ["entrante"] = S(raiz, "de") != yo, ["enviada"] = S(raiz, "de") == yo,
                ["leido"] = h.All(m => Leido(m, yo)), ["permite_respuesta"] = Bool(raiz, "permite_respuesta"), ["largo_hilo"] = h.Count, ["mensaje_tt"] = false,
                ["url_comunicacion"] = Base(c) + "cloud/comunicaciones/detalle/" + S(raiz, "uuid"), ["sin_leer"] = h.Count(m => !Leido(m, yo))
            };
        }));
        return Cloud.Resp(c, new JsonObject { ["error"] = null, ["comunicaciones"] = lista });
    }

    static JsonObject AdjuntoCloud(HttpContext c, JsonObject m, JsonObject a) => new()
    {
        ["uuid_comunicacion"] = S(m, "uuid"), ["uuid_adjunto"] = S(a, "uuid"), ["ruta_archivo"] = "comunicaciones/" + S(a, "uuid"), ["nombre_adjunto"] = S(a, "nombre"),
        ["tipo"] = S(a, "tipo"), ["url_descarga"] = Base(c) + "cloud/comunicaciones/adjunto/" + S(a, "uuid")
    };

    static IResult Detalle(HttpContext c)
    {
        string yo = Yo(c);
        var m0 = L("mensajes").FirstOrDefault(m => S(m, "uuid") == R(c, "uuid"));
        var h = m0 == null ? null : Hilo(S(m0, "raiz"));
        if (h == null || !h.Any(m => S(m, "de") == yo || ParaMi(m, yo))) return Cloud.Resp(c, new JsonObject { ["error"] = true });
        return Cloud.Resp(c, new JsonObject
        {
            ["error"] = null, ["html_sin_escapar"] = S(h[0], "cuerpo"),
            ["adjuntos"] = Arr(h.SelectMany(m => Objs(m["adjuntos"]).Select(a => AdjuntoCloud(c, m, a)))),
            ["hilo"] = Arr(h.Select(m => new JsonObject
            {
                ["uuid_comunicacion"] = S(m, "uuid"), ["fecha_ingreso"] = F(S(m, "fecha")).ToString("yyyy-MM-dd HH:mm", Inv), ["asunto"] = S(m, "asunto"),
                ["adjunto"] = (m["adjuntos"] as JsonArray).Count, ["emisor"] = NombrePersona(S(m, "de")), ["uuid_usuario"] = S(m, "de"), ["entrante"] = S(m, "de") != yo,
                ["enviada"] = S(m, "de") == yo, ["leido"] = Leido(m, yo), ["permite_respuesta"] = Bool(h[0], "permite_respuesta"), ["largo_hilo"] = h.Count, ["cuerpo"] = S(m, "cuerpo")
            }))
        });
    }

    static async Task<IResult> MarcarLeido(HttpContext c)
    {
        var b = await Body(c);
        string yo = Yo(c);
        var m0 = L("mensajes").FirstOrDefault(m => S(m, "uuid") == S(b, "uuidComunicacion"));
        if (m0 == null) return Cloud.Resp(c, new JsonObject { ["error"] = true });
        foreach (var m in Hilo(S(m0, "raiz")).Where(m => ParaMi(m, yo) && !Leido(m, yo)))
            A("mensajesleidos").Add(new JsonObject { ["persona"] = yo, ["uuid"] = S(m, "uuid"), ["fecha"] = Iso(DateTime.Now) });
        return Cloud.Resp(c, new JsonObject { ["error"] = null });
    }

    /// <summary>Files sent as base64 (the app sends data URIs) are kept as uploaded bytes under comunicaciones/&lt;uuid&gt;.</summary>
    static JsonArray Archivos(JsonObject b)
    {
        var r = new JsonArray();
        foreach (var f in Objs(b["files"]))
        {
            string uuid = Nuevo();
            D["subidos"]["comunicaciones/" + uuid] = new JsonObject { ["mime"] = S(f, "type"), ["datos"] = (S(f, "b64") ?? "").Split(',')[^1] };
            r.Add(new JsonObject { ["uuid"] = uuid, ["nombre"] = S(f, "name"), ["tipo"] = S(f, "type") });
        }
        return r;
    }

    static JsonObject Guardar(string raiz, string de, IEnumerable<string> para, JsonObject b, bool permite)
    {
        string uuid = Store.Nuevo();
        var m = new JsonObject
        {
            ["uuid"] = uuid, ["raiz"] = raiz ?? uuid, ["fecha"] = Iso(DateTime.Now), ["asunto"] = S(b, "asunto") ?? "", ["de"] = de, ["para"] = Arr(para.Distinct().Select(x => (JsonNode)x)),
            ["cuerpo"] = S(b, "mensaje") ?? "", ["permite_respuesta"] = permite, ["adjuntos"] = Archivos(b)
        };
        A("mensajes").Add(m);
        return m;
    }

    static async Task<IResult> Responder(HttpContext c)
    {
        var b = await Body(c);
        string yo = Yo(c);
        var m0 = L("mensajes").FirstOrDefault(m => S(m, "uuid") == S(b, "uuidComunicacion"));
        var h = m0 == null ? null : Hilo(S(m0, "raiz"));
        if (h == null || !Bool(h[0], "permite_respuesta") || !h.Any(m => S(m, "de") == yo || ParaMi(m, yo))) return Cloud.Resp(c, new JsonObject { ["error"] = true });
        var otros = h.SelectMany(m => (m["para"] as JsonArray).Select(x => x.ToString()).Append(S(m, "de"))).Where(x => x != yo);
        var nuevo = Guardar(S(h[0], "uuid"), yo, otros, b, true);
        return Cloud.Resp(c, new JsonObject { ["error"] = null, ["uuidComunicacion"] = S(nuevo, "uuid") });
    }

    /// <summary>Who the person may write to: the teachers of their pupils' subjects and the head teachers.</summary>
    static JsonArray ListaDestinatarios(HttpContext c, Quien q) => Arr(q.Alumnos.SelectMany(a => AsignaturasDe(a).Select(s => I(s, "idprofesor")).Append(I(Curso(a), "jefe")))
        .Distinct().Select(Profesor).Where(p => p != null).Select(p => new JsonObject
        {
            ["uuid"] = S(p, "uuid"), ["nombre"] = Nombre(p), ["avatar"] = Foto(c, S(p, "uuid")), ["tipo"] = "profesor"
        }));

    static IResult Destinatarios(HttpContext c) => Cloud.Resp(c, new JsonObject { ["error"] = null, ["destinatarios"] = ListaDestinatarios(c, Cloud.Yo(c)) });

    static async Task<IResult> Enviar(HttpContext c)
    {
        var b = await Body(c);
        var q = Cloud.Yo(c);
        var validos = ListaDestinatarios(c, q).Select(x => S(x, "uuid")).ToHashSet();
        var para = Objs(b["destinatarios"]).Concat(Objs(b["cc"])).Select(d => S(d, "uuidDestino")).ToList();
        if (para.Count == 0 || para.Any(p => !validos.Contains(p))) return Cloud.Resp(c, new JsonObject { ["error"] = true, ["mensaje"] = "Destinatario no válido" });
        var m = Guardar(null, Yo(c), para, b, true);
        return Cloud.Resp(c, new JsonObject { ["error"] = null, ["uuidComunicacion"] = S(m, "uuid") });
    }
}
