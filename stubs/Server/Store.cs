// Stands in for the school's server: the school's data (data.json) in memory, the lookups every answer needs, and persistence to --state.
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace ZalvoTra.Server;

/// <summary>Who a request is for: the user (may be null), the person id and type the app sent, and the pupils in scope.</summary>
public record Quien(JsonObject Usuario, int Tipo, int IdPersona, JsonObject RelFam, List<JsonObject> Alumnos)
{
    public string Login => Usuario == null ? "" : Store.S(Usuario, "login");
    public int IdFamilia => RelFam != null ? Store.I(RelFam, "idfamilia") : Alumnos.Count > 0 ? Store.I(Alumnos[0], "idfamilia") : 0;
}

public static class Store
{
    public static JsonObject D;
    static string statePath;
    public static readonly SemaphoreSlim Gate = new(1, 1);
    /// <summary>Test-only: estado.codigo to put in the next v2 answer of a login (see /test/estado).</summary>
    public static readonly Dictionary<string, int> EstadoSiguiente = new(StringComparer.OrdinalIgnoreCase);
    static readonly JsonSerializerOptions Opts = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
    public static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public static void Load(string state)
    {
        statePath = state;
        string origen = state != null && File.Exists(state) ? state : Path.Combine(AppContext.BaseDirectory, "data.json");
        D = JsonNode.Parse(File.ReadAllText(origen)).AsObject();
        D["subidos"] ??= new JsonObject();
    }

    public static void Save()
    {
        if (statePath != null) File.WriteAllText(statePath, D.ToJsonString(Opts));
    }

    public static DateTime Hoy => DateTime.Today;

    // ---- reading JSON ----
    public static JsonArray A(string k) => (JsonArray)D[k];
    public static IEnumerable<JsonObject> L(string k) => A(k).Select(x => x.AsObject());
    public static IEnumerable<JsonObject> Objs(JsonNode n) => n is JsonArray a ? a.Where(x => x != null).Select(x => x.AsObject()) : Enumerable.Empty<JsonObject>();
    public static string S(JsonNode o, string k)
    {
        var v = o?[k];
        if (v == null) return null;
        return v.GetValueKind() == JsonValueKind.String ? v.GetValue<string>() : v.ToJsonString();
    }
    public static int I(JsonNode o, string k) => ToInt(o?[k]);
    public static int ToInt(JsonNode v)
    {
        if (v == null) return 0;
        return v.GetValueKind() switch
        {
            JsonValueKind.Number => (int)double.Parse(v.ToJsonString(), Inv),
            JsonValueKind.String => int.TryParse(v.GetValue<string>(), out int i) ? i : 0,
            JsonValueKind.True => 1,
            _ => 0
        };
    }
    public static double Dbl(JsonNode o, string k)
    {
        var v = o?[k];
        if (v == null) return 0;
        return v.GetValueKind() == JsonValueKind.Number ? double.Parse(v.ToJsonString(), Inv) : double.TryParse(S(o, k), NumberStyles.Float, Inv, out double d) ? d : 0;
    }
    public static bool Bool(JsonNode o, string k)
    {
        var v = o?[k];
        if (v == null) return false;
        return v.GetValueKind() switch { JsonValueKind.True => true, JsonValueKind.String => S(o, k).ToLower() is "true" or "1", JsonValueKind.Number => double.Parse(v.ToJsonString(), Inv) != 0, _ => false };
    }
    public static JsonNode Copy(JsonNode n) => n?.DeepClone();
    public static JsonArray Arr<T>(IEnumerable<T> items) where T : JsonNode => new(items.ToArray());
    public static JsonObject Merge(this JsonObject o, JsonObject mas) { foreach (var kv in mas.ToList()) { mas.Remove(kv.Key); o[kv.Key] = kv.Value; } return o; }
    /// <summary>A copy of a stored record with some keys added or replaced.</summary>
    public static JsonObject Con(JsonNode x, JsonObject mas)
    {
        return Copy(x).AsObject().Merge(mas);
    }

    // ---- routes (typed so that minimal APIs write the returned IResult) ----
    public static RouteHandlerBuilder Get(this IEndpointRouteBuilder a, string p, Func<HttpContext, IResult> f) => a.MapGet(p, (Delegate)f);
    public static RouteHandlerBuilder Get(this IEndpointRouteBuilder a, string p, Func<HttpContext, Task<IResult>> f) => a.MapGet(p, (Delegate)f);
    public static RouteHandlerBuilder Post(this IEndpointRouteBuilder a, string p, Func<HttpContext, Task<IResult>> f) => a.MapPost(p, (Delegate)f);
    public static RouteHandlerBuilder Post(this IEndpointRouteBuilder a, string p, Func<HttpContext, IResult> f) => a.MapPost(p, (Delegate)f);
    public static RouteHandlerBuilder Put(this IEndpointRouteBuilder a, string p, Func<HttpContext, Task<IResult>> f) => a.MapPut(p, (Delegate)f);
    public static RouteHandlerBuilder Delete(this IEndpointRouteBuilder a, string p, Func<HttpContext, IResult> f) => a.MapDelete(p, (Delegate)f);

