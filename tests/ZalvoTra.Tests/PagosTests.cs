/*
 * Runs payment and extracurricular flows in the app through Telefono scripts against the shared
 * ServidorEscuela fixture. Screens are checked through expect lines, while a downloaded notice PDF
 * and the billing page are read directly. Payments are completed by posting to the fixture's
 * test/pagar route, and a new script then checks that the app shows the result. TokenPago rebuilds
 * the token the app must put in the payment URL.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace ZalvoTra.Tests
{
    /// <summary>
    /// Payments and extracurricular activities, run on the host against the server replacement.
    /// mperez (family 301) reviews notices and enrols; lrojas (family 302) pays, so the tests don't share data.
    /// </summary>
    public class PagosTests : IClassFixture<ServidorEscuela>
    {
        private readonly ServidorEscuela servidor;

        public PagosTests(ServidorEscuela servidor)
        {
            this.servidor = servidor;
        }

        /// <summary>
        /// Each login dismisses the confirmation step and waits for the home screen showing the
        /// child's name.
        /// </summary>
        private const string LoginMperez = "type editTextUsuario mperez\ntype editTextContrasena Aromos2026\ntap buttonIngresar\ntap perdatbtncancelar\nexpect Tomás Pérez Soto\n";
        private const string LoginLrojas = "type editTextUsuario lrojas\ntype editTextContrasena Rojas2026\ntap buttonIngresar\ntap perdatbtncancelar\nexpect Diego Rojas\n";

        [Fact]
        public void Cobranza_IntroduccionResumenAvisosPagosYDocumentos_ElAvisoSeDescargaEnPdf()
        {
            using var telefono = new Telefono(servidor);
            // The onboarding shows on first entry; on returning, the Resumen tab is selected
            // again. Offline, a refresh shows the no-connection message but the loaded list stays.
            telefono.Ejecutar(LoginMperez + @"
tap ""Pagos""
expect Pagos en línea
tap btn_payment_onboarding_next
expect En Resumen verás los avisos vencidos
tap btn_payment_onboarding_skip
expect #0* ""Resumen""
expect Aviso N° 182
expect Nº Pago: 191
expect Boleta electrónica | 10452
item tablayoutCobros 2
expect Nº Pago: 190 | 07/09/2026 - $ 185.000
item tablayoutCobros 3
expect Boleta electrónica | 10441 | 07/09/2026
menu home
tap ""Inicio""
menu home
tap ""Pagos""
expect #0* ""Resumen""
offline on
item tablayoutCobros 1
refresh swipeRefreshCobranzaCobros
expect Sin conexión a internet.
expect Aviso N° 182
offline off
refresh swipeRefreshCobranzaCobros
item rv_payments_main_list 0
expect avisos_de_cobranza/AC_183.pdf typ=application/pdf
");
            // Latin1 maps each byte to one character, so the PDF's binary parts don't break the
            // read; the text is matched as PDF string literals in parentheses.
            string pdf = File.ReadAllText(Path.Combine(telefono.Datos, "external/Schoolnet/avisos_de_cobranza/AC_183.pdf"), Encoding.Latin1);
            Assert.Contains("(Colegiatura diciembre)", pdf);
            Assert.Contains("(Total a pagar: $185.000)", pdf);
        }

        [Fact]
        public void PagoEnLinea_LaPaginaLlevaElTokenYNoPaga_SoloElServicioDeCobroMarcaElAviso()
        {
            using var telefono = new Telefono(servidor);
            // idpersona=502 in the URL matches the persona argument given to TokenPago.
            string fijo = "webpay/cobranzaAvisosActualiza?appversion=4.0.0&os=android&tipo=1&idpersona=502&apocuenta=1&idintranet=1234&tk="
                + TokenPago("12345", "CL", "502") + "&usuario=lrojas&modoOscuro=false&culture=es-CL&permite_pago_parcial=true&user_uuid=e0000000-0000-4000-8000-000000000502";
            string pantalla = telefono.Ejecutar(LoginLrojas + @"
tap ""Pagos""
tap btn_payment_onboarding_skip
item tablayoutCobros 1
expect $ 142.000 (CLP) | Vencimiento: 22/12/2026 | Aviso N° 184
tap btn_pago_linea_main
expect == ECPaymentWebViewActivity
expect url=" + servidor.Url + "snt/mobile/api/web/" + fijo + @"
back
refresh swipeRefreshCobranzaCobros
expect Aviso N° 184
");
            // The web view's own visit: the billing page shows what is owed and pays nothing.
            string url = Regex.Replace(Regex.Match(pantalla, @"url=(\S+tk2=\[[^\]]*\])").Groups[1].Value, @"\s+", "");
            // The URL is cut from the screen dump up to the bracketed tk2 value, stripped of any
            // whitespace and requested directly; the page must show the notice as unpaid.
            using (var http = new System.Net.Http.HttpClient())
                Assert.Contains("Total pendiente: $142.000. Estado: impago.", http.GetStringAsync(url).Result);

            // Marks notice 184 paid on the server; the next run shows no pending charge and the
            // payment in the next tab.
            servidor.Post("test/pagar", "{\"idaviso\": 184}");
            telefono.Ejecutar(@"
tap ""Pagos""
item tablayoutCobros 1
expect No hay cobros para mostrar.
item tablayoutCobros 2
expect - $ 142.000
");
        }

        [Fact]
        public void Extracurriculares_RetirarInscribirYPostular_ElServidorGuardaCadaCambio()
        {
            using var telefono = new Telefono(servidor);
            // Withdraws from Coro, is refused Teatro for lack of places, enrolls in Coro again and
            // applies to Robótica, which uses random selection.
            telefono.Ejecutar(LoginMperez + @"
tap ""Extracurriculares""
item recyclerview 1
expect #0 Coro | MI: 14:00 - 15:00 | Paula Herrera Silva | Inicio | 09/03/2027 | Sin costo
item rv_ext 0
expect Canto coral.
tap botonAccion
expect positive ""Confirmar"" | negative ""Cancelar""
dialog positive
expect Eliminado correctamente
dialog neutral
expect No hay actividades para mostrar.
item tabLayoutExtTabs 1
expect Coro | MI: 14:00 - 15:00 | Paula Herrera Silva | Cierre | 30/06/2027 | Sin costo | Inscribirse
expect Teatro | VI: 14:00 - 15:30 | Paula Herrera Silva | Cierre | 30/06/2027 | Sin costo | Inscribirse
tap btn_ext_action 2
dialog positive
expect ""Teatro"" no tiene cupos disponibles.
dialog neutral
tap btn_ext_action 1
dialog positive
dialog neutral
expect #0* ""Inscritas""
expect Coro | MI: 14:00 - 15:00
item tabLayoutExtTabs 1
item rv_ext 0
expect Selección aleatoria
tap botonAccion
dialog positive
expect Postulación realizada
dialog neutral
expect #2* ""Postulaciones""
expect Robótica | LU: 15:30 - 17:00 | Carlos Fuentes Lara
");
            // A fresh phone gets the same from the server.
            using var otro = new Telefono(servidor);
            // A second phone sees the enrolment and the application, so both were stored on the
            // server.
            otro.Ejecutar(LoginMperez + @"
tap ""Extracurriculares""
item recyclerview 1
expect Coro | MI: 14:00 - 15:00
item tabLayoutExtTabs 2
expect Robótica | LU: 15:30 - 17:00
item tabLayoutExtTabs 3
expect Natación | SA: 09:00 - 10:30 | Jorge Castro Vera | Cierre | 27/11/2026 | $30.000
");
        }

        [Fact]
        public void CarroExtracurricular_QuitarUnaYPagar_VuelveConRecargaYElPagoLaInscribe()
        {
            using var telefono = new Telefono(servidor);
            // The cart holds 25.000 + 18.000 = 43.000; deleting item 1, Ajedrez, leaves 25.000,
            // the totalToPay in the payment URL, and Ajedrez is offered again.
            telefono.Ejecutar(LoginLrojas + @"
tap ""Extracurriculares""
item tabLayoutExtTabs 1
tap btn_ext_action 0
dialog positive
dialog neutral
item tabLayoutExtTabs 1
tap btn_ext_action 1
dialog positive
dialog neutral
expect Fútbol | MA: 16:00 - 17:30, JU: 16:00 - 17:30 | Jorge Castro Vera | Inicio | 09/03/2027 | $25.000 | En el carro
menu menu_pagar
expect #1 Ajedrez | $18.000
expect Total a pagar: $43.000
tap btn_ec_rp_item_delete 1
dialog positive
expect Total a pagar: $25.000
tap botonPagar
expect extracurricular/pay?appversion=4.0.0&os=android&idintranet=1234&uuid_parent=e0000000-0000-4000-8000-000000000502&uuid_child=a0000000-0000-4000-8000-000000001003&totalToPay=25000
back
expect #0 Fútbol | $25.000
back
expect Ajedrez | VI: 15:00 - 16:30 | Ana Muñoz Reyes | Inicio | 09/03/2027 | $18.000 | Agregar al carro
");
            // Paying for this parent enrolls the cart's activity and empties the cart, as the next
            // run expects.
            servidor.Post("test/pagar", "{\"uuid_parent\": \"e0000000-0000-4000-8000-000000000502\"}");
            telefono.Ejecutar(@"
tap ""Extracurriculares""
expect Fútbol | MA: 16:00 - 17:30, JU: 16:00 - 17:30 | Jorge Castro Vera | Inicio | 09/03/2027 | $25.000 | Inscrito
menu menu_pagar
expect Tu carro de compras está vacío.
");
        }

        /// <summary>The online-payment token as the billing service checks it: sha1(sha1(md5(ROL) + CODPAIS) + IDPERSONA), hex.</summary>
        private static string TokenPago(string rol, string pais, string persona)
        {
            // Each stage hashes the lowercase hex text of the previous hash, not its raw bytes, so
            // uppercase hex would give a different token.
            static string Hex(byte[] b) => Convert.ToHexStringLower(b);
            return Hex(SHA1.HashData(Encoding.UTF8.GetBytes(Hex(SHA1.HashData(Encoding.UTF8.GetBytes(Hex(MD5.HashData(Encoding.UTF8.GetBytes(rol))) + pais))) + persona)));
        }
    }
}
