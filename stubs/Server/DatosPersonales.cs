// Stands in for the school's server: personal data of the v2 API (basic data, the per-person fields with their catalogues, health lists, comments, confirmations); shapes follow the app's DatosPersonalesController.
using System.Text.Json.Nodes;
using static ZalvoTra.Server.Store;

namespace ZalvoTra.Server;

/// <summary>
/// POST getPersonalData/ {rol, idintranet, tipo, idpersona, tk2} → contenido {campos, catalogos, contactos, alergias, enfermedades, vacunas, tratamientos, config}
/// for every pupil of the session (fields of groups 1 and 4) and, for a guardian, the guardian (group 3). update/ stores the fields sent and adds the new
/// list entries; confirm/ and sendComment/ {comentario, email, telefono} are kept. These three answer only estado.
/// </summary>
public static class DatosPersonales
{
    const string P = Cuenta.P;
    /// <summary>Each health list with the keys a new entry keeps besides id and idalumno.</summary>
    static readonly Dictionary<string, string[]> Listas = new()
    {
        ["contactos"] = new[] { "nombre", "relacion", "fonos" }, ["alergias"] = new[] { "tipoalergia", "alergeno" }, ["enfermedades"] = new[] { "enfermedad" },
        ["vacunas"] = new[] { "vacuna", "meses" }, ["tratamientos"] = new[] { "tratObservacion", "tratNotificacion" }
    };
    static JsonObject DP => D["datospersonales"].AsObject();

    public static void Map(WebApplication app)
    {
        app.Post(P + "datospersonales/basicos", async c =>
        {
            var b = await Body(c);
            var q = Quien(b, c);
            if (q == null) return Estado(1);
            var p = q.Tipo == 1 ? q.RelFam : q.Alumnos[0];
            if (b["email"] != null) { p["email"] = S(b, "email"); if (q.Usuario != null) q.Usuario["email"] = S(b, "email"); }
            if (b["celular"] != null) p[q.Tipo == 1 ? "celular" : "telefono"] = S(b, "celular");
            p["updated_at"] = Iso(DateTime.Now);
            return Env(q, Basicos(q));
        });
        app.Post(P + "getPersonalData", async c => { var q = Quien(await Body(c), c); return q == null ? Estado(1) : Env(q, Todo(q)); });
        app.Post(P + "personaldata/update", Actualizar);
        app.Post(P + "personaldata/sendComment", async c =>
        {
            var b = await Body(c);
            var q = Quien(b, c);
            if (q == null) return Estado(1);
            DP["comentarios"].AsArray().Add(new JsonObject
            {
                ["login"] = q.Login, ["tipo"] = q.Tipo, ["idpersona"] = q.IdPersona, ["comentario"] = S(b, "comentario"), ["email"] = S(b, "email"), ["telefono"] = S(b, "telefono"), ["fecha"] = Iso(DateTime.Now)
            });
            return Env(q, new JsonObject());
        });
        app.Post(P + "personaldata/confirm", async c =>
        {
            var q = Quien(await Body(c), c);
            if (q == null) return Estado(1);
            DP["confirmaciones"].AsArray().Add(new JsonObject { ["login"] = q.Login, ["tipo"] = q.Tipo, ["idpersona"] = q.IdPersona, ["fecha"] = Iso(DateTime.Now) });
            return Env(q, new JsonObject());
        });
    }

    static JsonObject Basicos(Quien q)
    {
        var p = q.Tipo == 1 ? q.RelFam : q.Alumnos[0];
        return new JsonObject { ["email"] = S(p, "email"), ["celular"] = S(p, q.Tipo == 1 ? "celular" : "telefono"), ["updated_at"] = S(p, "updated_at") };
    }

    /// <summary>The people whose data the person keeps: a guardian and their pupils, or the pupil alone.</summary>
    static IEnumerable<(int tipo, JsonObject p)> Personas(Quien q) => (q.Tipo == 1 ? new[] { (1, q.RelFam) } : Array.Empty<(int, JsonObject)>()).Concat(q.Alumnos.Select(a => (2, a)));
    static int Id(JsonObject p) => I(p, "id");
    /// <summary>Groups 1 (personal) and 4 (health) are a pupil's, group 3 the guardian's.</summary>
    static bool DeTipo(JsonObject campo, int tipo) => tipo == 1 ? I(campo, "idgrupo") == 3 : I(campo, "idgrupo") is 1 or 4;

