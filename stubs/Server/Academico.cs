// Stands in for the school's server: the academic sections of the v2 API (conduct, attendance, classmates, grades, reports, teachers, observations, agenda, health, timetable, materials, sessions, plans).
using System.Text.Json.Nodes;
using static ZalvoTra.Server.Store;

namespace ZalvoTra.Server;

public static class Academico
{
    const string P = Cuenta.P;

    public static void Map(WebApplication app)
    {
        Seccion(app, "conducta", Conducta, "conducta");
        Seccion(app, "asistencia", Asistencia, "asistencia");
        Seccion(app, "companeros", (c, q, b) => Env(q, new JsonObject { ["datos"] = Companeros(c, q) }, 0, new JsonObject { ["permisos"] = Permisos() }), "companerosheader");
        app.Post(P + "companeros/detalle", async c =>
        {
            var a = Alumno(I(await Body(c), "idcompanero"));
            return a == null ? Results.NotFound() : Json(new JsonObject { ["companero"] = Companero(c, a) });
        });
        Seccion(app, "calificaciones", Calificaciones);
        app.Get(P + "calificaciones/aliasCalificaciones", c =>
        {
            var o = Copy(D["alias"]).AsObject();
            o["created_at"] = "2026-03-01 00:00:00"; o["updated_at"] = "2026-03-01 00:00:00"; o["codigo"] = 0; o["nivel"] = Q(c, "nivel");
            return Json(new JsonObject { ["estado"] = new JsonObject { ["codigo"] = 0 }, ["contenido"] = o });
        });
        Seccion(app, "informes", (c, q, b) => Env(q, new JsonObject { ["informes"] = Informes(q), ["config"] = Cuenta.ConfigDe(q, "informes_") }), "informes");
        app.Get(P + "VisualizarInforme", VisualizarInforme);
        Seccion(app, "profesores", Profesores, "profesores");
        Seccion(app, "observaciones", (c, q, b) => Env(q, Observaciones(q)));
        Seccion(app, null, (c, q, b) => Json(Observaciones(q)), "observaciones");
        Seccion(app, null, (c, q, b) => Json(Lista(q, S(b, "tipocalificacion") ?? "nota", I(b, "periodo") is int p && p > 0 ? p : 1)), "calificaciones");
        Seccion(app, "agenda", (c, q, b) => Env(q, new JsonObject { ["datos"] = Agenda(q), ["config"] = Cuenta.ConfigDe(q, "agenda_"), ["secciones"] = null }), "agenda");
        app.Post(P + "agenda/InsertarCalendario", Calendario);
        app.Post(P + "agenda/BuscarCalendario", Calendario);
        Seccion(app, "salud", Salud, "salud");
        Seccion(app, "horario", Horario, "horario");
        Seccion(app, "materialdocente", Material);
        app.Get(P + "materialdocente/guia", Guia);
        Seccion(app, "sesionesdeclase", Sesiones);
        Seccion(app, "planesdeClase", Planes);
        app.Get(P + "VisualizarAdjunto", AdjuntoPlan);
    }

    /// <summary>A section POST: the body names the person (rol, idintranet, tipo, idpersona); an unknown person gets codigo 1.</summary>
    static void Seccion(WebApplication app, string ruta, Func<HttpContext, Quien, JsonObject, IResult> h, string v1 = null)
    {
        async Task<IResult> Manejar(HttpContext c)
        {
            var b = await Body(c);
            var q = Quien(b, c);
            return q == null ? Estado(1) : h(c, q, b);
        }
        if (ruta != null) app.Post(P + ruta, Manejar);
        if (v1 != null) app.Post("/api/snt/" + v1, Manejar);
    }

    // ---- shared figures ----
    public static (DateTime ini, DateTime fin) Rango(int periodo)
    {
        var ps = L("periodos").ToList();
        var p = ps.FirstOrDefault(x => I(x, "numero") == periodo);
        return p != null ? (F(S(p, "fechainicio")), F(S(p, "fechatermino"))) : (F(S(ps[0], "fechainicio")), F(S(ps[^1], "fechatermino")));
    }
    static bool En(string fecha, int periodo) { var (i, f) = Rango(periodo); var d = F(fecha).Date; return d >= i && d <= f; }
    static int DiasHabiles(DateTime i, DateTime f)
    {
        if (f > Hoy) f = Hoy;
        int n = 0;
        for (var d = i; d <= f; d = d.AddDays(1)) if (d.DayOfWeek != DayOfWeek.Saturday && d.DayOfWeek != DayOfWeek.Sunday) n++;
        return n;
    }
    static int Inasistencias(JsonObject a, int periodo) => DelAlumno("inasistencias", I(a, "id")).Count(x => En(S(x, "fecha"), periodo) && F(S(x, "fecha")) <= Hoy);

    /// <summary>Attendance percentage: school days so far in the period (0 = year) less the daily absences.</summary>
    public static string PorcAsistencia(JsonObject a, int periodo)
    {
        var (i, f) = Rango(periodo);
        int dias = DiasHabiles(i, f);
        if (dias <= 0) return periodo == 0 ? "100.0" : null;
        return ((dias - Inasistencias(a, periodo)) * 100.0 / dias).ToString("0.0", Inv);
    }

