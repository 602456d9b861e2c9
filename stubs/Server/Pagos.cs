// Stands in for the school's server: payment notices, payments, tax documents, extracurricular enrolment and cart, the payment pages (which never pay) and the test-only payment.
using System.Net;
using System.Text.Json.Nodes;
using static ZalvoTra.Server.Store;

namespace ZalvoTra.Server;

public static class Pagos
{
    const string P = Cuenta.P;

    public static void Map(WebApplication app)
    {
        app.Post(P + "cobranza", Cobranza);
        app.Post(P + "payments/taxdocuments", async c =>
        {
            var b = await Body(c);
            var rf = RelFam(I(b, "idrelacionfamiliar"));
            if (rf == null) return Estado(1);
            return Env(Resolver(1, I(rf, "id")), Arr(Documentos(I(rf, "idfamilia")).Skip(I(b, "offset")).Take(I(b, "limit") > 0 ? I(b, "limit") : int.MaxValue)));
        });
        app.Post(P + "payments/summary", Resumen);
        app.Get("/api/snt/obtieneavisocobranza", AvisoPdf);
        app.Get("/snt/mobile/api/web/webpay/cobranzaAvisosActualiza", PaginaCobranza);
        app.Get(P + "extracurricular/pay", PaginaExtracurricular);
        app.Post("/test/pagar", TestPagar);

        app.Post(P + "getExtracurriculars", Extracurriculares);
        app.Post(P + "extracurricular/addToCart", async c =>
        {
            var b = await Body(c);
            foreach (var u in (b["uuids_activities"] as JsonArray ?? new JsonArray()).Select(x => x.ToString()))
                if (!L("carro").Any(x => S(x, "uuid_parent") == S(b, "uuid_parent") && S(x, "uuid_child") == S(b, "uuid_child") && S(x, "uuid_activity") == u))
                    A("carro").Add(new JsonObject { ["uuid_parent"] = S(b, "uuid_parent"), ["uuid_child"] = S(b, "uuid_child"), ["uuid_activity"] = u });
            return Carro(c, S(b, "uuid_parent"));
        });
        app.Post(P + "extracurricular/deleteCartActivity", async c =>
        {
            var b = await Body(c);
            foreach (var x in L("carro").Where(x => S(x, "uuid_parent") == S(b, "uuid_parent") && S(x, "uuid_activity") == S(b, "uuid_activity")).ToList()) A("carro").Remove(x);
            return Carro(c, S(b, "uuid_parent"));
        });
        app.Post(P + "extracurricular/getCartActivities", async c =>
        {
            var q = Quien(await Body(c), c);
            return q == null ? Estado(1) : Carro(c, S(q.RelFam, "uuid"));
        });
        app.Post(P + "extracurricular/postulateOrEnrollActivities", Postular);
        app.Post(P + "extracurricular/deletePostulatedOrEnrolledActivity", Desinscribir);
    }

    public static string Pesos(double n) => "$" + n.ToString("#,0", Inv).Replace(",", ".");
    static double Pagado(JsonObject aviso) => L("pagos").Where(p => I(p, "idaviso") == I(aviso, "id")).Sum(p => Dbl(p, "montopago"));
    static double Total(JsonObject a) => Dbl(a, "montoneto") + Dbl(a, "intereses") + Dbl(a, "saldoanterior");
    static double Saldo(JsonObject a) => Total(a) - Pagado(a);
    static IEnumerable<JsonObject> Avisos(int familia) => L("avisos").Where(a => I(a, "idfamilia") == familia);

