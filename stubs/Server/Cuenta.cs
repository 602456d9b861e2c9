// Stands in for the school's server: login, accounts, devices, cloud token, main menu (menu3) and news of the v2 API.
using System.Text.Json.Nodes;
using static ZalvoTra.Server.Store;

namespace ZalvoTra.Server;

public static class Cuenta
{
    public const string P = "/snt/mobile/api/v2/";

    public static void Map(WebApplication app)
    {
        app.Post(P + "usuario/login", Login);
        app.Post(P + "usuario/usuariobyemail", LoginGoogle);
        app.Get(P + "usuario/recuperapass", RecuperaPass);
        app.Post(P + "usuario/cambiarcorreo", CambiarCorreo);
        app.Post(P + "usuario/cambiarContrasena", CambiarContrasena);
        app.Post(P + "usuarios/actualizarcontrasena", CambiarContrasenaEF);
        app.Post(P + "usuario/cierresesion", CierreSesion);
        app.Post(P + "usuario/obtieneusuario", async c => Json(new JsonObject { ["usuarios"] = UsuarioJson(c, Usuario(S(await Body(c), "login"))) }));
        app.Post(P + "usuario/UCuenta", UnificarCuenta);
        app.Post(P + "miCuenta/listaDispositivos", ListaDispositivos);
        app.Get(P + "tokencloud/obtieneToken", ObtieneToken);
        app.Post(P + "menu3", Menu3);
        app.Post("/api/snt/menu", Menu3);
        app.Post(P + "secciones/marcaIngresoNovedad", MarcaNovedad);
        app.Post(P + "comun/buscarValoraciones", Valoraciones);
        app.Get(P + "novedades", c => Novedades(c, false));
        app.Get(P + "novedades-para-notificacion-push", c => Novedades(c, true));
        app.Get(P + "PermisoNovedadesPorColegio", PermisoNovedades);
    }

    public static JsonObject UsuarioJson(HttpContext c, JsonObject u)
    {
        if (u == null) return null;
        var q = QuienDe(u);
        int tipo = I(u, "tipo");
        return new JsonObject
        {
            ["login"] = S(u, "login"), ["uuid"] = S(u, "uuid"), ["password"] = null, ["rol"] = S(Colegio, "rol"), ["codigopais"] = S(Colegio, "codigopais"),
            ["tipo"] = tipo, ["idrelfamiliar"] = tipo == 1 ? q.IdPersona : q.RelFam != null ? I(q.RelFam, "id") : 0, ["idalumno"] = tipo == 2 ? q.IdPersona : 0, ["idprofesor"] = 0,
            ["inactivo"] = I(u, "inactivo"), ["motivoinactivacion"] = "", ["idiomapreferido"] = S(u, "idiomapreferido"), ["email"] = S(u, "email"),
            ["identificador"] = S(u, "identificador"), ["idnacional"] = S(u, "identificador"), ["idintranetcolegio"] = IdColegio, ["nombrecolegio"] = S(Colegio, "nombre"),
            ["src_logo_colegio"] = Base(c) + "archivos/logo.png", ["activocolegio"] = 1, ["desactiva_pubcolegio"] = 0, ["idef"] = I(u, "idef")
        };
    }

    static JsonArray Vinculadas(HttpContext c, JsonObject u) =>
        Arr((u["vinculadas"] as JsonArray ?? new JsonArray()).Select(l => Usuario(l.ToString())).Where(x => x != null).Select(x => UsuarioJson(c, x)));

    /// <summary>Keeps the device a login uses (login, menu, device list); an empty token is not a device.</summary>
    public static void Dispositivo(string login, string token, string os, string nombre)
    {
        if (string.IsNullOrEmpty(token) || string.IsNullOrEmpty(login)) return;
        var d = L("dispositivos").FirstOrDefault(x => S(x, "login") == login && S(x, "device_token") == token);
        if (d == null) A("dispositivos").Add(d = new JsonObject { ["login"] = login, ["device_token"] = token, ["os"] = os ?? "android", ["nombre_disp"] = nombre ?? "" });
        if (!string.IsNullOrEmpty(nombre)) d["nombre_disp"] = nombre;
        d["updated_at"] = Iso(DateTime.Now);
        d["last_conn"] = Iso(DateTime.Now);
    }

