/*
 * Drives the app end to end through Telefono, which runs a line-based script of commands such as
 * type, tap, expect, offline, google, menu and show, and returns the screens it printed. The
 * expect lines act as assertions, and a failed one surfaces as an XunitException. Every test in
 * the class talks to one shared ServidorEscuela fixture, so server state set through it is seen by
 * every phone that test creates. Helpers build the login script, cut the last screen out of the
 * output, and look for a drawer section's novelty mark.
 */
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace ZalvoTra.Tests
{
    /// <summary>
    /// Starting the app, logging in, the drawer and Home, run on the host against the server replacement.
    /// </summary>
    public class SesionTests : IClassFixture<ServidorEscuela>
    {
        private readonly ServidorEscuela servidor;

        public SesionTests(ServidorEscuela servidor)
        {
            this.servidor = servidor;
        }

        /// <summary>Logs in; a guardian's start then asks to confirm e-mail and mobile, which these tests dismiss.</summary>
        private static string Ingresar(string usuario, string contrasena) =>
            $"type editTextUsuario {usuario}\ntype editTextContrasena {contrasena}\ntap buttonIngresar\n" + (usuario == "tperez" ? "" : "tap perdatbtncancelar\n");

        /// <summary>The last screen the host printed.</summary>
        private static string Ultima(string salida) => salida.Substring(salida.LastIndexOf("\n== "));

        /// <summary>
        /// Looks for the quoted section title followed by whitespace and widgetNovelty, for example
        /// "Agenda" widgetNovelty.
        /// </summary>
        private static bool ConNovedad(string pantalla, string seccion) => Regex.IsMatch(pantalla, "\"" + seccion + "\"\\s+widgetNovelty");

        [Fact]
        public void IniciarSesion_ConUsuarioYContrasena_AbreElInicioYLaSesionSeRestaura()
        {
            using var telefono = new Telefono(servidor);
            // The script's order matters: an empty password gives the required-field error, and a
            // wrong one gives the credential error. Only the right password reaches Home, after
            // the contact confirmation is dismissed.
            string pantalla = telefono.Ejecutar(@"
expect editTextUsuario [EditText] """" hint=""Usuario""
type editTextUsuario mperez
tap buttonIngresar
expect Campo obligatorio
type editTextContrasena equivocada
tap buttonIngresar
expect Usuario o contraseña incorrectos.
type editTextContrasena Aromos2026
tap buttonIngresar
tap perdatbtncancelar
expect == ContainerActivity [Home
expect Tomás Pérez Soto | 8° Básico A
expect Sofía Pérez Soto | 3° Básico B
expect ""Calificaciones""
");
            Assert.Contains("Colegio Los Aromos", pantalla);

            // A second run on the same Telefono reaches the student list without a login screen,
            // which shows the session was kept in the phone's data.
            string reinicio = telefono.Ejecutar("expect Tomás Pérez Soto\n");
            Assert.DoesNotContain("== Login", reinicio);
        }

        [Fact]
        public void Iniciar_DesdeUnEnlaceYTrasCambiarDeVersion_ActualizaLaBaseYConservaLaSesion()
        {
            using var telefono = new Telefono(servidor);
            telefono.Ejecutar("expect == Login\n" + Ingresar("mperez", "Aromos2026") + "expect Tomás Pérez Soto\n", "--url", "schoolnet://comunicaciones");

            // The stored version is older than the manifest's: the next start upgrades the database.
            string preferencias = Path.Combine(telefono.Datos, "shared_prefs", "Default.json");
            // Replaces whatever version the preferences JSON holds with "0.0.1", so the stored
            // version is older at the next start.
            File.WriteAllText(preferencias, Regex.Replace(File.ReadAllText(preferencias), "\"version\": \"[^\"]*\"", "\"version\": \"0.0.1\""));
            telefono.Ejecutar("expect Sofía Pérez Soto | 3° Básico B\ntap \"Agenda\"\nexpect Prueba de Matemática\n", "--url", "schoolnet://agenda");
            // The upgrade must rewrite the stored version, while the expect lines before this show
            // the session and agenda survived it.
            Assert.DoesNotContain("0.0.1", File.ReadAllText(preferencias));

            // A link of another scheme is not the app's.
            Assert.Throws<Xunit.Sdk.XunitException>(() => telefono.Ejecutar("quit\n", "--url", "https://colegio.example/agenda"));
        }

        [Fact]
        public void IniciarSesion_SinRedYConUsuarioInactivo_SigueEnElIngreso()
        {
            // Gives mperez code 6 on the server, the code ManejadorDeErroresTests maps to
            // msj_usuario_inactivo.
            servidor.Post("test/estado", "{\"login\": \"mperez\", \"codigo\": 6}");
            using var telefono = new Telefono(servidor);
            // The offline attempt gets only the no-connection message. The next online attempt
            // gets the inactive message and stays on Login, and the third one reaches Home.
            telefono.Ejecutar(@"offline on
type editTextUsuario mperez
type editTextContrasena Aromos2026
tap buttonIngresar
expect Sin conexión a internet.
offline off
tap buttonIngresar
expect Tu usuario está inactivo. Contacta al colegio.
expect == Login
tap buttonIngresar
tap perdatbtncancelar
expect Tomás Pérez Soto
");
        }

        [Fact]
        public void IniciarSesionConGoogle_CorreoSinCuentaYCuentaDelColegio()
        {
            using var telefono = new Telefono(servidor);
            // Each google line sets the account the next tap on buttonGoogle uses: an unknown
            // address gives the no-account message, none gives the failure message, and a school
            // account logs in.
            telefono.Ejecutar(@"
google nadie@gmail.com
tap buttonGoogle
expect No hay una cuenta asociada a este correo de Google.
google none
tap buttonGoogle
expect No fue posible iniciar sesión con Google.
google luis.rojas@gmail.com
tap buttonGoogle
tap perdatbtncancelar
expect Diego Rojas Muñoz | 8° Básico A
expect No hay actividades recientes.
");
        }

        [Fact]
        public void RecuperarContrasena_UsuarioVacioDesconocidoConocidoYSinRed()
        {
            using var telefono = new Telefono(servidor);
            // Each tap on textViewOlvidoContrasena is checked against the user field as it stands:
            // empty, unknown, known, then offline.
            telefono.Ejecutar(@"
tap textViewOlvidoContrasena
expect Campo obligatorio
type editTextUsuario nadie@colegio.example
tap textViewOlvidoContrasena
expect No existe un usuario asociado a estos datos.
type editTextUsuario maria.soto@correo.example
tap textViewOlvidoContrasena
expect Te enviamos un correo para recuperar tu contraseña.
offline on
tap textViewOlvidoContrasena
expect No fue posible conectar con el servidor. Intenta nuevamente.
");
        }

        [Fact]
        public void Menu_NovedadVistaEnSNSeGuardaEnElServidorYEnEFNo()
        {
            using var telefonoSN = new Telefono(servidor);
            // For lrojas, the drawer lists Pagos, Nuevo, Retiro de alumnos and Beneficios, and
            // Calificaciones is then opened.
            string pantalla = telefonoSN.Ejecutar(Ingresar("lrojas", "Rojas2026") + @"
expect ""Pagos""
expect ""Nuevo""
expect ""Retiro de alumnos""
expect ""Beneficios""
tap ""Calificaciones""
");
            Assert.True(ConNovedad(pantalla, "Calificaciones") && ConNovedad(pantalla, "Agenda"));

            // Another phone (EF edition) shows the mark cleared; opening Agenda there does not tell the server.
            using var telefonoEF = new Telefono(servidor);
            // The --package option starts the EF edition. It logs in as the same user and opens
            // Agenda.
            pantalla = telefonoEF.Ejecutar(Ingresar("lrojas", "Rojas2026") + "tap \"Agenda\"\n", "--package", "cl.fenbetor.pelrefenfamilia");
            Assert.False(ConNovedad(pantalla, "Calificaciones"));

            // The next sync of the first phone redraws the drawer from the server's marks.
            pantalla = Ultima(telefonoSN.Ejecutar("show\n"));
            // After the sync, the mark on Calificaciones is gone because the first phone opened
            // it, while Agenda keeps its mark since the EF phone's visit was not sent.
            Assert.False(ConNovedad(pantalla, "Calificaciones"));
            Assert.True(ConNovedad(pantalla, "Agenda"));
        }

        [Fact]
        public void Inicio_TarjetasAbrenCalificacionesYAsistenciaDelAlumno_SinRedMuestraLoGuardado()
        {
            using var telefono = new Telefono(servidor);
            // The number after a card button picks which student's card is tapped. The last
            // offline "Inicio" must still show the saved attendance, average and feed.
            telefono.Ejecutar(Ingresar("mperez", "Aromos2026") + @"
expect #0 Nuevo evento en la agenda de Tomás | Prueba de Matemática
expect #2 Nuevo aviso de cobranza | 185000 (CLP)
tap lnlBtnGoToGrades 1
expect listCalificaciones [ListView] 2 rows
expect #0 Lenguaje | 7.0
menu home
tap ""Inicio""
tap lnlBtnGoToAttendance 0
expect muestraAlumnoLabel [TextView] ""Tomás - 8° Básico A""
menu home
offline on
tap ""Inicio""
expect Sofía Pérez Soto | 3° Básico B | Asistencia | 99.5% | Promedio | 6.6
expect #1 Nuevo material docente para Sofía | cuento_semana.pdf
");
        }
    }
}