    static JsonObject Cobro(JsonObject a) => new()
    {
        ["id"] = I(a, "id"), ["fechaemision"] = S(a, "fechaemision") + " 00:00:00", ["fechavencimiento"] = S(a, "fechavencimiento") + " 00:00:00",
        ["montoneto"] = Dbl(a, "montoneto").ToString(Inv), ["intereses"] = Dbl(a, "intereses").ToString(Inv), ["saldoanterior"] = Dbl(a, "saldoanterior").ToString(Inv),
        ["montoapagar"] = Saldo(a).ToString(Inv), ["moneda"] = "CLP", ["publica"] = 1, ["llave"] = Md5("aviso" + I(a, "id")), ["detalle"] = S(a, "detalle")
    };
    static JsonObject PagoJson(JsonObject p)
    {
        var aviso = L("avisos").FirstOrDefault(a => I(a, "id") == I(p, "idaviso"));
        double antes = L("pagos").Where(x => I(x, "idaviso") == I(p, "idaviso") && string.CompareOrdinal(S(x, "fechapago"), S(p, "fechapago")) <= 0).Sum(x => Dbl(x, "montopago"));
        return new JsonObject
        {
            ["idpago"] = I(p, "idpago"), ["fechapago"] = S(p, "fechapago") + " 00:00:00", ["montopago"] = Dbl(p, "montopago").ToString(Inv),
            ["saldopago"] = (aviso == null ? 0 : Total(aviso) - antes).ToString(Inv), ["formapago"] = S(p, "formapago")
        };
    }
    static IEnumerable<JsonObject> PagosDe(int familia) => L("pagos").Where(p => Avisos(familia).Any(a => I(a, "id") == I(p, "idaviso"))).OrderByDescending(p => S(p, "fechapago"));
    static IEnumerable<JsonNode> Documentos(int familia) => L("documentostributarios").Where(d => I(d, "idfamilia") == familia).OrderByDescending(d => S(d, "fechaemision")).Select(d => new JsonObject
    {
        ["id"] = I(d, "id"), ["created_at"] = S(d, "fechaemision") + " 00:00:00", ["updated_at"] = null, ["idrelacionfamiliar"] = I(d, "idrelacionfamiliar"), ["folio"] = I(d, "folio"),
        ["tipo"] = S(d, "tipo"), ["fechaemision"] = S(d, "fechaemision") + " 00:00:00", ["monto"] = Dbl(d, "monto").ToString(Inv), ["pagada"] = I(d, "pagada"), ["digital"] = I(d, "digital")
    });

    static async Task<IResult> Cobranza(HttpContext c)
    {
        var q = Quien(await Body(c), c);
        if (q == null) return Estado(1);
        return Env(q, new JsonObject
        {
            ["avisos"] = Arr(Avisos(q.IdFamilia).Where(a => Saldo(a) > 0).Select(a => Cobro(a))),
            ["pagos"] = Arr(PagosDe(q.IdFamilia).Select(p => PagoJson(p))),
            ["secciones"] = null
        });
    }

    static async Task<IResult> Resumen(HttpContext c)
    {
        var b = await Body(c);
        var rf = RelFam(I(b, "idrelacionfamiliar"));
        if (rf == null) return Json(new JsonObject { ["error"] = true });
        int fam = I(rf, "idfamilia");
        var pendientes = Avisos(fam).Where(a => Saldo(a) > 0).ToList();
        return Json(new JsonObject
        {
            ["error"] = false,
            ["contenido"] = new JsonObject
            {
                ["ultimos_pagos"] = Arr(PagosDe(fam).Take(3).Select(p => PagoJson(p))),
                ["avisos_vencidos"] = Arr(pendientes.Where(a => F(S(a, "fechavencimiento")) < Hoy).Select(a => Cobro(a))),
                ["avisos_proximos_a_vencer"] = Arr(pendientes.Where(a => F(S(a, "fechavencimiento")) >= Hoy).Select(a => Cobro(a))),
                ["documentos_tributarios"] = Arr(Documentos(fam).Take(3))
            }
        });
    }

    static IResult AvisoPdf(HttpContext c)
    {
        var a = L("avisos").FirstOrDefault(x => S(x, "id") == Q(c, "idcobro"));
        if (a == null || Q(c, "idintranet") != IdColegio.ToString()) return Results.NotFound();
        var familia = L("alumnos").Where(x => I(x, "idfamilia") == I(a, "idfamilia")).Select(Nombre);
        return Results.File(Pdf.Crear(S(Colegio, "nombre"), $"Aviso de cobranza N° {I(a, "id")}", S(a, "detalle"), "Alumnos: " + string.Join(", ", familia),
            $"Emisión: {S(a, "fechaemision")}   Vencimiento: {S(a, "fechavencimiento")}", $"Monto neto: {Pesos(Dbl(a, "montoneto"))}   Intereses: {Pesos(Dbl(a, "intereses"))}",
            $"Total a pagar: {Pesos(Saldo(a))}"), "application/pdf", $"AC_{I(a, "id")}.pdf");
    }

