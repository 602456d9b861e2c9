// Stands in for the school's server: the cloud's school activities (homework, the pupil's deliveries and files, teachers' reviews and corrections).
using System.Text.Json.Nodes;
using static ZalvoTra.Server.Store;

namespace ZalvoTra.Server;

public static class Actividades
{
    static readonly Dictionary<string, string> Estados = new()
    {
        ["aceptada"] = "Aceptada", ["en_revision"] = "En revisión", ["no_revisada"] = "No revisada", ["rechazada"] = "Rechazada", ["todos"] = "Todos",
        ["vista_por_alumno"] = "Vista por el alumno", ["notificada"] = "Notificada"
    };

    public static void Map(RouteGroupBuilder g)
    {
        g.Get("actividadesEscolares/cargaInicial", c => Cloud.Resp(c, new JsonObject
        {
            ["error"] = null,
            ["datos"] = new JsonObject
            {
                ["anios"] = Arr(new[] { I(Colegio, "anio"), I(Colegio, "anio") - 1, I(Colegio, "anio") - 2 }.Select(a => new JsonObject { ["anio"] = a, ["nombre"] = a.ToString(), ["vigente"] = a == I(Colegio, "anio") })),
                ["opciones_filtro"] = Arr(Estados.Where(e => e.Key != "notificada").Select(e => new JsonObject { ["id"] = e.Key, ["nombre"] = e.Value }))
            }
        }));
        g.Get("actividadesEscolares/profesorJefe/{uuid}", c =>
        {
            var p = Profesor(I(Curso(Alumno(c) ?? new JsonObject()), "jefe"));
            return Cloud.Resp(c, new JsonObject
            {
                ["error"] = null, ["datos"] = new JsonObject { ["uuid_profesor_jefe"] = S(p, "uuid"), ["nombre_profesor"] = p == null ? "" : Nombre(p), ["existe_profesor"] = p != null }
            });
        });
        g.Get("actividadesEscolares/filtroAsignatura/{uuid}/{anio}", c => Cloud.Resp(c, new JsonObject
        {
            ["error"] = null,
            ["asignaturas"] = Arr((Alumno(c) is JsonObject a ? AsignaturasDe(a) : Enumerable.Empty<JsonObject>()).Select(s => new JsonObject
            {
                ["uuid_asignatura"] = S(s, "uuid"), ["nombre_asignatura"] = S(s, "nombreoficial"), ["denominacion_interna"] = S(s, "nombreinterno")
            }))
        }));
        g.Get("actividadesEscolares/actividades/{uuid}/{anio}/{limit}/{offset}/{estado}", Lista);
        g.Get("actividades/{entregable}/alumnos/{uuid}", Detalle);
        g.Post("actividadesEscolares/marcarComoVisto", async c =>
        {
            var b = await Body(c);
            var e = Entrega(c, S(b, "uuid_entregable"), S(b, "uuid_alumno"), true);
            if (e == null) return Cloud.Resp(c, new JsonObject { ["error"] = true });
            e["visto"] = true;
            if (S(e, "status") == "notificada") e["status"] = "vista_por_alumno";
            return Cloud.Resp(c, new JsonObject { ["error"] = false });
        });
        g.Get("actividadesEscolares/revisiones/{entregable}/{uuid}", c =>
        {
            var e = Entrega(c, R(c, "entregable"), R(c, "uuid"), false);
            var a = Alumno(c);
            return Cloud.Resp(c, new JsonObject
            {
                ["error"] = null,
                ["revisiones"] = Arr(Objs(e?["iteraciones"]).Select(i => new JsonObject
                {
                    ["uuid_iteracion"] = S(i, "uuid_iteracion"), ["iteracion"] = I(i, "iteracion"), ["status"] = S(i, "status"), ["status_descripcion"] = Estados.GetValueOrDefault(S(i, "status") ?? ""),
                    ["tar_entrega_fecha"] = S(i, "fecha"), ["observacion_profesor"] = S(i, "observacion_profesor"), ["observacion_alumno"] = S(i, "observacion_alumno"),
                    ["ver_revision"] = S(i, "observacion_profesor") == null ? "0" : "1", ["adjuntos"] = Arr(Objs(i["adjuntos"]).Select(x => AdjuntoIteracion(x, a, true)))
                }))
            });
        });
        g.Post("actividadesEscolares/datosArchivoCorreccion", async c =>
        {
            string adj = S(await Body(c), "uuid_adjunto");
            var k = L("correcciones").FirstOrDefault(x => S(x, "uuid_adjunto") == adj);
            return Json(new JsonObject
            {
                ["respuesta"] = new JsonObject
                {
                    ["datosArchivo"] = k == null ? null : new JsonObject
                    {
                        ["uuidPdf"] = S(k, "uuid"), ["uuid_archivo"] = S(k, "uuid"), ["nombre_archivo"] = S(k, "nombre_archivo"), ["tipo"] = "application/pdf",
                        ["bucket"] = S(k, "bucket"), ["filepath"] = S(k, "filepath")
                    }
                },
                ["newToken"] = Cloud.Jwt(c)
            });
        });
        g.Post("actividadesEscolares/datosCorrecciones", async c =>
        {
            string adj = S(await Body(c), "uuid_adjunto_entrega");
            var k = L("correcciones").FirstOrDefault(x => S(x, "uuid_adjunto") == adj);
            return Json(new JsonObject
            {
                ["respuesta"] = new JsonObject
                {
                    ["correcciones"] = Arr(Objs(k?["paginas"]).Select(p => new JsonObject
                    {
                        ["uuid"] = S(k, "uuid"), ["bucket"] = S(k, "bucket"), ["filepath"] = S(p, "filepath"), ["pagina"] = I(p, "pagina")
                    }))
                },
                ["newToken"] = Cloud.Jwt(c)
            });
        });
        g.Post("actividadesEscolares/subirTarea", SubirTarea);
        g.Post("actividadesEscolares/subirActividadRevisada", async c =>
        {
            var b = await Body(c);
            var e = Entrega(c, S(b, "uuid_entregable"), S(b, "uuid_alumno"), true);
            if (e == null) return Cloud.Resp(c, new JsonObject { ["error"] = new JsonObject { ["mensage"] = "Actividad no encontrada" } });
            Enviar(e, S(b, "comentario"));
            return Cloud.Resp(c, new JsonObject { ["error"] = null, ["uuid_entrega"] = S(e, "uuid_entrega") });
        });
        g.Post("actividadesEscolares/eliminarArchivoAdjuntoRevision", async c =>
        {
            var b = await Body(c);
            bool ok = Quitar(c, S(b, "uuid_adjunto"), S(b, "uuid_alumno"));
            return Cloud.Resp(c, new JsonObject { ["error"] = ok ? null : new JsonObject { ["mensage"] = "Archivo no encontrado" } });
        });
    }