    static async Task<IResult> Login(HttpContext c)
    {
        var b = await Body(c);
        var u = Usuario(S(b, "usr"));
        if (u == null || S(u, "password") != S(b, "pass")) return Estado(9);
        if (I(u, "inactivo") == 1) return Estado(6);
        Dispositivo(S(u, "login"), S(b, "device_token"), S(b, "os"), null);
        return Env(QuienDe(u), new JsonObject { ["usuario"] = UsuarioJson(c, u), ["otras_cuentas"] = Vinculadas(c, u) });
    }

    static async Task<IResult> LoginGoogle(HttpContext c)
    {
        var b = await Body(c);
        var u = L("usuarios").FirstOrDefault(x => Bool(x, "google") && string.Equals(S(x, "email"), S(b, "correo"), StringComparison.OrdinalIgnoreCase));
        if (u == null) return Estado(14);
        Dispositivo(S(u, "login"), S(b, "device_token"), S(b, "os"), null);
        var info = new JsonArray(new JsonObject
        {
            ["rol"] = S(Colegio, "rol"), ["idintranet"] = IdColegio.ToString(), ["googlesignin"] = I(Colegio, "googlesignin"),
            ["modgoogleuser"] = I(Colegio, "modgoogleuser"), ["modpwd"] = I(Colegio, "modpwd")
        });
        return Env(QuienDe(u), new JsonObject { ["usuario"] = UsuarioJson(c, u), ["otras_cuentas"] = Vinculadas(c, u), ["infocolegio"] = info }, 12);
    }

    static IResult RecuperaPass(HttpContext c)
    {
        string email = Q(c, "email") ?? "";
        var u = L("usuarios").FirstOrDefault(x => string.Equals(S(x, "email"), email, StringComparison.OrdinalIgnoreCase) || string.Equals(S(x, "login"), email, StringComparison.OrdinalIgnoreCase));
        if (u == null) return Estado(10);
        (D["correos"] ??= new JsonArray()).AsArray().Add(new JsonObject { ["para"] = S(u, "email"), ["asunto"] = "Recuperar contraseña", ["fecha"] = Iso(DateTime.Now) });
        return Estado(0);
    }

    static async Task<IResult> CambiarCorreo(HttpContext c)
    {
        var b = await Body(c);
        var u = Usuario(S(b, "login"));
        if (u == null) return Estado(10);
        if (EstadoSiguiente.Remove(S(b, "login") + " usuario/cambiarcorreo", out int forzado)) return Estado(forzado);
        u["email"] = S(b, "email");
        var q = QuienDe(u);
        if (q.Tipo == 1) q.RelFam["email"] = S(b, "email"); else q.Alumnos[0]["email"] = S(b, "email");
        return Json(new JsonObject { ["estado"] = new JsonObject { ["codigo"] = 0 }, ["respuesta"] = new JsonObject { ["email"] = S(b, "email") }, ["total"] = new JsonObject { ["actualizados"] = 1 } });
    }

    static async Task<IResult> CambiarContrasena(HttpContext c)
    {
        var b = await Body(c);
        var u = Usuario(S(b, "login"));
        if (u == null || S(u, "password") != S(b, "old_password")) return Estado(9);
        u["password"] = S(b, "new_password");
        return Env(QuienDe(u), new JsonObject { ["login"] = S(u, "login") });
    }

    /// <summary>EF edition: the code is read at the top level.</summary>
    static async Task<IResult> CambiarContrasenaEF(HttpContext c)
    {
        var b = await Body(c);
        var u = UsuarioDe(I(b, "tipo"), I(b, "idpersona"));
        int codigo = u == null || S(u, "password") != S(b, "claveactual") ? 9 : S(b, "clavenueva1") != S(b, "clavenueva2") ? 11 : 0;
        if (codigo == 0) u["password"] = S(b, "clavenueva1");
        return Json(new JsonObject { ["codigo"] = codigo });
    }

