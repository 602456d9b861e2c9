// Stands in for the school's server: personal data of the v2 API (basic data, the per-person fields with their catalogues, health lists, comments, confirmations).
using System.Text.Json.Nodes;
using static ZalvoTra.Server.Store;

namespace ZalvoTra.Server;

/// <summary>
/// The app's caller of these four endpoints (DatosPersonalesController) is not in the tree, so the shape is this server's:
/// POST getPersonalData/ {rol, idintranet, tipo, idpersona} → contenido {personas, campos (CampoDP), catalogos (CatalogosDP), contactos_emergencia,
/// alergias, enfermedades, vacunas, tratamientos, config, basicos, confirmado}; update/ takes the same lists (items as the models' toJson) and answers as get.
/// </summary>
public static class DatosPersonales
{
    const string P = Cuenta.P;
    static readonly string[] Listas = { "contactos", "alergias", "enfermedades", "vacunas", "tratamientos" };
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
        app.Post(P + "getPersonalData", async c => { var q = Quien(await Body(c), c); return q == null ? Estado(1) : Env(q, Todo(c, q)); });
        app.Post(P + "personaldata/update", Actualizar);
        app.Post(P + "personaldata/sendComment", async c =>
        {
            var b = await Body(c);
            var q = Quien(b, c);
            if (q == null) return Estado(1);
            DP["comentarios"].AsArray().Add(new JsonObject
            {
                ["login"] = q.Login, ["comentario"] = S(b, "comment") ?? S(b, "comentario"), ["email"] = S(b, "email"), ["telefono"] = S(b, "phone") ?? S(b, "celular"), ["fecha"] = Iso(DateTime.Now)
            });
            return Env(q, new JsonObject { ["recibido"] = true });
        });
        app.Post(P + "personaldata/confirm", async c =>
        {
            var q = Quien(await Body(c), c);
            if (q == null) return Estado(1);
            DP["confirmaciones"].AsArray().Add(new JsonObject { ["login"] = q.Login, ["tipo"] = q.Tipo, ["idpersona"] = q.IdPersona, ["fecha"] = Iso(DateTime.Now) });
            return Env(q, new JsonObject { ["confirmado"] = Iso(DateTime.Now) });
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

    static string Valor(int tipo, JsonObject p, string tag) => p[tag] != null ? S(p, tag) : S(DP["valores"][$"{tipo}:{Id(p)}"], tag);
    static void Poner(int tipo, JsonObject p, string tag, string valor)
    {
        if (p[tag] != null && tag != "id" && tag != "idfamilia") { p[tag] = valor; return; }
        var v = (JsonObject)(DP["valores"][$"{tipo}:{Id(p)}"] ??= new JsonObject());
        v[tag] = valor;
    }

    static JsonObject Todo(HttpContext c, Quien q)
    {
        var ids = q.Alumnos.Select(a => I(a, "id")).ToHashSet();
        var o = new JsonObject
        {
            ["personas"] = Arr(Personas(q).Select(x => new JsonObject
            {
                ["idpersona"] = Id(x.p), ["tipo"] = x.tipo, ["nombre"] = S(x.p, "nombres"), ["appaterno"] = S(x.p, "appaterno"), ["curso"] = S(x.p, "curso") ?? "",
                ["nivel"] = I(x.p, "nivelnumero"), ["foto"] = Foto(c, S(x.p, "uuid"))
            })),
            ["campos"] = Arr(Personas(q).SelectMany(x => Objs(DP["campos"]).Where(f => I(f, "para") == x.tipo).Select(f => new JsonObject
            {
                ["alias"] = S(f, "alias"), ["tag"] = S(f, "tag"), ["idgrupo"] = I(f, "idgrupo"), ["idnivel"] = I(x.p, "nivelnumero"), ["orden"] = I(f, "orden"),
                ["no_editable"] = I(f, "no_editable"), ["idpersona"] = Id(x.p), ["valor"] = Valor(x.tipo, x.p, S(f, "tag")) ?? "", ["tipo"] = S(f, "tipo"),
                ["desc_grupo"] = S(f, "desc_grupo"), ["replicable"] = Bool(f, "replicable")
            }))),
            ["catalogos"] = Arr(Objs(DP["catalogos"]).Select(k => new JsonObject
            {
                ["tag"] = S(k, "tag"), ["es_enriquecible"] = I(k, "es_enriquecible"), ["lista"] = Arr((k["lista"] as JsonArray).Select(x => new JsonObject { ["opcion"] = x.ToString() }))
            })),
            ["config"] = Arr(Cuenta.Niveles(q).Select(n =>
            {
                var cfg = Cuenta.Config(n);
                return new JsonObject
                {
                    ["nivel"] = n, ["datospersonales_publicar"] = I(cfg, "datospersonales_publicar"), ["salud_activo"] = Bool(cfg, "salud_activo"), ["vacunas_activo"] = Bool(cfg, "vacunas_activo"),
                    ["enfermedades_activo"] = Bool(cfg, "enfermedades_activo"), ["alergias_activo"] = Bool(cfg, "alergias_activo"), ["contactosurgencia_activo"] = Bool(cfg, "contactosurgencia_activo"),
                    ["tratamientos_activo"] = Bool(cfg, "tratamientos_activo")
                };
            })),
            ["basicos"] = Basicos(q),
            ["confirmado"] = Objs(DP["confirmaciones"]).Where(x => S(x, "login") == q.Login).Select(x => S(x, "fecha")).LastOrDefault()
        };
        foreach (var l in Listas) o[l == "contactos" ? "contactos_emergencia" : l] = Arr(Objs(DP[l]).Where(x => ids.Contains(I(x, "idalumno"))).Select(Copy));
        return o;
    }

    /// <summary>Fields are set per person and tag; each health list replaces the entries of the pupils it names (an empty list sent for a pupil clears it).</summary>
    static async Task<IResult> Actualizar(HttpContext c)
    {
        var b = await Body(c);
        var q = Quien(b, c);
        if (q == null) return Estado(1);
        var personas = Personas(q).ToList();
        foreach (var f in Objs(b["campos"]))
        {
            var per = personas.FirstOrDefault(x => Id(x.p) == I(f, "idpersona") && Objs(DP["campos"]).Any(d => S(d, "tag") == S(f, "tag") && I(d, "para") == x.tipo && I(d, "no_editable") == 0));
            if (per.p != null) Poner(per.tipo, per.p, S(f, "tag"), S(f, "valor"));
        }
        var mios = q.Alumnos.Select(a => I(a, "id")).ToHashSet();
        foreach (var l in Listas)
        {
            var enviados = b[l == "contactos" ? "contactos_emergencia" : l] as JsonArray ?? b[l] as JsonArray;
            if (enviados == null) continue;
            var items = Objs(enviados).Where(x => mios.Contains(I(x, "idalumno"))).ToList();
            var alumnos = items.Select(x => I(x, "idalumno")).ToHashSet();
            if (b["idalumno"] != null) alumnos.Add(I(b, "idalumno"));
            var lista = DP[l].AsArray();
            foreach (var x in Objs(lista).Where(x => alumnos.Contains(I(x, "idalumno"))).ToList()) lista.Remove(x);
            int n = Objs(lista).Select(x => I(x, l == "tratamientos" ? "tratID" : "id")).DefaultIfEmpty(900).Max();
            foreach (var x in items)
            {
                var nuevo = Copy(x).AsObject();
                nuevo[l == "tratamientos" ? "tratID" : "id"] = ++n;
                lista.Add(nuevo);
            }
        }
        return Env(q, Todo(c, q));
    }
}
