/*
 * Drives the app through Telefono scripts of tap, type and expect commands against the shared
 * ServidorEscuela fixture, covering account linking, password and e-mail changes, logout, pushes,
 * the rating prompt and usage statistics. Some tests first post to the fixture's test/estado route
 * to set how the server answers, then run a script that expects the matching screen. Several tests
 * also run a second Telefono with the EF package, so the same account is checked in that app. A
 * few assertions read the phone's data folder or the fixture directly instead of the screen.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace ZalvoTra.Tests
{
    /// <summary>
    /// The account, the session and the background work, run on the host against the server replacement.
    /// </summary>
    public class CuentaTests : IClassFixture<ServidorEscuela>
    {
        /// <summary>
        /// Package id passed to Ejecutar after "--package" to run a script in that app.
        /// </summary>
        private const string EF = "cl.fenbetor.pelrefenfamilia";
        /// <summary>
        /// Class fixture: one server instance serves every test here, so state posted by one test
        /// can still be there for the next.
        /// </summary>
        private readonly ServidorEscuela servidor;

        public CuentaTests(ServidorEscuela servidor)
        {
            this.servidor = servidor;
        }

        /// <summary>Logs in; a guardian's start then asks to confirm e-mail and mobile, which these tests dismiss.</summary>
        private static string Ingresar(string usuario, string contrasena) =>
            $"type editTextUsuario {usuario}\ntype editTextContrasena {contrasena}\ntap buttonIngresar\n" + (usuario == "tperez" ? "" : "tap perdatbtncancelar\n");

        [Fact]
        public void MiCuenta_VinculaOtraCuentaMuestraDispositivosYCambiaDeCuenta()
        {
            using var telefono = new Telefono(servidor);
            // Linking fails first on the missing password, then on a wrong one, and only the right
            // one adds the account to the list; offline, changing account shows the no-connection
            // message.
            telefono.Ejecutar(Ingresar("mperez", "Aromos2026") + @"
tap ""Configuración""
tap ""Mi cuenta""
expect Colegio Los Aromos - tperez
type usuario_unificar lrojas
tap buttonUnificar
expect Ingresa el usuario y la contraseña de la cuenta.
type pass_unificar equivocada
tap buttonUnificar
expect Usuario o contraseña incorrectos.
type pass_unificar Rojas2026
tap buttonUnificar
expect La cuenta quedó vinculada.
expect Colegio Los Aromos - lrojas
tap linearlayoutDispositivosBtn
expect Tablet de María
expect standin StandIn
back
back
menu home
offline on
tap ""Cambiar de cuenta""
expect Sin conexión a internet.
offline off
tap ""Cambiar de cuenta""
dialog item 1
expect Diego Rojas Muñoz | 8° Básico A
");
        }

        [Fact]
        public void CambiarContrasenaYCorreo_DesdeMiCuentaEnSNYDesdeConfiguracionEnEF()
        {
            using var telefono = new Telefono(servidor);
            // Sets a state on the usuario/cambiarcorreo route; the script expects the first e-mail
            // change to fail with the connection message, keep the typed address, and succeed on
            // retry.
            servidor.Post("test/estado", "{\"login\": \"tperez\", \"codigo\": 10, \"ruta\": \"usuario/cambiarcorreo\"}");
            // The password screen checks that both new entries match before it checks the current
            // password; the e-mail change reuses the pass_nueva and validar_pass fields.
            telefono.Ejecutar(Ingresar("tperez", "Tomas2026") + @"
tap ""Configuración""
tap ""Mi cuenta""
tap linearlayoutCambioContrasenaBtn
type pass_actual equivocada
type pass_nueva Nueva2026
type validar_pass Nueva2027
tap buttonClave
expect Las contraseñas ingresadas no coinciden.
type validar_pass Nueva2026
tap buttonClave
expect La contraseña actual no es correcta.
type pass_actual Tomas2026
tap buttonClave
expect Tu contraseña fue actualizada.
tap linearlayoutCambioCorreoBtn
type pass_nueva tomas.nuevo@correo.example
tap buttonClave
expect Completa todos los campos.
type validar_pass tomas.nuevo@correo.example
tap buttonClave
expect No fue posible conectar con el servidor. Intenta nuevamente.
expect validar_pass [EditText] ""tomas.nuevo@correo.example""
tap buttonClave
expect Tu correo fue actualizado.
" + Ingresar("tperez", "Nueva2026") + @"
tap ""Configuración""
tap ""Mi cuenta""
expect tomas.nuevo@correo.example
");

            // Must run after the script above, which left Nueva2026 as the current password; this
            // one puts the old one back through the EF app.
            using var ef = new Telefono(servidor);
            string pantalla = ef.Ejecutar(Ingresar("tperez", "Nueva2026") + @"
tap ""Configuración""
tap linearLayoutCambiarPassword
type pass_actual Nueva2026
type pass_nueva Tomas2026
type validar_pass Tomas2026
tap buttonClave
expect Tu contraseña fue actualizada.
tap linearlayoutCerrarSesionBtn
" + Ingresar("tperez", "Tomas2026") + "expect Tomás Pérez Soto\n", "--package", EF);
            // The EF configuration screen has no Mi cuenta entry.
            Assert.DoesNotContain("Mi cuenta", pantalla);
        }

        [Fact]
        public void CerrarSesion_PorElUsuarioBorraLosArchivosYElServidorLaCierraConSuMensaje()
        {
            using var telefono = new Telefono(servidor);
            telefono.Ejecutar(Ingresar("mperez", "Aromos2026") + @"
tap ""Material docente""
item lvMaterialDocente 1
item listViewMaterialDocenteGuias 0
expect external: Intent { act=android.intent.action.VIEW dat=content://
expect /Schoolnet/md_guias/guia_geometria.pdf typ=application/pdf }
offline on
item listViewMaterialDocenteGuias 0
expect No fue posible descargar la guía.
offline off
back
menu home
tap ""Configuración""
tap ""Cerrar sesión""
expect editTextUsuario [EditText] ""mperez""
" + Ingresar("mperez", "Aromos2026"));
            // Logging out deleted the downloaded guides folder from the phone's external storage.
            Assert.False(Directory.Exists(Path.Combine(telefono.Datos, "external", "Schoolnet", "md_guias")));

            // After this state the next run expects the Login screen with the username kept, and
            // logging in again works.
            servidor.Post("test/estado", "{\"login\": \"mperez\", \"codigo\": 6}");
            telefono.Ejecutar("expect == Login\nexpect editTextUsuario [EditText] \"mperez\"\n" + Ingresar("mperez", "Aromos2026") + "expect Tomás Pérez Soto\n");
            // With this state the app is expected at Login with the new-version message.
            servidor.Post("test/estado", "{\"login\": \"mperez\", \"codigo\": 7}");
            telefono.Ejecutar("expect == Login\nexpect Hay una nueva versión de la aplicación disponible.\n");
        }

        [Fact]
        public void Notificacion_AbreSuPantallaConLaAppAbiertaYCerrada()
        {
            // Sent twice, once with the app open and once after backing out closed it; both times
            // notification 0 must open the communication's text.
            const string com = "push {\"data\":{\"tipo\":\"com\",\"title\":\"Premiación\",\"msj\":\"Los invitamos\",\"idcom\":\"30000000-0000-4000-8000-000000000174\"}}\n";
            using var telefono = new Telefono(servidor);
            telefono.Ejecutar(Ingresar("mperez", "Aromos2026") + @"
push {""data"":{""tipo"":""encuesta""}}
" + com + @"notification 0
expect Los invitamos a la premiación del 18 de diciembre.
back
push {""data"":{""tipo"":""novedades""}}
expect ""SchoolNet Mobile"" Nuevo Evento en la Agenda de Tomás: Prueba de Matemática
expect ""SchoolNet Mobile"" Tiene un nuevo aviso de cobranza por CLP (185000)
back
back
expect the app has closed
" + com + @"notification 0
expect Los invitamos a la premiación del 18 de diciembre.
");

            using var ef = new Telefono(servidor);
            // In the EF app pushes carry only message and uuid, and the notification opens a
            // screen showing that message.
            ef.Ejecutar(Ingresar("mperez", "Aromos2026") + @"
push {""data"":{""message"":""Mañana no hay clases"",""uuid"":""0b000000-0000-4000-8000-000000000901""}}
notification 0
expect mensajeNotificacion [TextView] ""Mañana no hay clases""
back
back
expect the app has closed
push {""data"":{""message"":""Reunión el jueves"",""uuid"":""0b000000-0000-4000-8000-000000000902""}}
notification 0
expect mensajeNotificacion [TextView] ""Reunión el jueves""
", "--package", EF);
        }

        [Fact]
        public void Valoracion_SePideCuandoPasaronDosSemanasDesdeElPrimerUso()
        {
            using var telefono = new Telefono(servidor);
            string primera = telefono.Ejecutar(Ingresar("mperez", "Aromos2026") + "expect Tomás Pérez Soto\n");
            // First start: the rating dialog must not appear yet.
            Assert.DoesNotContain("Califica la aplicación", primera);

            // Three weeks go by: the first use the app recorded moves back.
            string realm = Path.Combine(telefono.Datos, "default.realm");
            string hace3Semanas = ServidorEscuela.Dia.AddDays(-21).ToString("yyyyMMddHHmmss");
            // Replaces the digits stored after DTS_INIT_VALORACION with a yyyyMMddHHmmss stamp 21
            // days before ServidorEscuela.Dia; the braces in ${1} keep the following digits from
            // being read as part of the group number.
            File.WriteAllText(realm, Regex.Replace(File.ReadAllText(realm), "(\"DTS_INIT_VALORACION\",\"Valor_Variable\":\")\\d+", "${1}" + hace3Semanas));

            telefono.Ejecutar(@"
expect -- dialog ""Califica la aplicación""
dialog positive
expect external: Intent { act=android.intent.action.VIEW dat=market://details?id=cl.fenbetor.SchoolNet_Mobile }
");
        }

        [Fact]
        public void Estadisticas_SeEnvianConLasConsultasYSeBorran_SinConexionEsperan()
        {
            using var telefono = new Telefono(servidor);
            // Conducta is opened online and Agenda after going offline, so only the first visit
            // can reach the server.
            telefono.Ejecutar(Ingresar("lrojas", "Rojas2026") + @"
tap ""Conducta""
offline on
menu home
tap ""Agenda""
");
            Assert.Contains("\"Seccion\":\"conducta\"", Enviadas());
            Assert.DoesNotContain("\"Seccion\":\"agenda\"", Enviadas());
            Assert.Equal(new[] { "agenda" }, Locales(telefono));

            // On the next run the waiting Agenda entry is sent and removed from the local table.
            telefono.Ejecutar("expect Diego Rojas Muñoz\n");
            Assert.Contains("\"Seccion\":\"agenda\"", Enviadas());
            Assert.Empty(Locales(telefono));
        }

        private string Enviadas()
        {
            using var http = new System.Net.Http.HttpClient();
            // Everything the fixture received on its statistics route, waited for through Result.
            return http.GetStringAsync(servidor.Url + "test/estadisticas").Result;
        }

        private static string[] Locales(Telefono telefono)
        {
            using var db = new SQLite.SQLiteConnection(Path.Combine(telefono.Datos, "SNMobileSQLite.db3"));
            // Reads the phone's SQLite file directly; home rows are excluded from the check.
            return db.QueryScalars<string>("select Seccion from Estadistica where Seccion <> 'home'").ToArray();
        }
    }
}