    static IResult Html(string titulo, IEnumerable<string> filas, string pie) => Results.Content(
        $"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{WebUtility.HtmlEncode(titulo)}</title></head><body><h1>{WebUtility.HtmlEncode(titulo)}</h1><ul>"
        + string.Concat(filas.Select(f => "<li>" + WebUtility.HtmlEncode(f) + "</li>")) + $"</ul><p id=\"estado\">{WebUtility.HtmlEncode(pie)}</p></body></html>", "text/html; charset=utf-8");

    /// <summary>The online payment page of the notices: shows what is owed; paying is the billing service's job, so nothing is paid here.</summary>
    static IResult PaginaCobranza(HttpContext c)
    {
        int.TryParse(Q(c, "tipo"), out int tipo);
        int.TryParse(Q(c, "idpersona"), out int id);
        var q = Resolver(tipo, id);
        if (q == null) return Results.NotFound();
        var avisos = Avisos(q.IdFamilia).Where(a => Saldo(a) > 0).ToList();
        return Html("Pago en línea - " + S(Colegio, "nombre"), avisos.Select(a => $"{S(a, "detalle")}: {Pesos(Saldo(a))} (vence {S(a, "fechavencimiento")})"),
            $"Total pendiente: {Pesos(avisos.Sum(Saldo))}. Estado: impago.");
    }

    static IResult PaginaExtracurricular(HttpContext c)
    {
        var carro = L("carro").Where(x => S(x, "uuid_parent") == Q(c, "uuid_parent")).ToList();
        var filas = carro.Select(x => L("extracurriculares").FirstOrDefault(e => S(e, "uuid") == S(x, "uuid_activity"))).Where(e => e != null).Select(e => $"{S(e, "nombre")}: {Pesos(Dbl(e, "monto"))}");
        return Html("Pago de actividades extracurriculares", filas, $"Total: {Pesos(CostoCarro(carro))}. Estado: impago.");
    }

    /// <summary>
    /// TEST-ONLY: stands in for the billing service confirming a payment. {"idaviso": N} pays what is left of a notice (and issues its tax document);
    /// {"uuid_parent": "..."} pays that guardian's extracurricular cart. The app never calls this.
    /// </summary>
    static async Task<IResult> TestPagar(HttpContext c)
    {
        var b = await Body(c);
        if (b["idaviso"] != null)
        {
            var a = L("avisos").FirstOrDefault(x => I(x, "id") == I(b, "idaviso"));
            if (a == null || Saldo(a) <= 0) return Results.NotFound();
            int id = L("pagos").Select(p => I(p, "idpago")).DefaultIfEmpty(0).Max() + 1;
            double monto = Saldo(a);
            A("pagos").Add(new JsonObject { ["idpago"] = id, ["idaviso"] = I(a, "id"), ["fechapago"] = Dia(Hoy), ["montopago"] = monto, ["formapago"] = S(b, "formapago") ?? "Webpay" });
            var rf = L("relfams").First(r => I(r, "idfamilia") == I(a, "idfamilia") && I(r, "apocuenta") == 1);
            int doc = L("documentostributarios").Select(d => I(d, "id")).DefaultIfEmpty(0).Max() + 1, folio = L("documentostributarios").Select(d => I(d, "folio")).DefaultIfEmpty(10000).Max() + 1;
            A("documentostributarios").Add(new JsonObject
            {
                ["id"] = doc, ["idfamilia"] = I(a, "idfamilia"), ["idrelacionfamiliar"] = I(rf, "id"), ["folio"] = folio, ["tipo"] = "Boleta electrónica", ["fechaemision"] = Dia(Hoy),
                ["monto"] = monto, ["pagada"] = 1, ["digital"] = 1
            });
            return Json(new JsonObject { ["idpago"] = id, ["monto"] = monto });
        }
        var carro = L("carro").Where(x => S(x, "uuid_parent") == S(b, "uuid_parent")).ToList();
        if (carro.Count == 0) return Results.NotFound();
        foreach (var x in carro)
        {
            var ins = Inscripcion(S(x, "uuid_child"), S(x, "uuid_activity"));
            if (ins == null) A("inscripciones").Add(ins = new JsonObject { ["uuid_child"] = S(x, "uuid_child"), ["uuid_activity"] = S(x, "uuid_activity"), ["estado"] = "inscrita" });
            ins["pagada"] = true;
            A("carro").Remove(x);
        }
        return Json(new JsonObject { ["pagadas"] = carro.Count });
    }