    static List<JsonObject> Notas(int alumno, int asig, int periodo, int sub = 0) => L("notas").Where(n => I(n, "idalumno") == alumno && I(n, "idasignatura") == asig
        && (periodo == 0 || I(n, "periodo") == periodo) && (sub == 0 || I(n, "idsubasignatura") == sub)).OrderBy(n => S(n, "fecha")).ToList();
    static List<JsonObject> Subs(int asig) => L("subasignaturas").Where(s => I(s, "idasignatura") == asig).ToList();

    /// <summary>A subject's average in a period (0 = the year, the mean of the period averages); sub-subjects weigh by their ponderacion.</summary>
    public static double? Promedio(int alumno, int asig, int periodo, int sub = 0)
    {
        if (periodo == 0)
        {
            var ps = L("periodos").Select(p => Promedio(alumno, asig, I(p, "numero"), sub)).Where(x => x != null).ToList();
            return ps.Count == 0 ? null : Math.Round(ps.Average(x => x.Value), 1);
        }
        var subs = sub == 0 ? Subs(asig) : new List<JsonObject>();
        if (subs.Count > 0)
        {
            var ps = subs.Select(s => (p: Promedio(alumno, asig, periodo, I(s, "id")), w: Dbl(s, "ponderacion"))).Where(x => x.p != null).ToList();
            return ps.Count == 0 ? null : Math.Round(ps.Sum(x => x.p.Value * x.w) / ps.Sum(x => x.w), 1);
        }
        var ns = Notas(alumno, asig, periodo, sub);
        return ns.Count == 0 ? null : Math.Round(ns.Average(n => Dbl(n, "nota")), 1);
    }

    public static string PromedioGeneral(JsonObject a, int periodo)
    {
        var ps = AsignaturasDe(a).Select(s => Promedio(I(a, "id"), I(s, "id"), periodo)).Where(x => x != null).ToList();
        return ps.Count == 0 ? "" : Nota(Math.Round(ps.Average(x => x.Value), 1));
    }

    /// <summary>A grade in the kind the app asked: nota/notanum 1.0–7.0, porcentaje, simbolo (MB/B/S/I) or puntos.</summary>
    static string Valor(double? n, string tipo) => n == null ? null : tipo switch
    {
        "porcentaje" => ((n.Value - 1) / 6 * 100).ToString("0", Inv) + "%",
        "simbolo" => n >= 6 ? "MB" : n >= 5 ? "B" : n >= 4 ? "S" : "I",
        "puntos" => (n.Value * 10).ToString("0", Inv),
        _ => Nota(n.Value)
    };
    static string Color(double? n) => n == null ? null : n < 4 ? "R" : "A";
    /// <summary>Photos in section answers go inline as base64: the screens decode them with Utils.base64ToDrawable.</summary>
    static string FotoB64 => Convert.ToBase64String(Pdf.Png);

    /// <summary>Adds the teacher's common name, e-mail and photo to a record with idprofesor.</summary>
    static JsonObject Prof(JsonObject o, HttpContext c)
    {
        var p = Profesor(I(o, "idprofesor"));
        o["nombrecomunprof"] = p == null ? "" : $"Prof. {S(p, "nombres")} {S(p, "appaterno")}"; o["emailprof"] = S(p, "email"); o["fotoprof"] = p == null ? "" : FotoB64;
        return o;
    }
    static string Us(string fecha, bool hora = true) => F(fecha).ToString(hora ? "MM/dd/yyyy HH:mm:ss" : "MM/dd/yyyy", Inv);
    static JsonArray PorAlumno(Quien q, Func<JsonObject, IEnumerable<JsonNode>> f) => Arr(q.Alumnos.Select(a => Arr(f(a))));

    // ---- conduct and attendance ----
    /// <summary>The course's attendance mode: 1 daily, 2 hourly detail, 3 accumulated hours (the header counts days or missed classes accordingly).</summary>
    static int Modo(JsonObject a) => I(Curso(a), "modoasistencia") is int m && m > 0 ? m : 1;
    static JsonObject Encabezado(JsonObject a)
    {
        int id = I(a, "id");
        var an = DelAlumno("anotaciones", id).ToList();
        var o = new JsonObject
        {
            ["idalumno"] = id, ["created_at"] = "2026-03-01 00:00:00", ["updated_at"] = Iso(DateTime.Now), ["anotneg"] = an.Count(x => S(x, "signo") == "-"),
            ["anotpos"] = an.Count(x => S(x, "signo") == "+"), ["anotneutra"] = an.Count(x => S(x, "signo") == "="),
            ["suspensiones"] = DelAlumno("suspensiones", id).Count(), ["castigos"] = DelAlumno("castigos", id).Count(), ["atrasos"] = DelAlumno("atrasos", id).Count(),
            ["porcasist"] = PorcAsistencia(a, 0), ["totalinasistencias"] = (Modo(a) == 1 ? Inasistencias(a, 0) : DelAlumno("inasistenciashora", id).Count(x => F(S(x, "fecha")) <= Hoy)).ToString(), ["dts"] = DateTime.Now.ToString("yyyyMMddHHmmss"),
            ["modoasistencia"] = Modo(a),
            ["porcasist_aldia"] = PorcAsistencia(a, 0), ["totalinasistencias_aldia"] = Inasistencias(a, 0).ToString()
        };
        for (int p = 1; p <= 5; p++) o["porcasistperiodo" + p] = PorcAsistencia(a, p);
        return o;
    }