    /// <summary>The SN4 activities API (CL-26): removes one of the pupil's own files.</summary>
    public static void MapSn4(RouteGroupBuilder g) => g.Post("entregas/eliminarAdjuntoRevision", async c =>
    {
        bool ok = Quitar(c, S(await Body(c), "uuid_adjunto"), null);
        return Json(new JsonObject { ["error"] = ok ? null : "Archivo no encontrado" });
    });

    /// <summary>The pupil of the route's {uuid}, only when the token's person may see them.</summary>
    static JsonObject Alumno(HttpContext c) => Cloud.Yo(c).Alumnos.FirstOrDefault(a => S(a, "uuid") == R(c, "uuid"));
    static JsonObject Tarea(string entregable) => L("tareas").FirstOrDefault(t => S(t, "uuid_entregable") == entregable);

    /// <summary>The pupil's delivery for a task; with crear, an empty one ("notificada") is made when none exists yet.</summary>
    static JsonObject Entrega(HttpContext c, string entregable, string uuidAlumno, bool crear)
    {
        var a = Cloud.Yo(c).Alumnos.FirstOrDefault(x => S(x, "uuid") == uuidAlumno);
        var t = Tarea(entregable);
        if (a == null || t == null || S(t, "curso") != S(a, "curso")) return null;
        var e = L("entregas").FirstOrDefault(x => S(x, "uuid_entregable") == entregable && S(x, "uuid_alumno") == uuidAlumno);
        if (e == null && crear)
            A("entregas").Add(e = new JsonObject
            {
                ["uuid_entrega"] = Nuevo(), ["uuid_entregable"] = entregable, ["uuid_alumno"] = uuidAlumno, ["status"] = "notificada", ["visto"] = false,
                ["observaciones_alumno"] = "", ["adjuntos"] = new JsonArray(), ["iteraciones"] = new JsonArray()
            });
        return e;
    }