    static async Task<IResult> CierreSesion(HttpContext c)
    {
        var b = await Body(c);
        string login = S(b, "login"), token = S(b, "device_token");
        foreach (var d in L("dispositivos").Where(d => S(d, "login") == login && S(d, "device_token") == token).ToList()) A("dispositivos").Remove(d);
        return Estado(0);
    }

    /// <summary>Links another account (checked by its password) to the app user; answers the linked account.</summary>
    static async Task<IResult> UnificarCuenta(HttpContext c)
    {
        var b = await Body(c);
        var app = Usuario(S(b, "usuarioApp"));
        var otra = Usuario(S(b, "login"));
        if (app == null || otra == null || S(otra, "password") != S(b, "password")) return Estado(9);
        var v = (app["vinculadas"] ??= new JsonArray()).AsArray();
        if (S(otra, "login") != S(app, "login") && !v.Any(x => x.ToString() == S(otra, "login"))) v.Add(S(otra, "login"));
        return Env(QuienDe(app), new JsonObject { ["usuario"] = UsuarioJson(c, otra), ["otras_cuentas"] = Vinculadas(c, app) });
    }

    static async Task<IResult> ListaDispositivos(HttpContext c)
    {
        var b = await Body(c);
        var u = Usuario(S(b, "login"));
        if (u == null) return Estado(9);
        Dispositivo(S(u, "login"), S(b, "token"), S(b, "os"), S(b, "nombre_disp"));
        var lista = Arr(L("dispositivos").Where(d => S(d, "login") == S(u, "login")).Select(d => new JsonObject
        {
            ["device_token"] = S(d, "device_token"), ["os"] = S(d, "os"), ["updated_at"] = S(d, "updated_at"), ["last_conn"] = S(d, "last_conn"), ["nombre_disp"] = S(d, "nombre_disp")
        }));
        return Env(QuienDe(u), new JsonObject { ["lista"] = lista });
    }

    /// <summary>The cloud JWT for the person asked (idPersona is the relfam/pupil id, or the EF id).</summary>
    static IResult ObtieneToken(HttpContext c)
    {
        int.TryParse(Q(c, "tipoPersona"), out int tipo);
        int.TryParse(Q(c, "idPersona"), out int id);
        var u = UsuarioDe(tipo, id);
        if (u == null || Q(c, "idColegio") != IdColegio.ToString()) return Json(new JsonObject { ["estado"] = new JsonObject { ["codigo"] = 1 }, ["token"] = null });
        return Json(new JsonObject { ["token"] = Token.Crear(c, u) });
    }

    // ---- menu3 ----
    /// <summary>Section name as the novelty service calls it (same renames as MenuController.marcaNovedadesServicio).</summary>
    static string Modulo(string nombre) => nombre.ToLower() switch
    {
        "cobranza" => "avisos", "salud" => "enfermeria", "compañeros" => "companeros", "planes de clase" => "planes", "guias" => "material_docente", "sesiones" => "sesiones_de_clase", var x => x
    };

    public static JsonArray Secciones(Quien q)
    {
        var ocultas = q.Usuario?["ocultar"]?.AsArray().Select(x => ToInt(x)).ToHashSet() ?? new HashSet<int>();
        var vistas = L("novedadesvistas").Where(v => S(v, "login") == q.Login).Select(v => S(v, "modulo")).ToHashSet();
        return Arr(L("secciones").Where(s => !ocultas.Contains(I(s, "id"))).Select(s => new JsonObject
        {
            ["id"] = I(s, "id"), ["nombre"] = S(s, "nombre"), ["frecuencia_maxima_de_actualizacion"] = 1, ["posicion"] = I(s, "posicion"),
            ["novedades"] = Bool(s, "novedades") && !vistas.Contains(Modulo(S(s, "nombre"))), ["fecha_actualizacion"] = null,
            ["nombreFantasia"] = S(s, "nombreFantasia") ?? "", ["is_new"] = I(s, "is_new")
        }));
    }