    // ---- extracurriculars ----
    static JsonObject Inscripcion(string child, string act) => L("inscripciones").FirstOrDefault(i => S(i, "uuid_child") == child && S(i, "uuid_activity") == act);
    static JsonObject Actividad(string uuid) => L("extracurriculares").FirstOrDefault(e => S(e, "uuid") == uuid);
    static double CostoCarro(List<JsonObject> carro) => carro.Sum(x => Dbl(Actividad(S(x, "uuid_activity")), "monto"));
    static string NivelUuid(JsonObject a) => S(Curso(a), "uuid");

    static JsonArray CarroJson(HttpContext c, string parent)
    {
        var carro = L("carro").Where(x => S(x, "uuid_parent") == parent).ToList();
        double total = CostoCarro(carro);
        return Arr(carro.Select(x =>
        {
            var e = Actividad(S(x, "uuid_activity"));
            var a = AlumnoUuid(S(x, "uuid_child"));
            return new JsonObject
            {
                ["uuid_activity"] = S(e, "uuid"), ["activity_name"] = S(e, "nombre"), ["uuid_parent"] = parent, ["uuid_child"] = S(a, "uuid"), ["child_name"] = a == null ? "" : Nombre(a),
                ["child_picture"] = Convert.ToBase64String(Pdf.Png), ["iso"] = "CLP", ["teacher_name"] = NombreProfesor(I(e, "idprofesor")), ["teacher_name_label"] = "Profesor",
                ["teacher_alias"] = S(Profesor(I(e, "idprofesor")), "nombres"), ["cost"] = Dbl(e, "monto").ToString(Inv), ["formated_cost"] = Pesos(Dbl(e, "monto")),
                ["totalToPay"] = total.ToString(Inv), ["FormatedTotalToPay"] = Pesos(total)
            };
        }));
    }
    static IResult Carro(HttpContext c, string parent) => Json(new JsonObject { ["estado"] = new JsonObject { ["codigo"] = 0 }, ["error"] = false, ["cart_activities"] = CarroJson(c, parent) });