    // ---- answers ----
    public static IResult Json(JsonNode n, int status = 200) => Results.Text(n?.ToJsonString(Opts) ?? "null", "application/json; charset=utf-8", Encoding.UTF8, status);

    /// <summary>The v2 envelope. A code set through /test/estado for this login replaces codigo once.</summary>
    public static IResult Env(Quien q, JsonNode contenido, int codigo = 0, JsonObject extra = null)
    {
        if (q?.Usuario != null && EstadoSiguiente.Remove(q.Login, out int forzado)) codigo = forzado;
        var r = new JsonObject { ["estado"] = new JsonObject { ["codigo"] = codigo }, ["contenido"] = contenido };
        return Json(extra == null ? r : r.Merge(extra));
    }
    public static IResult Estado(int codigo) => Json(new JsonObject { ["estado"] = new JsonObject { ["codigo"] = codigo } });
    public static JsonObject Permisos() => Copy(D["permisos"]).AsObject();

    public static async Task<JsonObject> Body(HttpContext c)
    {
        using var r = new StreamReader(c.Request.Body);
        string s = await r.ReadToEndAsync();
        JsonObject b;
        try { b = string.IsNullOrWhiteSpace(s) ? new JsonObject() : JsonNode.Parse(s) as JsonObject ?? new JsonObject(); }
        catch (JsonException) { return new JsonObject(); }
        // Usage statistics ride along in many bodies; they are kept with the person who sent them.
        if (b["estadisticas"] is JsonArray e && e.Count > 0)
            (D["estadisticas"] ??= new JsonArray()).AsArray().Add(new JsonObject
            {
                ["ruta"] = c.Request.Path.Value, ["tipo"] = I(b, "tipo"), ["idpersona"] = I(b, "idpersona"), ["recibidas"] = Iso(DateTime.Now), ["datos"] = e.DeepClone()
            });
        return b;
    }
    public static string Q(HttpContext c, string k) => c.Request.Query[k].FirstOrDefault();
    public static string R(HttpContext c, string k) => c.Request.RouteValues[k]?.ToString();
    /// <summary>Own scheme, host and port, so every URL handed out points back at this server.</summary>
    public static string Base(HttpContext c) => $"{c.Request.Scheme}://{c.Request.Host}/";