    public static JsonObject AlumnoJson(HttpContext c, JsonObject a)
    {
        var apoderado = L("relfams").FirstOrDefault(r => I(r, "idfamilia") == I(a, "idfamilia") && I(r, "apocuenta") == 1);
        return new JsonObject
        {
            ["id"] = I(a, "id"), ["created_at"] = "2026-03-01 00:00:00", ["updated_at"] = "2026-03-01 00:00:00", ["idfamilia"] = I(a, "idfamilia"), ["idnacional"] = S(a, "idnacional"),
            ["nombres"] = S(a, "nombres"), ["appaterno"] = S(a, "appaterno"), ["apmaterno"] = S(a, "apmaterno"), ["nombrecompleto"] = Nombre(a), ["telefono"] = S(a, "telefono"),
            ["celular"] = "", ["fechanacimiento"] = S(a, "fechanacimiento"), ["direccion"] = S(a, "direccion"), ["email"] = S(a, "email"), ["curso"] = S(a, "curso"),
            ["curso_real"] = S(a, "curso"), ["nivelnumero"] = I(a, "nivelnumero"), ["idapocuentas"] = I(apoderado, "id"), ["idapoacademico"] = I(apoderado, "id"),
            ["nacidoen"] = "Santiago", ["nacionalidad"] = "Chilena", ["sectordomicilio"] = S(a, "comuna"), ["codpostal"] = "", ["religion"] = "", ["dts"] = "20260301000000",
            ["foto"] = Convert.ToBase64String(Pdf.Png), ["ciudad"] = S(Colegio, "ciudad"), ["numeromatricula"] = S(a, "numeromatricula"), ["sexo"] = S(a, "sexo"), ["grupo"] = "",
            ["vivecon"] = "Padres", ["cursonombrelargo"] = S(a, "curso"), ["idcalendario"] = "",
            ["datos_cloud"] = new JsonObject { ["idcloud"] = S(a, "uuid"), ["uuid_curso"] = S(Curso(a), "uuid") }
        };
    }

    public static IEnumerable<int> Niveles(Quien q) => q.Alumnos.Select(a => I(a, "nivelnumero")).Distinct();

    public static JsonArray Periodos(IEnumerable<int> niveles) => Arr(niveles.SelectMany(n => L("periodos").Select(p => new JsonObject
    {
        ["numero"] = I(p, "numero"), ["idnivel"] = n, ["created_at"] = "2026-03-01 00:00:00", ["updated_at"] = "2026-03-01 00:00:00", ["nombre"] = S(p, "nombre"),
        ["fechainicio"] = S(p, "fechainicio"), ["fechatermino"] = S(p, "fechatermino"), ["dts"] = "20260301000000", ["orden"] = I(p, "numero")
    })));

    /// <summary>One configmodulos item per level: the school's template with every module's level key set, then the level's course overrides (cursos[].config).</summary>
    public static JsonObject Config(int nivel)
    {
        var o = Copy(D["configmodulos"]).AsObject();
        foreach (var k in new[] { "cal_nivel", "comp_nivel", "cond_nivel", "fotos_nivel", "informes_nivel", "profesores_nivel", "comunicaciones_nivel", "obs_nivel", "agenda_nivel", "planes_nivel", "salud_nivel", "horario_nivel", "nivel", "md_nivel", "sdc_nivel" })
            o[k] = nivel;
        o["sdc_publicar"] = o["sesiones_publicar"]?.DeepClone();
        foreach (var c in L("cursos").Where(x => I(x, "nivel") == nivel && x["config"] is JsonObject))
            foreach (var kv in c["config"].AsObject()) o[kv.Key] = kv.Value?.DeepClone();
        return o;
    }
    /// <summary>The config[] of a section answer: only the keys with the given prefixes, one item per level.</summary>
    public static JsonArray ConfigDe(Quien q, params string[] prefijos) => Arr(Niveles(q).Select(n =>
    {
        var o = new JsonObject();
        foreach (var kv in Config(n).ToList()) if (prefijos.Any(p => kv.Key.StartsWith(p))) o[kv.Key] = kv.Value?.DeepClone();
        return (JsonNode)o;
    }));