    static IResult Conducta(HttpContext c, Quien q, JsonObject b)
    {
        var contenido = new JsonObject
        {
            ["encConducta"] = Arr(q.Alumnos.Select(a => Encabezado(a))),
            ["anotaciones"] = PorAlumno(q, a => DelAlumno("anotaciones", I(a, "id")).Select(x => Prof(Con(x, new()
            {
                ["fecha"] = Us(S(x, "fecha")), ["dtss"] = Dts(S(x, "fecha")), ["nombreasignatura"] = S(Asignatura(I(x, "idasignatura")), "nombreinterno")
            }), c))),
            ["castigos"] = PorAlumno(q, a => DelAlumno("castigos", I(a, "id")).Select(x => Prof(Con(x, new() { ["fecha"] = Us(S(x, "fecha")), ["dtss"] = Dts(S(x, "fecha")) }), c))),
            ["suspensiones"] = PorAlumno(q, a => DelAlumno("suspensiones", I(a, "id")).Select(x => Prof(Con(x, new()
            {
                ["fechadesde"] = Us(S(x, "fechadesde"), false), ["fechahasta"] = Us(S(x, "fechahasta"), false), ["dtss"] = Dts(S(x, "fechadesde"))
            }), c))),
            ["condicionalidad"] = PorAlumno(q, a => DelAlumno("condicionalidad", I(a, "id")).Select(x => Con(x, Fechas("2026-03-01")))),
            ["config"] = Cuenta.ConfigDe(q, "cond_")
        };
        return Env(q, contenido, 0, new JsonObject { ["permisos"] = Permisos() });
    }
    /// <summary>created_at, updated_at and dts of a record dated f.</summary>
    static JsonObject Fechas(string f) => new() { ["created_at"] = f, ["updated_at"] = f, ["dts"] = Dts(f) };

    static IResult Asistencia(HttpContext c, Quien q, JsonObject b)
    {
        var contenido = new JsonObject
        {
            ["encConducta"] = Arr(q.Alumnos.Select(a => Encabezado(a))),
            ["inasistenciadiaria"] = PorAlumno(q, a => DelAlumno("inasistencias", I(a, "id")).Select(x => Con(Con(x, Fechas(S(x, "fecha"))), new() { ["fecha"] = S(x, "fecha") + " 00:00:00" }))),
            ["inasistenciahoradetalle"] = PorAlumno(q, a => DelAlumno("inasistenciashora", I(a, "id")).Select(x =>
            {
                var s = Asignatura(I(x, "idasignatura"));
                return Con(Con(x, Fechas(S(x, "fecha"))), new()
                {
                    ["nombreinterno"] = S(s, "nombreinterno"), ["fecha"] = S(x, "fecha") + " 00:00:00", ["nombreprofesor"] = NombreProfesor(I(s, "idprofesor"))
                });
            })),
            // Period 0 (the app's summary entry) carries the year's totals.
            ["inasistenciahoraacumulada"] = PorAlumno(q, a => L("periodos").Select(p => I(p, "numero")).Prepend(0).SelectMany(per => AsignaturasDe(a).Select(s =>
            {
                var (i, f) = Rango(per);
                return Con(Fechas(Iso(i)), new()
                {
                    ["idalumno"] = I(a, "id"), ["idasignatura"] = I(s, "id"), ["periodo"] = per, ["nombreinterno"] = S(s, "nombreinterno"), ["horassemanales"] = I(s, "horas"),
                    ["numero"] = DelAlumno("inasistenciashora", I(a, "id")).Count(x => I(x, "idasignatura") == I(s, "id") && En(S(x, "fecha"), per)),
                    ["horasefectivas"] = DiasHabiles(i, f) / 5 * I(s, "horas")
                });
            }))),
            ["obtieneAtrasosdiarios"] = PorAlumno(q, a => DelAlumno("atrasos", I(a, "id")).Select(x => Con(x, Fechas(S(x, "fecha"))))),
            ["config"] = Cuenta.ConfigDe(q, "cond_"),
            ["configperiodos"] = Cuenta.Periodos(Cuenta.Niveles(q))
        };
        return Env(q, contenido, 0, new JsonObject { ["permisos"] = Permisos() });
    }

