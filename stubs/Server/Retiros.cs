// Stands in for the school's server: pick-ups in the cloud API (requests, motives, relatives and external persons authorised to pick a pupil up).
using System.Text.Json.Nodes;
using static ZalvoTra.Server.Store;

namespace ZalvoTra.Server;

public static class Retiros
{
    const string Aprobado = "586e1c2d-c745-4804-b973-4a6283be3a2d", Pendiente = "171b6e36-6257-4663-b45a-039df0ee859c", Rechazado = "7f374912-3e81-46e5-bab2-e7dde7ebf9d0";
    static string NombreEstado(string u) => u == Aprobado ? "Aprobado" : u == Rechazado ? "Rechazado" : "Pendiente";

    public static void Map(WebApplication app)
    {
        var g = Cloud.Grupo(app);
        g.Get("retiros/cargaInicialConfig", c => Cloud.Resp(c, new JsonObject { ["error"] = null, ["datos"] = new JsonObject { ["config"] = new JsonArray(Copy(D["retiroconfig"])) } }));
        g.Get("retiros/solicitudesAlumno", Solicitudes);
        g.Get("retiros/autorizadosAlumno", Autorizados);
        g.Get("retiros/motivos", c => Cloud.Resp(c, new JsonObject { ["error"] = null, ["datos"] = new JsonObject { ["motivos"] = Copy(D["motivos"]) } }));
        g.Get("retiros/familiaresAlumno", Familiares);
        g.Post("retiros/ingresarNuevoAutorizado", NuevoAutorizado);
        g.Put("retiros/actualizarPersonaExterna", ActualizarPersona);
        g.Delete("retiros/eliminarAutorizado", EliminarAutorizado);
        g.Delete("retiros/eliminarSolicitud", EliminarSolicitud);
        g.Post("retiros/ingresarRetiro", IngresarRetiro);
    }

    static JsonObject Mio(HttpContext c, string uuidAlumno) => Cloud.Yo(c).Alumnos.FirstOrDefault(a => S(a, "uuid") == uuidAlumno);
    static JsonObject Persona(string uuid) => L("personas").FirstOrDefault(p => S(p, "uuid") == uuid);
    static string NombreP(JsonObject p) => $"{S(p, "nombres")} {S(p, "apellido1")} {S(p, "apellido2")}".Trim();
    /// <summary>The photo the app sent (base64), as the data URI it reads; otherwise the school's picture.</summary>
    static string FotoP(HttpContext c, JsonObject p) => string.IsNullOrEmpty(S(p, "foto")) ? Foto(c, S(p, "uuid")) : "data:image/jpeg;base64," + S(p, "foto");
    static IResult Error(HttpContext c, string msj) => Cloud.Resp(c, new JsonObject { ["error"] = new JsonObject { ["message"] = msj } });