    static async Task<IResult> Menu3(HttpContext c)
    {
        var b = await Body(c);
        var q = Quien(b, c);
        if (q == null) return Estado(1);
        Dispositivo(q.Login != "" ? q.Login : S(b, "usr"), S(b, "device_token"), S(b, "os"), S(b, "nombre_disp"));
        var rf = q.RelFam;
        var contenido = new JsonObject
        {
            ["colegio"] = new JsonObject
            {
                ["id"] = IdColegio, ["nombre"] = S(Colegio, "nombre"), ["logo"] = Base(c) + "archivos/logo.png", ["extracurriculares_condor"] = I(Colegio, "extracurriculares_condor"),
                ["envia_novedades_mobile"] = Bool(Colegio, "envia_novedades_mobile"), ["pais"] = S(Colegio, "pais"), ["ciudad"] = S(Colegio, "ciudad"),
                ["publica_noticia"] = Bool(Colegio, "publica_noticia"), ["url_noticia"] = Base(c) + "noticias", ["modpwd"] = I(Colegio, "modpwd"),
                ["modgoogleuser"] = I(Colegio, "modgoogleuser"), ["zona_horaria"] = S(Colegio, "zona_horaria")
            },
            ["notificaciones"] = Copy(D["notificaciones"]),
            ["horaservidor"] = new JsonObject { ["timestamp"] = DateTimeOffset.Now.ToUnixTimeSeconds() },
            ["apocuenta"] = q.Tipo == 1 ? I(rf, "apocuenta") : 0, ["apoacademico"] = q.Tipo == 1 ? I(rf, "apoacademico") : 0,
            ["tiporelfam"] = q.Tipo == 1 ? I(rf, "tiporelacion") : 0, ["totalrelfam"] = q.Tipo == 1 ? 1 : 0,
            ["relfam"] = q.Tipo == 1 ? new JsonObject { ["id"] = I(rf, "id"), ["nombres"] = S(rf, "nombres"), ["email"] = S(rf, "email"), ["celular"] = S(rf, "celular"), ["cant_fam"] = q.Alumnos.Count, ["nombrecompleto"] = Nombre(rf) } : null,
            ["esNivelSN"] = Arr(q.Alumnos.Select(a => (JsonNode)1)),
            ["alumnos"] = Arr(q.Alumnos.Select(a => AlumnoJson(c, a))),
            ["resumen"] = Arr(q.Alumnos.Select(a => new JsonObject
            {
                ["idalumno"] = I(a, "id"), ["final"] = Academico.PromedioGeneral(a, 0), ["finaloficial"] = Academico.PromedioGeneral(a, 0), ["porcasist"] = Academico.PorcAsistencia(a, 0)
            })),
            ["idrelfamidfamilia"] = Arr(q.Alumnos.Select(a => new JsonObject
            {
                ["idrelacionfamiliar"] = I(rf, "id"), ["idfamilia"] = I(a, "idfamilia"), ["tipoapoderado"] = I(rf, "apocuenta") == 1 ? 1 : 2, ["tiporelacion"] = I(rf, "tiporelacion")
            })),
            ["profjefe"] = Arr(q.Alumnos.Select(a => { var p = Profesor(I(Curso(a), "jefe")); return new JsonObject { ["curso"] = S(a, "curso"), ["foto"] = Convert.ToBase64String(Pdf.Png), ["mail"] = S(p, "email"), ["nombrecompleto"] = Nombre(p) }; })),
            ["periodos"] = Periodos(Niveles(q)),
            ["configmodulos"] = Arr(Niveles(q).Select(n => Config(n))),
            ["secciones"] = Secciones(q)
        };
        return Env(q, contenido, 0, new JsonObject { ["permisos"] = Permisos() });
    }