    // ---- classmates ----
    public static JsonObject Companero(HttpContext c, JsonObject a)
    {
        var o = new JsonObject
        {
            ["alum_id"] = I(a, "id"), ["alum_nombres"] = S(a, "nombres"), ["alum_appaterno"] = S(a, "appaterno"), ["alum_apmaterno"] = S(a, "apmaterno"),
            ["alum_telefono"] = S(a, "telefono"), ["alum_fechanacimiento"] = S(a, "fechanacimiento"), ["alum_direccion"] = S(a, "direccion"), ["alum_comuna"] = S(a, "comuna"),
            ["alum_nombrecompleto"] = Nombre(a), ["alum_email"] = S(a, "email"), ["alum_celular"] = S(a, "telefono"), ["alum_sexo"] = S(a, "sexo"), ["alum_curso"] = S(a, "curso"), ["alum_curso_real"] = S(a, "curso"), ["alum_nivelnumero"] = I(a, "nivelnumero"), ["alum_foto"] = FotoB64
        };
        foreach (var (k, rel) in new[] { ("madre", "madre"), ("padre", "padre") })
        {
            var r = L("relfams").FirstOrDefault(x => I(x, "idfamilia") == I(a, "idfamilia") && S(x, "relacion") == rel);
            o[k + "_nombres"] = S(r, "nombres"); o[k + "_appaterno"] = S(r, "appaterno"); o[k + "_apmaterno"] = S(r, "apmaterno");
            o[k + "_nombrecompleto"] = r == null ? null : Nombre(r); o[k + "_email"] = S(r, "email"); o[k + "_inactivo"] = 0; o[k + "_direccion"] = S(r, "direccion");
            o[k + "_comuna"] = S(r, "comuna"); o[k + "_telefono"] = S(r, "celular"); o[k + "_celular"] = S(r, "celular");
        }
        return o;
    }

    static JsonArray Companeros(HttpContext c, Quien q) => Arr(q.Alumnos.Select(a =>
    {
        var cfg = Cuenta.ConfigDe(q, "comp_").Select(x => x.AsObject()).FirstOrDefault(x => I(x, "comp_nivel") == I(a, "nivelnumero"));
        return new JsonObject
        {
            ["idalumno"] = I(a, "id"),
            ["companeros"] = Arr(L("alumnos").Where(x => S(x, "curso") == S(a, "curso") && I(x, "id") != I(a, "id")).Select(x => Companero(c, x))),
            ["config"] = cfg?.DeepClone()
        };
    }));

    // ---- grades ----
    static JsonObject Fila(JsonObject a, JsonObject s, int periodo, string tipo)
    {
        int id = I(a, "id"), asig = I(s, "id");
        var subs = Subs(asig);
        var parciales = subs.Count > 0
            ? subs.Select(x => (n: Promedio(id, asig, periodo, I(x, "id")), nombre: S(x, "nombre"), fecha: Notas(id, asig, periodo, I(x, "id")).Select(y => S(y, "fecha")).LastOrDefault())).Where(x => x.n != null).ToList()
            : Notas(id, asig, periodo).Select(x => (n: (double?)Dbl(x, "nota"), nombre: S(x, "nombre"), fecha: S(x, "fecha"))).ToList();
        var o = new JsonObject
        {
            ["idasignatura"] = asig, ["codigo_porcentaje_coef"] = 2, ["nombreoficial"] = S(s, "nombreoficial"), ["nombreinterno"] = S(s, "nombreinterno"),
            ["incidepromoficial"] = 1, ["incideprominterno"] = 1, ["ordengeneral"] = S(s, "orden"), ["esmadre"] = subs.Count > 0 ? 1 : 0, ["eshija"] = 0,
            ["desplegaresfuerzo"] = 0, ["desplegarexpa"] = 0, ["desplegarexx"] = 0, ["desplegarcp"] = 0, ["desplegarpond"] = 1, ["nivel"] = I(a, "nivelnumero"), ["nombres"] = Nombre(a)
        };
        for (int i = 0; i < parciales.Count && i < 14; i++)
        {
            var (n, nombre, fecha) = parciales[i];
            o["parcial" + (i + 1)] = Valor(n, tipo); o["origenparcial" + (i + 1)] = subs.Count > 0 ? -1 : 1; o["colorparcial" + (i + 1)] = Color(n); o["fechaparcial" + (i + 1)] = fecha;
            o["ponderacion" + (i + 1)] = (100 / parciales.Count).ToString(); o["coeficiente" + (i + 1)] = "1"; o["nombre" + (i + 1)] = nombre;
        }
        var anual = Promedio(id, asig, 0);
        foreach (var p in L("periodos").Select(p => I(p, "numero")))
        {
            var v = Promedio(id, asig, p);
            o["p" + p] = Valor(v, tipo); o["colorp" + p] = Color(v); o["fechap" + p] = S(L("periodos").First(x => I(x, "numero") == p), "fechatermino");
        }
        foreach (var k in new[] { "pf", "pa", "nf" }) { o[k] = Valor(anual, tipo); o["color" + k] = Color(anual); }
        var curso = L("alumnos").Where(x => S(x, "curso") == S(a, "curso")).Select(x => Promedio(I(x, "id"), asig, periodo)).Where(x => x != null).Select(x => x.Value).ToList();
        if (curso.Count > 0) { o["gmin"] = Valor(curso.Min(), tipo); o["gprom"] = Valor(Math.Round(curso.Average(), 1), tipo); o["gmax"] = Valor(curso.Max(), tipo); }
        return o;
    }