    /// <summary>Sends the delivery for review: a new iteration carrying the comment and the files uploaded since the last one.</summary>
    static void Enviar(JsonObject e, string comentario)
    {
        var its = e["iteraciones"].AsArray();
        var adj = Arr(Objs(e["adjuntos"]).Select(Copy));
        its.Add(new JsonObject
        {
            ["uuid_iteracion"] = Nuevo(), ["iteracion"] = its.Count + 1, ["status"] = "no_revisada", ["fecha"] = Iso(DateTime.Now), ["observacion_profesor"] = null,
            ["observacion_alumno"] = comentario ?? "", ["adjuntos"] = adj
        });
        e["adjuntos"] = new JsonArray();
        e["status"] = "no_revisada";
        e["observaciones_alumno"] = comentario ?? "";
    }

    static async Task<IResult> SubirTarea(HttpContext c)
    {
        var b = await Body(c);
        var e = Entrega(c, S(b, "uuid_entregable"), S(b, "uuid_alumno"), true);
        if (e == null) return Json(new JsonObject { ["error"] = "Actividad no encontrada" });
        string uuidAdj = null, nombre = null;
        if (b["archivo"] is JsonObject f)
        {
            uuidAdj = S(f, "uuid");
            nombre = S(f, "name");
            var reg = Objs(D["registrados"]).LastOrDefault(r => S(r, "uuidArchivo") == uuidAdj);
            e["adjuntos"].AsArray().Add(new JsonObject
            {
                ["uuid"] = uuidAdj, ["nombre"] = nombre, ["bucket"] = S(reg, "bucket") ?? "fenbetor-files", ["filepath"] = S(reg, "filePath") ?? "ActividadesEscolares/" + uuidAdj,
                ["mime"] = S(f, "type"), ["fecha"] = Iso(DateTime.Now)
            });
        }
        else Enviar(e, S(b, "comentario"));
        return Json(new JsonObject
        {
            ["error"] = null,
            ["respuesta"] = new JsonObject { ["respuestaApi"] = new JsonObject { ["error"] = null, ["uuid_entrega"] = S(e, "uuid_entrega"), ["uuid_adjunto"] = uuidAdj, ["nombre"] = nombre, ["existe"] = true } },
            ["newToken"] = Cloud.Jwt(c)
        });
    }

    static bool Quitar(HttpContext c, string uuidAdjunto, string uuidAlumno)
    {
        var mios = Cloud.Yo(c).Alumnos.Select(a => S(a, "uuid")).ToHashSet();
        foreach (var e in L("entregas").Where(e => mios.Contains(S(e, "uuid_alumno")) && (uuidAlumno == null || S(e, "uuid_alumno") == uuidAlumno)))
            foreach (var lista in Objs(e["iteraciones"]).Select(i => i["adjuntos"].AsArray()).Prepend(e["adjuntos"].AsArray()))
                if (Objs(lista).FirstOrDefault(x => S(x, "uuid") == uuidAdjunto) is JsonObject x) { lista.Remove(x); return true; }
        return false;
    }

    static bool EnCurso(JsonObject t) => F(S(t, "fecha_atrasos") ?? S(t, "fecha_limite")) >= DateTime.Now;