    static IResult Solicitudes(HttpContext c)
    {
        var a = Mio(c, Q(c, "uuidAlumno"));
        string anio = Q(c, "anio");
        var lista = a == null ? new JsonArray() : Arr(L("solicitudes").Where(s => S(s, "alumno") == S(a, "uuid") && (string.IsNullOrEmpty(anio) || S(s, "fecha").StartsWith(anio))).Select(s =>
        {
            var motivo = L("motivos").FirstOrDefault(m => S(m, "uuid") == S(s, "motivo"));
            var personas = (s["autorizados"] as JsonArray ?? new JsonArray()).Select(x => Persona(x.ToString())).Where(p => p != null).ToList();
            return new JsonObject
            {
                ["uuid"] = S(s, "uuid"), ["uuid_estudiante"] = S(a, "uuid"), ["nombre_estudiante"] = Nombre(a), ["nombres"] = S(a, "nombres"), ["apellido1"] = S(a, "appaterno"),
                ["apellido2"] = S(a, "apmaterno"), ["curso"] = S(a, "curso"), ["fecha"] = S(s, "fecha"), ["nombre_evento"] = S(s, "nombre_evento"),
                ["motivo"] = S(motivo, "motivo") ?? S(s, "motivo"), ["uuid_motivo"] = S(motivo, "uuid"), ["descripcion"] = S(s, "descripcion"), ["retorno"] = Bool(s, "retorno"),
                ["hora_retiro"] = S(s, "hora_retiro"), ["hora_ingreso"] = S(s, "hora_ingreso"), ["observaciones"] = S(s, "observaciones") ?? "", ["uuid_estado"] = S(s, "estado"),
                ["estado"] = NombreEstado(S(s, "estado")), ["comentario"] = S(s, "comentario") ?? "", ["retiro_masivo"] = false,
                ["persona_autorizada"] = personas == null || personas.Count == 0 ? null : Arr(personas.Select(p => new JsonObject
                {
                    ["uuid"] = S(p, "uuid"), ["id"] = S(p, "id"), ["nombre"] = NombreP(p), ["relacion"] = S(p, "relacion"), ["foto"] = FotoP(c, p)
                })),
                ["adjuntos"] = Objs(s["adjuntos"]).Any() ? Arr(Objs(s["adjuntos"]).Select(Copy)) : null
            };
        }));
        return Cloud.Resp(c, new JsonObject { ["error"] = null, ["datos"] = new JsonObject { ["solicitudes"] = lista } });
    }

    /// <summary>cargarTodo=true: the full entries (with phone, e-mail, address and state); otherwise the short ones without them.</summary>
    static IResult Autorizados(HttpContext c)
    {
        var a = Mio(c, Q(c, "uuid_alumno"));
        bool todo = Q(c, "cargarTodo") == "true";
        var lista = a == null ? new JsonArray() : Arr(L("autorizaciones").Where(x => S(x, "alumno") == S(a, "uuid")).Select(x =>
        {
            var p = Persona(S(x, "persona"));
            var o = new JsonObject
            {
                ["uuid_autorizado"] = S(p, "uuid"), ["relacion_familiar"] = S(p, "relacion"), ["rut"] = S(p, "id"), ["familiar"] = Bool(p, "familiar"),
                ["apoderado_autoriza"] = S(x, "autoriza"), ["alumno"] = S(a, "uuid")
            };
            if (!todo) { o["nombre_autorizado"] = NombreP(p); return (JsonNode)o; }
            o["nombre_completo_autorizado"] = NombreP(p); o["nombres_autorizado"] = S(p, "nombres"); o["primer_apellido_autorizado"] = S(p, "apellido1");
            o["segundo_apellido_autorizado"] = S(p, "apellido2"); o["foto"] = FotoP(c, p); o["telefono_autorizado"] = S(p, "telefono");
            o["correo_autorizado"] = S(p, "correo"); o["direccion_autorizado"] = S(p, "direccion"); o["nombre_apoderado_autoriza"] = Comunicaciones.NombrePersona(S(x, "autoriza"));
            o["uuid_autorizacion"] = S(x, "uuid"); o["estado"] = new JsonArray(new JsonObject { ["uuid"] = Aprobado, ["estado"] = "Aprobado" });
            return o;
        }));
        return Cloud.Resp(c, new JsonObject { ["error"] = null, ["datos"] = new JsonObject { ["autorizados"] = lista } });
    }