    static JsonObject Subasignatura(JsonObject a, JsonObject sub, int columna, int periodo, string tipo)
    {
        int id = I(a, "id"), asig = I(sub, "idasignatura");
        var ns = Notas(id, asig, periodo, I(sub, "id"));
        var prom = Promedio(id, asig, periodo, I(sub, "id"));
        var o = new JsonObject
        {
            ["idsubasignatura"] = I(sub, "id"), ["nombre"] = S(sub, "nombre"), ["columna"] = columna, ["ponderacion"] = I(sub, "ponderacion"), ["idasignatura"] = asig,
            ["control"] = null, ["presentacion"] = null, ["promedio"] = Valor(prom, tipo), ["colorpromedio"] = Color(prom)
        };
        for (int i = 0; i < ns.Count && i < 12; i++)
        {
            o["parcial" + (i + 1)] = Valor(Dbl(ns[i], "nota"), tipo); o["colorparcial" + (i + 1)] = Color(Dbl(ns[i], "nota")); o["nombreparcial" + (i + 1)] = S(ns[i], "nombre");
        }
        return o;
    }

    static IResult Calificaciones(HttpContext c, Quien q, JsonObject b)
    {
        var lista = Lista(q, S(b, "tipocalificacion") ?? "nota", I(b, "periodo") is int p && p > 0 ? p : 1);
        return Env(q, new JsonObject { ["calificaciones"] = lista }, 0, new JsonObject { ["permisos"] = Permisos() });
    }
    static JsonArray Lista(Quien q, string tipo, int periodo) => Arr(q.Alumnos.Select(a => new JsonObject
        {
            ["idalumno"] = I(a, "id"),
            ["calificaciones"] = Arr(AsignaturasDe(a).OrderBy(s => S(s, "orden")).Select(s => Fila(a, s, periodo, tipo))),
            ["promedios"] = new JsonObject
            {
                ["p1"] = Valor(Gen(a, 1), tipo), ["p2"] = Valor(Gen(a, 2), tipo), ["p3"] = null, ["p4"] = null, ["p5"] = null, ["anual"] = Valor(Gen(a, 0), tipo), ["final"] = Valor(Gen(a, 0), tipo)
            },
            ["subasignaturas"] = Arr(AsignaturasDe(a).SelectMany(s => Subs(I(s, "id")).Select((x, i) => Subasignatura(a, x, i + 1, periodo, tipo))))
        }));
    static double? Gen(JsonObject a, int periodo) { string s = PromedioGeneral(a, periodo); return s == "" ? null : double.Parse(s, Inv); }

    // ---- reports ----
    static JsonArray Informes(Quien q) => Arr(q.Alumnos.Select(a => new JsonObject
    {
        ["informe"] = Arr(L("informes").Where(i => F(S(i, "disponible_desde")) <= Hoy).Select(i => new JsonObject
        {
            ["idevento"] = I(i, "idevento"), ["idalumno"] = I(a, "id"), ["idinforme"] = S(i, "idinforme"), ["nombre"] = S(i, "nombre"),
            ["disponible_desde"] = S(i, "disponible_desde"), ["publica"] = 1
        }))
    }));

    /// <summary>The report as a PDF, computed for the pupil: one line per subject with its period average and attendance.</summary>
    static IResult VisualizarInforme(HttpContext c)
    {
        var q = Quien(null, c);
        int.TryParse(Q(c, "idalumno"), out int idAlumno);
        int.TryParse(Q(c, "idevento"), out int idEvento);
        var a = q?.Alumnos.FirstOrDefault(x => I(x, "id") == idAlumno);
        var inf = L("informes").FirstOrDefault(i => I(i, "idevento") == idEvento);
        if (a == null || inf == null) return Results.NotFound();
        int per = I(inf, "periodo");
        var lineas = new List<string> { S(Colegio, "nombre"), S(inf, "nombre"), $"Alumno: {Nombre(a)} - {S(a, "curso")}", "" };
        lineas.AddRange(AsignaturasDe(a).Select(s => $"{S(s, "nombreoficial")}: {(Promedio(idAlumno, I(s, "id"), per) is double d ? Nota(d) : "-")}"));
        lineas.Add($"Promedio general: {PromedioGeneral(a, per)}   Asistencia: {PorcAsistencia(a, per)}%");
        return Results.File(Pdf.Crear(lineas.ToArray()), "application/pdf", $"informe_{idEvento}_{idAlumno}.pdf");
    }