    static IResult Lista(HttpContext c)
    {
        var a = Alumno(c);
        if (a == null) return Cloud.Resp(c, new JsonObject { ["error"] = true });
        string buscar = (Q(c, "search") ?? "").ToLower(), filtro = Q(c, "filtro_estado") ?? "";
        var asigs = (Q(c, "filtro_asignatura") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries).ToHashSet();
        var todas = DelCurso("tareas", a).Where(t => F(S(t, "disponible_desde")).Year.ToString() == R(c, "anio")).ToList();
        var filas = todas.Select(t => Fila(t, a)).Where(x => Bool(x, "en_curso") == (R(c, "estado") == "0")
            && (buscar == "" || S(x, "textsearch").ToLower().Contains(buscar)) && (filtro is "" or "todos" || S(x, "status") == filtro)
            && (asigs.Count == 0 || asigs.Contains(S(x, "uuid_asignatura"))));
        int.TryParse(R(c, "offset"), out int offset);
        int limit = int.TryParse(R(c, "limit"), out int l) && l > 0 ? l : 30;
        var pagina = filas.Skip(offset).Take(limit).ToList();
        return Cloud.Resp(c, new JsonObject
        {
            ["error"] = null,
            ["datos_actividades"] = new JsonObject
            {
                ["cantidad_actividades"] = todas.Count.ToString(), ["cantidad_actividades_en_curso"] = todas.Count(EnCurso).ToString(),
                ["cantidad_actividades_terminadas"] = todas.Count(t => !EnCurso(t)).ToString(), ["actividades"] = pagina.Count == 0 ? null : Arr(pagina)
            }
        });
    }

    static JsonObject Fila(JsonObject t, JsonObject a)
    {
        var s = Asignatura(I(t, "idasignatura"));
        var e = L("entregas").FirstOrDefault(x => S(x, "uuid_entregable") == S(t, "uuid_entregable") && S(x, "uuid_alumno") == S(a, "uuid"));
        string status = S(e, "status") ?? "notificada";
        return new JsonObject
        {
            ["nombre_asignatura"] = S(s, "nombreoficial"), ["uuid_asignatura"] = S(s, "uuid"), ["profesor"] = NombreProfesor(I(s, "idprofesor")), ["uuid_tarea"] = S(t, "uuid_tarea"),
            ["titulo"] = S(t, "titulo"), ["uuid_entregable"] = S(t, "uuid_entregable"), ["en_curso"] = EnCurso(t), ["uuid_tipo_tarea"] = S(t, "uuid_tipo_tarea"),
            ["tipo_tarea"] = S(t, "tipo_tarea"), ["uuid_entrega"] = S(e, "uuid_entrega"), ["textsearch"] = S(t, "titulo") + " " + S(s, "nombreoficial"),
            ["fecha_limite"] = S(t, "fecha_limite"), ["fecha_atrasos"] = S(t, "fecha_atrasos"), ["vc_fecha_inicio"] = null, ["vc_fecha_fin"] = null,
            ["status"] = status, ["status_descripcion"] = Estados.GetValueOrDefault(status), ["visto_edicion"] = Bool(e, "visto")
        };
    }

    static JsonObject AdjuntoIteracion(JsonObject x, JsonObject a, bool revision)
    {
        var f = F(S(x, "fecha") ?? Iso(DateTime.Now));
        var o = new JsonObject
        {
            ["uuid"] = S(x, "uuid"), ["nombre"] = S(x, "nombre"), ["url"] = "", ["correccion"] = S(x, "correccion"), ["nombre_alumno"] = a == null ? "" : Nombre(a),
            ["creado_el_fecha"] = f.ToString("dd/MM/yyyy", Inv), ["creado_el_hora"] = f.ToString("HH:mm", Inv), ["bucket"] = S(x, "bucket"), ["filepath"] = S(x, "filepath"), ["mime"] = S(x, "mime")
        };
        if (revision) { o["pdf"] = S(x, "filepath"); o["tipo"] = S(x, "mime"); }
        return o;
    }