    static IResult Familiares(HttpContext c)
    {
        var a = Mio(c, Q(c, "uuid_alumno"));
        var lista = a == null ? new JsonArray() : Arr(L("personas").Where(p => Bool(p, "familiar") && (p["alumnos"] as JsonArray).Any(x => x.ToString() == S(a, "uuid"))).Select(p => new JsonObject
        {
            ["uuid_persona"] = S(p, "uuid"), ["nombres"] = S(p, "nombres"), ["apellido1"] = S(p, "apellido1"), ["apellido2"] = S(p, "apellido2"), ["nombre_completo"] = NombreP(p),
            ["direccion"] = S(p, "direccion"), ["telefono"] = S(p, "telefono"), ["correo_electronico"] = S(p, "correo"), ["fecha_nacimiento"] = S(p, "fecha_nacimiento"),
            ["id"] = S(p, "id"), ["tipo_relacion"] = S(p, "relacion"), ["uuid_tipo_relacion"] = Md5(S(p, "relacion") ?? "")
        }));
        return Cloud.Resp(c, new JsonObject { ["error"] = null, ["datos"] = new JsonObject { ["familiares"] = lista } });
    }

    /// <summary>Authorises a relative (by uuid) or an external person (created from the data sent) to pick the pupil up.</summary>
    static async Task<IResult> NuevoAutorizado(HttpContext c)
    {
        var b = await Body(c);
        var a = Mio(c, S(b, "alumno"));
        if (a == null) return Error(c, "Alumno no encontrado");
        var per = b["persona"] as JsonObject ?? new JsonObject();
        JsonObject p;
        if (Bool(b, "familiar"))
        {
            p = Persona(S(per, "uuid_persona"));
            if (p == null || !(p["alumnos"] as JsonArray).Any(x => x.ToString() == S(a, "uuid"))) return Error(c, "Familiar no encontrado");
        }
        else
        {
            if (string.IsNullOrWhiteSpace(S(per, "nombres")) || string.IsNullOrWhiteSpace(S(per, "id"))) return Error(c, "Faltan el nombre o el RUT");
            p = L("personas").FirstOrDefault(x => S(x, "id") == S(per, "id"));
            if (p == null)
                A("personas").Add(p = new JsonObject
                {
                    ["uuid"] = Nuevo(), ["nombres"] = S(per, "nombres"), ["apellido1"] = S(per, "apellido1"), ["apellido2"] = S(per, "apellido2"), ["id"] = S(per, "id"),
                    ["telefono"] = S(per, "telefono"), ["correo"] = S(per, "correo"), ["direccion"] = S(per, "direccion"), ["fecha_nacimiento"] = S(per, "fecha_nacimiento"),
                    ["relacion"] = S(per, "relacion"), ["genero"] = S(per["genero"], "genero"), ["foto"] = S(per, "foto"), ["familiar"] = false, ["alumnos"] = new JsonArray()
                });
            if (!(p["alumnos"] as JsonArray).Any(x => x.ToString() == S(a, "uuid"))) p["alumnos"].AsArray().Add(S(a, "uuid"));
        }
        var actuales = L("autorizaciones").Where(x => S(x, "alumno") == S(a, "uuid")).ToList();
        if (actuales.Any(x => S(x, "persona") == S(p, "uuid"))) return Error(c, "La persona ya está autorizada");
        if (actuales.Count >= I(D["retiroconfig"], "numero_autorizados")) return Error(c, "Se alcanzó el máximo de personas autorizadas");
        string uuid = Nuevo();
        A("autorizaciones").Add(new JsonObject { ["uuid"] = uuid, ["persona"] = S(p, "uuid"), ["alumno"] = S(a, "uuid"), ["autoriza"] = S(Cloud.Yo(c).Usuario, "uuid") });
        return Cloud.Resp(c, new JsonObject { ["error"] = null, ["uuid_autorizacion"] = uuid, ["uuid_persona"] = S(p, "uuid") });
    }

    static async Task<IResult> ActualizarPersona(HttpContext c)
    {
        var b = await Body(c);
        var p = Persona(S(b, "uuidPersona"));
        var mios = Cloud.Yo(c).Alumnos.Select(a => S(a, "uuid")).ToHashSet();
        if (p == null || Bool(p, "familiar") || !(p["alumnos"] as JsonArray).Any(x => mios.Contains(x.ToString()))) return Error(c, "Persona no encontrada");
        foreach (var (k, d) in new[] { ("correo_electronico", "correo"), ("direccion", "direccion"), ("nombres", "nombres"), ("primer_apellido", "apellido1"), ("segundo_apellido", "apellido2"), ("telefono", "telefono"), ("foto", "foto") })
            if (b[k] != null) p[d] = S(b, k);
        return Cloud.Resp(c, new JsonObject { ["error"] = null });
    }