    // ---- teachers ----
    static IResult Profesores(HttpContext c, Quien q, JsonObject b)
    {
        var asigs = q.Alumnos.SelectMany(a => AsignaturasDe(a)).Distinct().ToList();
        var profs = asigs.Select(s => I(s, "idprofesor")).Concat(q.Alumnos.Select(a => I(Curso(a), "jefe"))).Distinct().Select(Profesor).Where(p => p != null);
        var contenido = new JsonObject
        {
            ["alumnosAsignaturas"] = Arr(q.Alumnos.SelectMany(a => AsignaturasDe(a).Select(s => new JsonObject { ["idalumno"] = I(a, "id"), ["idasignatura"] = I(s, "id") }))),
            ["asignaturas"] = Arr(asigs.Select(s => new JsonObject { ["id"] = I(s, "id"), ["nombreoficial"] = S(s, "nombreoficial"), ["idprofesor"] = I(s, "idprofesor"), ["nivelnumero"] = I(s, "nivel") })),
            ["profesores"] = Arr(profs.Select(p => new JsonObject
            {
                ["id"] = I(p, "id"), ["nombres"] = S(p, "nombres"), ["appaterno"] = S(p, "appaterno"), ["apmaterno"] = S(p, "apmaterno"), ["email"] = S(p, "email"), ["foto"] = FotoB64
            })),
            ["horarios"] = Arr(q.Alumnos.SelectMany(a => DelCurso("horario", a)).Distinct().Select(h => new JsonObject
            {
                ["id"] = I(h, "id"), ["idasignatura"] = I(h, "idasignatura"), ["idprofesor"] = I(Asignatura(I(h, "idasignatura")), "idprofesor"), ["numerodia"] = I(h, "numerodia"),
                ["numhora"] = I(h, "numerohora"), ["desde"] = Bloque(h, "desde"), ["hasta"] = Bloque(h, "hasta")
            })),
            ["config"] = Cuenta.ConfigDe(q, "profesores_")
        };
        return Env(q, contenido);
    }
    static string Bloque(JsonObject h, string k)
    {
        int nivel = I(L("cursos").First(x => S(x, "curso") == S(h, "curso")), "nivel");
        return S(L("bloques").FirstOrDefault(x => I(x, "nivel") == nivel && I(x, "numhora") == I(h, "numerohora")), k);
    }

    // ---- observations ----
    static JsonArray Observaciones(Quien q) => Arr(q.Alumnos.Select(a =>
    {
        int id = I(a, "id");
        return new JsonObject
        {
            ["idalumno"] = id,
            ["obsProfJefe"] = Arr(DelAlumno("obsprofjefe", id).Select(Copy)),
            ["observaciones"] = Arr(DelAlumno("observaciones", id).Select(x =>
            {
                var prom = Promedio(id, I(x, "idasignatura"), I(x, "periodo"));
                return Con(x, new JsonObject { ["ordengeneralasig"] = S(Asignatura(I(x, "idasignatura")), "orden"), ["promedio"] = prom == null ? null : Nota(prom.Value), ["color"] = Color(prom) }.Merge(DeAsignatura(x)));
            })),
            ["metas"] = Arr(DelAlumno("metas", id).Select(x => Con(x, DeAsignatura(x)))),
            ["periodos"] = new JsonObject { ["periodos"] = Cuenta.Periodos(new[] { I(a, "nivelnumero") }) }
        };
    }));

    static JsonObject DeAsignatura(JsonObject x) => new()
    {
        ["nombreinternoasig"] = S(Asignatura(I(x, "idasignatura")), "nombreinterno"), ["nombrecompletoprof"] = NombreProfesor(I(x, "idprofesor"))
    };

    // ---- agenda ----
    static JsonArray Agenda(Quien q) => Arr(q.Alumnos.Select(a => new JsonObject
    {
        ["idalumno"] = I(a, "id"),
        ["eventos"] = Arr(DelCurso("agenda", a).Select(e =>
        {
            var s = Asignatura(I(e, "idasignatura"));
            return Con(e, new()
            {
                ["fecha"] = S(e, "fecha") + " " + S(e, "horainicio"), ["asig_nombreoficial"] = S(s, "nombreoficial"), ["nombreprof"] = NombreProfesor(I(s, "idprofesor")),
                ["dtss"] = S(e, "fecha") + " 00:00:00"
            });
        }))
    }));

    /// <summary>Phone calendars a device linked to a pupil's agenda (InsertarCalendario stores one; both answer the list).</summary>
    static async Task<IResult> Calendario(HttpContext c)
    {
        var b = await Body(c);
        var cal = (D["calendarios"] ??= new JsonArray()).AsArray();
        if (c.Request.Path.Value.EndsWith("InsertarCalendario", StringComparison.OrdinalIgnoreCase))
            cal.Add(new JsonObject
            {
                ["idalumno"] = I(b, "idalumno"), ["idrelfam"] = I(b, "idrelfam"), ["idcolegio"] = I(b, "idcolegio"), ["rol"] = S(b, "rol"),
                ["idcalendario"] = S(b, "idcalendario"), ["created_at"] = Iso(DateTime.Now), ["idDisp"] = S(b, "idDisp")
            });
        var datos = Arr(Objs(cal).Where(x => I(x, "idalumno") == I(b, "idalumno") && I(x, "idrelfam") == I(b, "idrelfam")).Select(Copy));
        return Json(new JsonObject { ["estado"] = new JsonObject { ["codigo"] = 0 }, ["contenido"] = new JsonObject { ["datos"] = datos, ["secciones"] = new JsonArray() } });
    }