    static IResult Detalle(HttpContext c)
    {
        var a = Alumno(c);
        var t = Tarea(R(c, "entregable"));
        if (a == null || t == null || S(t, "curso") != S(a, "curso")) return Cloud.Resp(c, new JsonObject { ["error"] = new JsonObject { ["mensage"] = "Actividad no encontrada" } });
        var s = Asignatura(I(t, "idasignatura"));
        var e = L("entregas").FirstOrDefault(x => S(x, "uuid_entregable") == S(t, "uuid_entregable") && S(x, "uuid_alumno") == S(a, "uuid"));
        DateTime desde = F(S(t, "disponible_desde")), limite = F(S(t, "fecha_limite")), atrasos = F(S(t, "fecha_atrasos") ?? S(t, "fecha_limite"));
        string status = S(e, "status");
        var its = Objs(e?["iteraciones"]).ToList();
        var act = new JsonObject
        {
            ["nombre_asignatura"] = S(s, "nombreoficial"), ["titulo"] = S(t, "titulo"), ["nombre_profesor"] = NombreProfesor(I(s, "idprofesor")), ["nombre_alumnos"] = Nombre(a),
            ["uuid_videollamada"] = null, ["fecha_inicio_videollamada"] = null, ["fecha_termino_videollamada"] = null, ["fecha_cliente_videollamada"] = null, ["videollamada_finalizada"] = false,
            ["descripcion"] = S(t, "descripcion"), ["links"] = Copy(t["links"]) ?? new JsonArray(), ["activo"] = true, ["disponible_desde"] = S(t, "disponible_desde"),
            ["disponible_desde_fecha"] = desde.ToString("dd/MM/yyyy", Inv), ["disponible_desde_hora"] = desde.ToString("HH:mm", Inv), ["limite"] = true,
            ["fecha_limite"] = S(t, "fecha_limite"), ["hora_cliente"] = DateTime.Now.ToString("HH:mm", Inv), ["fecha_limite_fecha"] = limite.ToString("dd/MM/yyyy", Inv),
            ["fecha_limite_hora"] = limite.ToString("HH:mm", Inv), ["atrasos"] = t["fecha_atrasos"] != null, ["fecha_atrasos"] = S(t, "fecha_atrasos"),
            ["fecha_atrasos_hora"] = t["fecha_atrasos"] == null ? null : atrasos.ToString("HH:mm", Inv), ["revision"] = its.Count > 0, ["dentro_fecha_limite"] = DateTime.Now <= limite,
            ["tipo_tarea_nombre"] = S(t, "tipo_tarea"), ["tipo_tarea_uuid"] = S(t, "uuid_tipo_tarea"), ["lugar_entrega_nombre"] = S(t, "lugar_entrega"),
            ["uuid_entrega"] = S(e, "uuid_entrega"), ["ena_status"] = status, ["ena_status_descripcion"] = status == null ? null : Estados.GetValueOrDefault(status),
            ["observaciones_profesor"] = its.Count > 0 ? S(its[^1], "observacion_profesor") : null, ["observaciones_alumno"] = S(e, "observaciones_alumno"),
            ["fecha_actual_servidor"] = Iso(DateTime.Now),
            ["adjuntos_propios"] = Arr(Objs(e?["adjuntos"]).Select(x => AdjuntoIteracion(x, a, false))),
            ["adjuntos"] = Arr(Objs(t["adjuntos"]).Select(x => new JsonObject
            {
                ["uuid"] = S(x, "uuid"), ["nombre"] = S(x, "nombre"), ["bucket"] = S(x, "bucket"), ["filepath"] = S(x, "filepath"), ["mime"] = S(x, "mime")
            })),
            ["iteraciones"] = Arr(its.Select(i => new JsonObject
            {
                ["uuid_iteracion"] = S(i, "uuid_iteracion"), ["iteracion"] = I(i, "iteracion"), ["status"] = S(i, "status"), ["observacion_profesor"] = S(i, "observacion_profesor"),
                ["observacion_alumno"] = S(i, "observacion_alumno"), ["adjuntos"] = Arr(Objs(i["adjuntos"]).Select(x => AdjuntoIteracion(x, a, false)))
            }))
        };
        return Cloud.Resp(c, new JsonObject { ["error"] = null, ["actividad"] = act });
    }
}