    static async Task<IResult> Extracurriculares(HttpContext c)
    {
        var q = Quien(await Body(c), c);
        if (q == null) return Estado(1);
        string parent = S(q.RelFam, "uuid");
        var acts = q.Alumnos.SelectMany(a => L("extracurriculares").Where(e => (e["niveles"] as JsonArray).Any(n => ToInt(n) == I(a, "nivelnumero"))).Select(e =>
        {
            var ins = Inscripcion(S(a, "uuid"), S(e, "uuid"));
            string seccion = S(ins, "estado") ?? (F(S(e, "cierre")) < DateTime.Now ? "vencida" : "abierta");
            return new JsonObject
            {
                ["uuid_activity"] = S(e, "uuid"), ["nombreExt"] = S(e, "nombre"), ["profesor"] = NombreProfesor(I(e, "idprofesor")), ["monto"] = Pesos(Dbl(e, "monto")),
                ["monto_sin_formato"] = Dbl(e, "monto").ToString(Inv), ["pendiente_pago"] = seccion == "inscrita" && Dbl(e, "monto") > 0 && !Bool(ins, "pagada"), ["moneda"] = "CLP",
                ["horario"] = S(e, "horario"), ["descripcion"] = S(e, "descripcion"), ["lugar"] = S(e, "lugar"), ["cierrePost"] = S(e, "cierre"), ["cupo"] = I(e, "cupo"),
                ["sobrecupo"] = I(e, "sobrecupo"), ["inscritos"] = L("inscripciones").Count(i => S(i, "uuid_activity") == S(e, "uuid") && S(i, "estado") == "inscrita").ToString(),
                ["prioridad"] = S(e, "prioridad"), ["fecha_ini_ext"] = S(e, "inicio") + " 00:00:00", ["fecha_fin_ext"] = S(e, "fin") + " 00:00:00", ["nombre_periodo"] = S(e, "periodo"),
                ["in_the_cart"] = L("carro").Any(x => S(x, "uuid_child") == S(a, "uuid") && S(x, "uuid_activity") == S(e, "uuid")), ["idst_child"] = I(a, "id"),
                ["uuid_child"] = S(a, "uuid"), ["uuid_parent"] = parent, ["uuid_level"] = NivelUuid(a), ["section"] = seccion
            };
        }));
        var cfg = Copy(D["extconfig"]).AsObject();
        return Env(q, new JsonObject { ["actividades"] = Arr(acts), ["cart_activities"] = CarroJson(c, parent), ["school_config"] = cfg });
    }

    /// <summary>Enrols (first come, first served) or puts on the waiting list (other priorities); codes as RespuestaPostulacion reads them.</summary>
    static async Task<IResult> Postular(HttpContext c)
    {
        var b = await Body(c);
        var a = AlumnoUuid(S(b, "uuid_child"));
        int max = I(D["extconfig"], "max_actividades");
        int codigo = 5;
        bool normal = true;
        foreach (var u in (b["uuids_activities"] as JsonArray ?? new JsonArray()).Select(x => x.ToString()))
        {
            var e = Actividad(u);
            if (a == null || e == null) { codigo = 0; break; }
            normal = S(e, "prioridad") == "orden_insc";
            if (Inscripcion(S(a, "uuid"), u) != null) { codigo = 2; break; }
            if (L("inscripciones").Count(i => S(i, "uuid_child") == S(a, "uuid")) >= max) { codigo = 4; break; }
            if (normal && L("inscripciones").Count(i => S(i, "uuid_activity") == u && S(i, "estado") == "inscrita") >= I(e, "cupo") + I(e, "sobrecupo")) { codigo = 3; break; }
            A("inscripciones").Add(new JsonObject { ["uuid_child"] = S(a, "uuid"), ["uuid_activity"] = u, ["estado"] = normal ? "inscrita" : "espera", ["pagada"] = Dbl(e, "monto") == 0 });
            if (Bool(b, "add_to_cart") && normal && Dbl(e, "monto") > 0)
                A("carro").Add(new JsonObject { ["uuid_parent"] = S(b, "uuid_parent"), ["uuid_child"] = S(a, "uuid"), ["uuid_activity"] = u });
        }
        return Json(new JsonObject { ["estado"] = new JsonObject { ["codigo"] = 0 }, ["response_code"] = codigo, ["max_activities"] = max, ["is_normal"] = normal });
    }

    static async Task<IResult> Desinscribir(HttpContext c)
    {
        var b = await Body(c);
        var ins = Inscripcion(S(b, "uuid_child"), S(b, "uuid_activity"));
        if (ins == null || !Bool(D["extconfig"], "permitir_eliminar_ext") || (S(ins, "estado") == "espera") != Bool(b, "is_postulation"))
            return Json(new JsonObject { ["error"] = true, ["transaccionPendiente"] = false, ["ordenCompra"] = "" });
        A("inscripciones").Remove(ins);
        foreach (var x in L("carro").Where(x => S(x, "uuid_child") == S(b, "uuid_child") && S(x, "uuid_activity") == S(b, "uuid_activity")).ToList()) A("carro").Remove(x);
        return Json(new JsonObject { ["error"] = false, ["transaccionPendiente"] = false, ["ordenCompra"] = "" });
    }
}