    static string Valor(int tipo, JsonObject p, string tag) => p[tag] != null ? S(p, tag) : S(DP["valores"][$"{tipo}:{Id(p)}"], tag);
    static void Poner(int tipo, JsonObject p, string tag, string valor)
    {
        if (p[tag] != null && tag != "id" && tag != "idfamilia") { p[tag] = valor; return; }
        var v = (JsonObject)(DP["valores"][$"{tipo}:{Id(p)}"] ??= new JsonObject());
        v[tag] = valor;
    }

    static JsonObject Todo(Quien q)
    {
        var ids = q.Alumnos.Select(a => I(a, "id")).ToHashSet();
        var o = new JsonObject
        {
            ["campos"] = Arr(Personas(q).SelectMany(x => Objs(DP["campos"]).Where(f => DeTipo(f, x.tipo)).Select(f => new JsonObject
            {
                ["alias"] = S(f, "alias"), ["tag"] = S(f, "tag"), ["idgrupo"] = I(f, "idgrupo"), ["idnivel"] = I(x.p, "nivelnumero"), ["orden"] = I(f, "orden"),
                ["no_editable"] = I(f, "no_editable"), ["idpersona"] = Id(x.p), ["valor"] = Valor(x.tipo, x.p, S(f, "tag")) ?? "", ["tipo"] = S(f, "tipo"),
                ["desc_grupo"] = S(f, "desc_grupo"), ["replicable"] = Bool(f, "replicable")
            }))),
            ["catalogos"] = Arr(Objs(DP["catalogos"]).Select(k => new JsonObject
            {
                ["tag"] = S(k, "tag"), ["es_enriquecible"] = I(k, "es_enriquecible"), ["lista"] = Arr(Objs(k["lista"]).Select(x => new JsonObject { ["opcion"] = S(x, "opcion") }))
            }))
        };
        foreach (var l in Listas.Keys) o[l] = Arr(Objs(DP[l]).Where(x => ids.Contains(I(x, "idalumno"))).Select(Copy));
        o["config"] = Arr(Cuenta.Niveles(q).Select(n =>
        {
            var cfg = Cuenta.Config(n);
            return new JsonObject
            {
                ["nivel"] = n, ["datospersonales_publicar"] = I(cfg, "datospersonales_publicar"), ["salud_activo"] = Bool(cfg, "salud_activo"), ["vacunas_activo"] = Bool(cfg, "vacunas_activo"),
                ["enfermedades_activo"] = Bool(cfg, "enfermedades_activo"), ["alergias_activo"] = Bool(cfg, "alergias_activo"), ["contactosurgencia_activo"] = Bool(cfg, "contactosurgencia_activo"),
                ["tratamientos_activo"] = Bool(cfg, "tratamientos_activo")
            };
        }));
        return o;
    }

    /// <summary>Editable fields of the session's people are set by idpersona, tag and idgrupo (later ones win); list entries of its pupils are added with new ids.</summary>
    static async Task<IResult> Actualizar(HttpContext c)
    {
        var b = await Body(c);
        var q = Quien(b, c);
        if (q == null) return Estado(1);
        var personas = Personas(q).ToList();
        foreach (var f in Objs(b["campos"]))
        {
            var per = personas.FirstOrDefault(x => Id(x.p) == I(f, "idpersona")
                && Objs(DP["campos"]).Any(d => S(d, "tag") == S(f, "tag") && I(d, "idgrupo") == I(f, "idgrupo") && DeTipo(d, x.tipo) && I(d, "no_editable") == 0));
            if (per.p != null) Poner(per.tipo, per.p, S(f, "tag"), S(f, "valor") ?? "");
        }
        var mios = q.Alumnos.Select(a => I(a, "id")).ToHashSet();
        foreach (var (l, claves) in Listas)
        {
            var lista = DP[l].AsArray();
            string clave = l == "tratamientos" ? "tratID" : "id";
            int n = Objs(lista).Select(x => I(x, clave)).DefaultIfEmpty(900).Max();
            foreach (var x in Objs(b[l]).Where(x => mios.Contains(I(x, "idalumno"))))
            {
                var nuevo = new JsonObject { [clave] = ++n, ["idalumno"] = I(x, "idalumno") };
                foreach (var k in claves) nuevo[k] = k == "meses" ? (JsonNode)I(x, k) : S(x, k) ?? "";
                lista.Add(nuevo);
            }
        }
        return Env(q, new JsonObject());
    }
}