    // ---- health ----
    static IResult Salud(HttpContext c, Quien q, JsonObject b)
    {
        var contenido = new JsonObject
        {
            ["visitasenfermeria"] = Arr(q.Alumnos.SelectMany(a => DelAlumno("visitasenfermeria", I(a, "id"))).Select(v =>
            {
                var o = Copy(v).AsObject();
                o["fecha"] = S(v, "fecha") + " " + S(v, "horaingreso") + ":00";
                return (JsonNode)o;
            })),
            ["controles"] = Arr(q.Alumnos.SelectMany(a => DelAlumno("controlesmedicos", I(a, "id")).Select(x =>
            {
                DateTime f = F(S(x, "fecha")), nac = F(S(a, "fechanacimiento"));
                int edad = f.Year - nac.Year - (f < nac.AddYears(f.Year - nac.Year) ? 1 : 0);
                double talla = I(x, "talla") / 100.0, peso = Dbl(x, "peso");
                return new JsonObject
                {
                    ["idalumno"] = I(a, "id"), ["id"] = I(x, "id"), ["fecha"] = S(x, "fecha") + " 00:00:00", ["curso"] = S(a, "curso"), ["edad"] = edad.ToString(),
                    ["talla"] = I(x, "talla"), ["peso"] = S(x, "peso"), ["imc"] = (peso / (talla * talla)).ToString("0.0", Inv)
                };
            }))),
            ["config"] = Cuenta.ConfigDe(q, "salud_"),
            ["secciones"] = null
        };
        return Env(q, contenido);
    }

    // ---- timetable ----
    static IResult Horario(HttpContext c, Quien q, JsonObject b)
    {
        var contenido = new JsonObject
        {
            ["horarios"] = Arr(q.Alumnos.SelectMany(a => DelCurso("horario", a).Select(h =>
            {
                var s = Asignatura(I(h, "idasignatura"));
                return new JsonObject
                {
                    ["idalumno"] = I(a, "id"), ["id"] = I(h, "id"), ["numerodia"] = I(h, "numerodia"), ["numerohora"] = I(h, "numerohora"), ["idasignatura"] = I(s, "id"),
                    ["nombreinterno"] = S(s, "nombreinterno"), ["nombreprofesor"] = NombreProfesor(I(s, "idprofesor")), ["sala"] = S(h, "sala"),
                    ["desde"] = Bloque(h, "desde"), ["hasta"] = Bloque(h, "hasta")
                };
            }))),
            ["definicioneshorarias"] = Arr(L("bloques").Where(x => Cuenta.Niveles(q).Contains(I(x, "nivel"))).Select(x => new JsonObject
            {
                ["idnivel"] = I(x, "nivel"), ["numhora"] = I(x, "numhora"), ["desde"] = S(x, "desde"), ["hasta"] = S(x, "hasta"),
                ["consabado"] = 0, ["tipociclos"] = 0, ["numciclos"] = 0, ["tipo"] = 1
            })),
            ["config"] = Cuenta.ConfigDe(q, "horario_")
        };
        return Env(q, contenido);
    }

    // ---- teaching material ----
    static IResult Material(HttpContext c, Quien q, JsonObject b)
    {
        var datos = Arr(q.Alumnos.SelectMany(a => DelCurso("materialdocente", a).Select(m =>
        {
            var s = Asignatura(I(m, "idasignatura"));
            bool url = S(m, "reftype") == "URL";
            return new JsonObject
            {
                ["idalumno"] = I(a, "id"), ["id_documento"] = I(m, "id_documento"), ["curso"] = S(a, "curso"), ["nombre_archivo"] = S(m, "nombre_archivo"),
                ["fecha"] = S(m, "fecha") + " 00:00:00", ["descripcion"] = S(m, "descripcion"), ["fecha_modificacion"] = S(m, "fecha") + " 00:00:00",
                ["asignatura_id"] = I(s, "id"), ["asignatura_nombre"] = S(s, "nombreoficial"), ["reftype"] = S(m, "reftype"), ["url"] = url ? Base(c) + S(m, "url") : "",
                ["profesor_id"] = I(s, "idprofesor"), ["profesor_nombre"] = NombreProfesor(I(s, "idprofesor")), ["publica"] = 1
            };
        })));
        var config = Arr(Cuenta.Niveles(q).Select(n => new JsonObject { ["md_nivel"] = n, ["md_publicar"] = I(D["configmodulos"], "md_publicar") }));
        return Env(q, new JsonObject { ["datos"] = datos, ["config"] = config, ["secciones"] = null });
    }