    // ---- dates and formats ----
    public static DateTime F(string s) => DateTime.Parse(s, Inv);
    public static string Iso(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss", Inv);
    public static string Dia(DateTime d) => d.ToString("yyyy-MM-dd", Inv);
    public static string Dts(string s) => F(s).ToString("yyyyMMddHHmmss", Inv);
    public static string Nota(double n) => n.ToString("0.0", Inv);
    public static string Nuevo() => Guid.NewGuid().ToString();
    public static string Md5(string s) => Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLower();

    // ---- the school ----
    public static JsonObject Colegio => D["colegio"].AsObject();
    public static int IdColegio => I(Colegio, "id");
    public static JsonObject Alumno(int id) => L("alumnos").FirstOrDefault(a => I(a, "id") == id);
    public static JsonObject AlumnoUuid(string uuid) => L("alumnos").FirstOrDefault(a => S(a, "uuid") == uuid);
    public static JsonObject RelFam(int id) => L("relfams").FirstOrDefault(r => I(r, "id") == id);
    public static JsonObject Profesor(int id) => L("profesores").FirstOrDefault(p => I(p, "id") == id);
    public static JsonObject ProfesorUuid(string uuid) => L("profesores").FirstOrDefault(p => S(p, "uuid") == uuid);
    public static JsonObject Asignatura(int id) => L("asignaturas").FirstOrDefault(a => I(a, "id") == id);
    public static JsonObject Curso(JsonObject alumno) => L("cursos").FirstOrDefault(c => S(c, "curso") == S(alumno, "curso"));
    /// <summary>A user by login; the EF edition's local key (login followed by the school id) is accepted too.</summary>
    public static JsonObject Usuario(string login) => L("usuarios").FirstOrDefault(u => string.Equals(S(u, "login"), login, StringComparison.OrdinalIgnoreCase)
        || string.Equals(S(u, "login") + IdColegio, login, StringComparison.OrdinalIgnoreCase));
    public static string Nombre(JsonObject p) => $"{S(p, "nombres")} {S(p, "appaterno")} {S(p, "apmaterno")}".Trim();
    public static string NombreProfesor(int id) { var p = Profesor(id); return p == null ? "" : Nombre(p); }
    public static IEnumerable<JsonObject> AsignaturasDe(JsonObject alumno) => L("asignaturas").Where(a => I(a, "nivel") == I(alumno, "nivelnumero"));
    public static IEnumerable<JsonObject> DelAlumno(string k, int idAlumno) => L(k).Where(x => I(x, "idalumno") == idAlumno);
    public static IEnumerable<JsonObject> DelCurso(string k, JsonObject alumno) => L(k).Where(x => S(x, "curso") == S(alumno, "curso"));
    public static string Foto(HttpContext c, string uuid) => Base(c) + "archivos/foto/" + uuid + ".png";

    /// <summary>The user a person id belongs to: type 1 is a guardian (relfam id), type 2 a pupil; the EF id (idef) also matches.</summary>
    public static JsonObject UsuarioDe(int tipo, int idPersona) => L("usuarios").FirstOrDefault(u => I(u, "tipo") == tipo
        && (I(u, tipo == 1 ? "idrelfamiliar" : "idalumno") == idPersona || I(u, "idef") == idPersona));

    public static Quien QuienDe(JsonObject usuario) => usuario == null ? null : Resolver(I(usuario, "tipo"), I(usuario, I(usuario, "tipo") == 1 ? "idrelfamiliar" : "idalumno"));

    public static Quien Resolver(int tipo, int idPersona)
    {
        var u = UsuarioDe(tipo, idPersona);
        if (u != null) idPersona = I(u, tipo == 1 ? "idrelfamiliar" : "idalumno");
        if (tipo == 1)
        {
            var rf = RelFam(idPersona);
            if (rf == null) return null;
            return new Quien(u, 1, idPersona, rf, L("alumnos").Where(a => I(a, "idfamilia") == I(rf, "idfamilia")).ToList());
        }
        var al = Alumno(idPersona);
        if (al == null) return null;
        var apoderado = L("relfams").FirstOrDefault(r => I(r, "idfamilia") == I(al, "idfamilia") && I(r, "apocuenta") == 1);
        return new Quien(u, 2, idPersona, apoderado, new List<JsonObject> { al });
    }

    /// <summary>
    /// The person a v2 request is for: tipo and idpersona from the body or query; without them, the person whose
    /// id hashes to element 2 of tk2. tk2 is otherwise accepted as it comes.
    /// </summary>
    public static Quien Quien(JsonObject body, HttpContext c = null)
    {
        int tipo = I(body, "tipo"), id = I(body, "idpersona");
        if (c != null && tipo == 0) { int.TryParse(Q(c, "tipo"), out tipo); int.TryParse(Q(c, "idpersona"), out id); }
        if (tipo > 0 && id > 0) return Resolver(tipo, id);
        string h = Tk2(body, c);
        if (h == null) return null;
        foreach (var u in L("usuarios"))
        {
            var q = QuienDe(u);
            if (q != null && (Md5(q.IdPersona.ToString()) == h || Md5(I(u, "idef").ToString()) == h)) return q;
        }
        return null;
    }

    static string Tk2(JsonObject body, HttpContext c)
    {
        try
        {
            if (body?["tk2"] is JsonArray a && a.Count > 2) return Sa(a, 2) ?? a[2]?.ToString();
            string s = c == null ? null : Q(c, "tk2");
            return s == null ? null : (JsonNode.Parse(s) as JsonArray)?[2]?.ToString();
        }
        catch (Exception) { return null; }
    }
    static string Sa(JsonArray a, int i) => a[i]?.GetValueKind() == JsonValueKind.String ? a[i].GetValue<string>() : null;

    // ---- files ----
    /// <summary>Uploaded bytes by path (kept in the state as base64), else a generated file for a path the school has.</summary>
    public static (byte[] datos, string mime)? Archivo(string ruta)
    {
        if (string.IsNullOrEmpty(ruta)) return null;
        ruta = ruta.TrimStart('/');
        if (D["subidos"][ruta] is JsonObject s) return (Convert.FromBase64String(S(s, "datos")), S(s, "mime"));
        if (A("archivos").Any(x => x.ToString() == ruta)) return Generado(Path.GetFileName(ruta), "Documento " + ruta);
        return null;
    }
    public static (byte[], string) Generado(string nombre, params string[] lineas) =>
        nombre.EndsWith(".png", StringComparison.OrdinalIgnoreCase) ? (Pdf.Png, "image/png") : (Pdf.Crear(lineas), "application/pdf");
    public static IResult Descarga((byte[] datos, string mime)? f, string nombre = null) =>
        f == null ? Results.NotFound() : Results.File(f.Value.datos, f.Value.mime ?? "application/octet-stream", nombre);
}
