/*
 * Checks the settings section: the legal and information pages, the language switch and the light
 * or dark appearance. Each test scripts a fresh phone against the class fixture's server. Two
 * tests inspect the returned output or a saved preferences file after the script. The appearance
 * test runs a second script on the same phone to check that the choice is still there on a new
 * start.
 */
using System.IO;
using Xunit;

namespace ZalvoTra.Tests
{
    /// <summary>
    /// Policies, terms and "about", the language and the appearance, run on the host against the server replacement.
    /// </summary>
    public class ConfiguracionTests : IClassFixture<ServidorEscuela>
    {
        /// <summary>
        /// Unlike the other classes' login, this one ends by expecting the first child's name, so
        /// every script continues only once home has loaded.
        /// </summary>
        private const string Ingreso = "type editTextUsuario mperez\ntype editTextContrasena Aromos2026\ntap buttonIngresar\ntap perdatbtncancelar\nexpect Tomás Pérez Soto\n";

        private readonly ServidorEscuela servidor;

        public ConfiguracionTests(ServidorEscuela servidor)
        {
            this.servidor = servidor;
        }

        [Fact]
        public void LeerPoliticasCondicionesYAcercaDe()
        {
            using var telefono = new Telefono(servidor);
            // Each legal page is reached from the drawer or from a settings row, and menu home
            // returns after each one. The last expect checks that settings is again the fragment
            // in content_frame.
            telefono.Ejecutar(Ingreso + @"
tap ""Políticas""
expect Política de uso de datos
menu home
tap ""Configuración""
tap linearlayoutCondicionBtn
expect toolbar_title_webViewDetalle [TextView] ""Condiciones de uso""
expect Al usar la aplicación aceptas estas condiciones.
menu home
tap linearlayoutPoliticaBtn
expect == webviewDetallePolitica
menu home
tap linearlayoutAcercaDeBtn
expect Acerca de ZalvoTra
menu home
expect == ContainerActivity [ConfiguracionFragment in content_frame]
");
        }

        [Fact]
        public void CambiarIdioma_EnElIngresoYEnConfiguracion()
        {
            using var telefono = new Telefono(servidor);
            // The language is changed on the sign-in screen before signing in. The typed user name
            // must survive the change, and the sign-in button text is checked in English. The
            // drawer entry is then found by its English title, and choosing item 0 there brings
            // back Spanish notifications and drawer titles.
            string salida = telefono.Ejecutar(@"
type editTextUsuario mperez
tap idiomasLabel
dialog item 6
expect idiomasLabel [TextView] ""English (UK)""
expect editTextUsuario [EditText] ""mperez""
expect buttonIngresar [Button] ""Sign in""
type editTextContrasena Aromos2026
tap buttonIngresar
tap perdatbtncancelar
expect #0 New agenda event for Tomás | Prueba de Matemática
tap ""Settings""
expect idiomasLabel [TextView] ""English (UK)""
tap idiomasLabel
dialog item 0
expect #0 Nuevo evento en la agenda de Tomás | Prueba de Matemática
tap ""Configuración""
expect idiomasLabel [TextView] ""Español (Chile)""
");
            // Relative dates follow the language chosen.
            int cambio = salida.IndexOf("> dialog item 0");
            // The output is split at the echoed "> dialog item 0" action. Relative times printed
            // before it must end in "ago", and those printed after it must start with "hace". If
            // the echo were missing, IndexOf would return -1 and Substring would throw.
            Assert.Matches(@"Prueba de Matemática \| [^|\n]+ ago\n", salida.Substring(0, cambio));
            Assert.Matches(@"Prueba de Matemática \| hace ", salida.Substring(cambio));
        }

        [Fact]
        public void CambiarAspecto_OscuroRecreaLaPantallaYSeConservaAlReiniciar()
        {
            using var telefono = new Telefono(servidor);
            // Choosing the dark tab recreates the screen, yet settings remains in content_frame
            // with the dark tab selected.
            telefono.Ejecutar(Ingreso + @"
tap ""Configuración""
expect #0 ""Claro"", #1 ""Oscuro"", #2* ""Sistema""
item tabs_aspecto 1
expect == ContainerActivity [ConfiguracionFragment in content_frame]
expect #0 ""Claro"", #1* ""Oscuro"", #2 ""Sistema""
");
            // With no login lines, the second run shows that the session survived. The dark tab is
            // still selected when the app starts again, and choosing light then updates the tabs.
            telefono.Ejecutar(@"
expect == ContainerActivity [Home in content_frame]
tap ""Configuración""
expect #0 ""Claro"", #1* ""Oscuro"", #2 ""Sistema""
item tabs_aspecto 0
expect #0* ""Claro"", #1 ""Oscuro"", #2 ""Sistema""
");
            // The stored appearance preference holds the last choice, light, so the change made in
            // the second run reached disk.
            Assert.Contains("claro", File.ReadAllText(Path.Combine(telefono.Datos, "shared_prefs", "datos_aspecto.json")));
        }
    }
}