    static IResult Guia(HttpContext c)
    {
        int.TryParse(Q(c, "iddocumento"), out int id);
        var m = L("materialdocente").FirstOrDefault(x => I(x, "id_documento") == id && S(x, "reftype") != "URL");
        if (m == null) return Results.NotFound();
        var s = Asignatura(I(m, "idasignatura"));
        return Results.File(Pdf.Crear(S(Colegio, "nombre"), S(m, "descripcion"), $"{S(s, "nombreoficial")} - {S(m, "curso")}", $"Profesor: {NombreProfesor(I(s, "idprofesor"))}", $"Publicado: {S(m, "fecha")}"),
            "application/pdf", S(m, "nombre_archivo"));
    }

    // ---- class sessions ----
    static IResult Sesiones(HttpContext c, Quien q, JsonObject b)
    {
        var datos = Arr(q.Alumnos.SelectMany(a => DelCurso("sesiones", a).Select(x =>
        {
            var s = Asignatura(I(x, "idasignatura"));
            // "id" is the subject's: the app groups the sessions by it (SesionesDeClase.AsignaturaId).
            return Con(x, new()
            {
                ["id"] = I(s, "id"), ["idalumno"] = I(a, "id"), ["nombre_asignatura"] = S(s, "nombreoficial"), ["fecha"] = F(S(x, "fecha")).ToString("d-M-yyyy", Inv), ["nombre_profesor"] = NombreProfesor(I(s, "idprofesor"))
            });
        })));
        var config = Arr(Cuenta.Niveles(q).Select(n => new JsonObject { ["sdc_nivel"] = n, ["sdc_publicar"] = I(D["configmodulos"], "sesiones_publicar") }));
        return Env(q, new JsonObject { ["datos"] = datos, ["config"] = config, ["secciones"] = null });
    }

    // ---- class plans ----
    static IResult Planes(HttpContext c, Quien q, JsonObject b)
    {
        var alumnos = q.Alumnos.Where(a => I(b, "idalumno") == 0 || I(a, "id") == I(b, "idalumno")).ToList();
        var pedidos = new HashSet<int>();
        try { if (S(b, "idplan") is string s && s != "") foreach (var x in JsonNode.Parse(s).AsArray()) pedidos.Add(ToInt(x)); } catch (Exception) { }
        var datos = Arr(alumnos.Select(a => new JsonObject
        {
            ["planes"] = new JsonArray(new JsonObject
            {
                ["asignaturas"] = Arr(AsignaturasDe(a).Select(s => new JsonObject
                {
                    ["planes"] = Arr(DelCurso("planes", a).Where(p => I(p, "idasignatura") == I(s, "id")).Select(p => Con(p, new()
                    {
                        ["created_at"] = S(p, "desde"), ["updated_at"] = S(p, "desde"), ["idalumno"] = I(a, "id"), ["nombreinterno"] = S(s, "nombreinterno"), ["profesor"] = NombreProfesor(I(s, "idprofesor"))
                    })))
                }))
            })
        }));
        var otra = Arr(alumnos.Select(a => Arr(AsignaturasDe(a).Select(s => new JsonObject
        {
            ["idasig"] = I(s, "id"), ["nombreoficial"] = S(s, "nombreoficial"), ["nombreinterno"] = S(s, "nombreinterno"), ["idprofesor"] = I(s, "idprofesor"),
            ["numero"] = DelCurso("planes", a).Count(p => I(p, "idasignatura") == I(s, "id")), ["nombrecompletoprof"] = NombreProfesor(I(s, "idprofesor"))
        }))));
        var adjuntos = Arr(L("planesadjuntos").Where(x => pedidos.Contains(I(x, "idplan"))).Select(x => new JsonObject
        {
            ["internalfileid"] = I(x, "internalfileid"), ["idplan"] = I(x, "idplan"), ["reftype"] = S(x, "reftype"), ["nombre"] = S(x, "nombre"), ["descripcion"] = S(x, "descripcion"),
            ["url"] = S(x, "url") is string u ? Base(c) + u : "", ["nombreplan"] = S(L("planes").First(p => I(p, "idplan") == I(x, "idplan")), "nombre"), ["publica"] = 1
        }));
        return Env(q, new JsonObject { ["datos"] = datos, ["config"] = Cuenta.ConfigDe(q, "planes_", "plan_", "solo_adjuntos"), ["secciones"] = null, ["otra"] = otra, ["adjuntos"] = adjuntos });
    }

    static IResult AdjuntoPlan(HttpContext c)
    {
        int.TryParse(Q(c, "internalfileid"), out int id);
        var x = L("planesadjuntos").FirstOrDefault(a => I(a, "internalfileid") == id);
        if (x == null) return Results.NotFound();
        var p = L("planes").First(y => I(y, "idplan") == I(x, "idplan"));
        // An internet reference comes as a document holding its link.
        string enlace = S(x, "reftype") == "URL" ? Base(c) + S(x, "url") : "";
        return Results.File(Pdf.Crear(S(Colegio, "nombre"), S(x, "descripcion"), S(p, "nombre"), S(p, "curso"), enlace), "application/pdf", S(x, "nombre"));
    }
}