    static async Task<IResult> MarcaNovedad(HttpContext c)
    {
        var b = await Body(c);
        var q = Quien(b, c) ?? Resolver(I(b, "tipo"), I(b, I(b, "tipo") == 1 ? "idrelfamiliar" : "idalumno"));
        if (q == null) return Json(new JsonObject { ["codigo"] = 1, ["estado"] = new JsonObject { ["codigo"] = 1 } });
        string modulo = S(b, "modulo");
        if (!L("novedadesvistas").Any(v => S(v, "login") == q.Login && S(v, "modulo") == modulo))
            A("novedadesvistas").Add(new JsonObject { ["login"] = q.Login, ["modulo"] = modulo, ["fecha"] = Iso(DateTime.Now) });
        return Json(new JsonObject { ["codigo"] = 0, ["estado"] = new JsonObject { ["codigo"] = 0 }, ["contenido"] = new JsonObject { ["modulo"] = modulo, ["fecha"] = Iso(DateTime.Now) } });
    }

    static async Task<IResult> Valoraciones(HttpContext c)
    {
        var b = await Body(c);
        string dts = DateTime.Now.ToString("yyyyMMddHHmmss");
        var datos = Copy(D["valoracion"]);
        return Json(new JsonObject
        {
            ["estado"] = new JsonObject { ["codigo"] = 0 }, ["dts"] = dts, ["datos"] = datos.DeepClone(),
            ["contenido"] = new JsonObject { ["dts"] = dts, ["datos"] = datos, ["idintranet"] = I(b, "idintranet") }
        });
    }

    /// <summary>News of the pupils (or family) the person sees.</summary>
    /// <summary>The person's news; for a push, only those this device (deviceid) was not sent before.</summary>
    static IResult Novedades(HttpContext c, bool porPush)
    {
        var q = Quien(null, c);
        if (q == null) return Estado(1);
        var ids = q.Alumnos.Select(a => I(a, "id")).ToHashSet();
        var lista = L("novedades").Where(n => ids.Contains(I(n, "idalumno")) || (n["idfamilia"] != null && I(n, "idfamilia") == q.IdFamilia && q.Tipo == 1)).Select(n =>
        {
            var datos = Copy(n["datos"]).AsObject();
            datos["idalumno"] = I(n, "idalumno");
            return new JsonObject
            {
                ["id"] = S(n, "id"), ["created_at"] = S(n, "fecha"), ["dts"] = S(n, "fecha"), ["updated_at"] = S(n, "fecha"), ["leido"] = false,
                ["categoria"] = S(n, "categoria"), ["accion"] = "ver", ["publica"] = true, ["datos"] = datos
            };
        }).ToList();
        if (porPush)
        {
            var enviadas = (D["enviadas_push"] ??= new JsonObject()).AsObject();
            var yaEnviadas = (enviadas[Q(c, "deviceid") ?? ""] ??= new JsonArray()).AsArray();
            lista = lista.Where(n => !yaEnviadas.Any(e => e.ToString() == S(n, "id"))).ToList();
            lista.ForEach(n => yaEnviadas.Add(S(n, "id")));
        }
        // The app reads no estado in news answers, so a code forced through /test/estado waits for the next answer it reads.
        return Json(new JsonObject { ["estado"] = new JsonObject { ["codigo"] = 0 }, ["contenido"] = new JsonObject { ["novedades"] = Arr(lista) } });
    }

    static IResult PermisoNovedades(HttpContext c)
    {
        string[] tipos = { "agenda", "material_docente", "avisodecobranza", "anotacion", "atraso", "inasistenciadiaria", "inasistenciahoradetalle", "inasistenciahoraacumulada", "informe_alumno", "enfermeria" };
        var lista = Arr(tipos.Select((t, i) => new JsonObject { ["nombre_novedad"] = t, ["idcolegio"] = IdColegio, ["idnovedades"] = i + 1, ["publica"] = 1 }));
        return Json(new JsonObject { ["estado"] = new JsonObject { ["codigo"] = Q(c, "idcolegio") == IdColegio.ToString() ? 0 : 5 }, ["contenido"] = new JsonObject { ["novedadesPermiso"] = lista, ["secciones"] = new JsonArray() } });
    }
}