    static IResult EliminarAutorizado(HttpContext c)
    {
        var mios = Cloud.Yo(c).Alumnos.Select(a => S(a, "uuid")).ToHashSet();
        var quitar = L("autorizaciones").Where(x => S(x, "persona") == Q(c, "uuid_persona") && mios.Contains(S(x, "alumno"))).ToList();
        if (quitar.Count == 0) return Error(c, "Autorización no encontrada");
        foreach (var x in quitar) A("autorizaciones").Remove(x);
        return Cloud.Resp(c, new JsonObject { ["error"] = null });
    }

    /// <summary>Only a pending request can be withdrawn.</summary>
    static IResult EliminarSolicitud(HttpContext c)
    {
        var mios = Cloud.Yo(c).Alumnos.Select(a => S(a, "uuid")).ToHashSet();
        var s = L("solicitudes").FirstOrDefault(x => S(x, "uuid") == Q(c, "uuidSolicitud") && mios.Contains(S(x, "alumno")));
        if (s == null) return Error(c, "Solicitud no encontrada");
        if (S(s, "estado") != Pendiente) return Error(c, "Solo se puede eliminar una solicitud pendiente");
        A("solicitudes").Remove(s);
        return Cloud.Resp(c, new JsonObject { ["error"] = null });
    }

    static async Task<IResult> IngresarRetiro(HttpContext c)
    {
        var b = await Body(c);
        var a = Mio(c, S(b, "uuid_estudiante"));
        if (a == null) return Error(c, "Alumno no encontrado");
        string fecha = DateTime.TryParse(S(b, "fecha"), Inv, System.Globalization.DateTimeStyles.None, out var f) ? Dia(f) : S(b, "fecha");
        var motivo = L("motivos").FirstOrDefault(m => S(m, "uuid") == S(b, "motivo") || S(m, "motivo") == S(b, "motivo"));
        var adjuntos = new JsonArray();
        if (b["archivo"] is JsonObject arch)
        {
            var reg = Objs(D["registrados"]).LastOrDefault(r => S(r, "uuidArchivo") == S(arch, "uuid"));
            adjuntos.Add(new JsonObject
            {
                ["uuid"] = S(arch, "uuid"), ["nombre"] = S(arch, "name"), ["filepath"] = S(reg, "filePath") ?? "retiros/" + S(arch, "uuid"), ["bucket"] = S(reg, "bucket") ?? "fenbetor-files",
                ["creado"] = Iso(DateTime.Now), ["mime"] = S(arch, "type")
            });
        }
        string apoderado = S(b, "uuid_apoderado") ?? S(Cloud.Yo(c).Usuario, "uuid");
        var s = new JsonObject
        {
            ["uuid"] = Nuevo(), ["alumno"] = S(a, "uuid"), ["fecha"] = fecha, ["hora_retiro"] = S(b, "horaSalida"), ["hora_ingreso"] = S(b, "horaEntrada"),
            ["motivo"] = S(motivo, "uuid") ?? S(b, "motivo"), ["descripcion"] = S(b, "descripcion"), ["nombre_evento"] = S(b, "nombre_evento"), ["retorno"] = Bool(b, "retorno"),
            ["estado"] = Pendiente, ["comentario"] = "", ["apoderado"] = apoderado, ["autorizados"] = new JsonArray(apoderado), ["adjuntos"] = adjuntos
        };
        A("solicitudes").Add(s);
        return Cloud.Resp(c, new JsonObject { ["error"] = null, ["uuid_solicitud"] = S(s, "uuid") });
    }
}
