/*
 * Exercises the school activities section, the learning maps and the health survey by running
 * scripted user actions through Telefono against the one server process the class fixture starts.
 * Each test gets its own phone data folder, while every test in the class shares that server. A
 * script begins with the login lines in Ingreso, sometimes followed by SinAsistente to get past
 * the activities wizard. Ejecutar throws when the host exits with a non-zero code, so the scripted
 * checks pass only if the host ends with zero. Afterwards a test may inspect files the app saved,
 * or call the server directly over HTTP.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

namespace ZalvoTra.Tests
{
    /// <summary>
    /// School activities, learning maps and the health survey, run on the host against the server replacement.
    /// </summary>
    public class ActividadesTests : IClassFixture<ServidorEscuela>
    {
        /// <summary>
        /// Signs in as the guardian, then taps perdatbtncancelar to dismiss the contact-data screen
        /// that follows sign-in, so the rest of the script starts from home.
        /// </summary>
        private const string Ingreso = "type editTextUsuario mperez\ntype editTextContrasena Aromos2026\ntap buttonIngresar\ntap perdatbtncancelar\n";
        /// <summary>
        /// Opens the activities section and taps btnWizard once. This skips the wizard that the
        /// first test pages through with item vpWizard 3 before tapping the same button.
        /// </summary>
        private const string SinAsistente = "tap \"Actividades escolares\"\ntap btnWizard\n";

        private readonly ServidorEscuela servidor;

        public ActividadesTests(ServidorEscuela servidor)
        {
            this.servidor = servidor;
        }

        /// <summary>
        /// Returns only the path of a file the app stored under the data folder's external area,
        /// without reading it, so callers choose how to read it.
        /// </summary>
        private static string Archivo(Telefono telefono, string nombre) => Path.Combine(telefono.Datos, "external/Schoolnet", nombre);

        [Fact]
        public void VerActividades_AsistenteListaPorPeriodoYDetalleConCorreccion()
        {
            // Disposing the phone deletes its data folder, so files the app saved here do not leak
            // into the other tests.
            using var telefono = new Telefono(servidor);
            // The wizard comes first, because this phone has never seen it. Choosing the second
            // period and opening its second activity shows a delivery past its deadline, with the
            // prepare button disabled. Tapping the correction opens a PDF, and the home-menu round
            // trip checks that the activities fragment is shown again in content_frame.
            telefono.Ejecutar(Ingreso + @"
tap ""Actividades escolares""
expect Aquí verás las actividades escolares de tus hijos
item vpWizard 3
tap btnWizard
expect #0 Activas 2 Todas 3
expect #1 08 | VIE | Guía de fracciones | Matemática | Guía | Entrega | Entrega: 2027-01-08 18:00:00 | 18:00 | Notificada
expect #3 22 | MAR | Informe de laboratorio | Ciencias Naturales | Tarea | Entrega | Entrega: 2026-12-22 23:59:00 | 23:59
item recyclerViewActividades 1
expect #1 04 | VIE | Poema propio | Lenguaje y Literatura | Tarea | Entrega | Entrega: 2026-12-04 23:59:00 | 23:59 | Aprobada
item expandableListView 1
expect textView_diasRestantes [TextView] ""Fuera de plazo""
expect #0 28 | nov. | Aprobada | Observaciones del alumno | Adjunto mi poema. | Observaciones del profesor | Muy buen uso de metáforas. | poema_tomas.pdf
expect button_prepararEnvioRevision [Button] ""Preparar entrega"" (disabled)
tap imageView_correccion
expect Schoolnet/correccion_poema_tomas.pdf typ=application/pdf
back
item recyclerViewActividades 0
item carroucel 1
expect textView_profesorJefe [TextView] ""Profesor jefe: Paula Herrera Silva""
expect Dibujo del cuento | Lenguaje y Comunicación
menu home
tap ""Mapas de aprendizaje""
menu home
tap ""Actividades escolares""
expect ActividadesEscolaresFragment in content_frame]
");
            // The correction page was stamped on the delivered PDF through the iText replacement.
            Assert.Contains("/Subtype/Image", File.ReadAllText(Archivo(telefono, "correccion_poema_tomas.pdf"), Encoding.Latin1));
        }

        [Fact]
        public void FiltrarActividades_PorAsignaturaYBusqueda_AnioSinActividades()
        {
            using var telefono = new Telefono(servidor);
            // Searching for a word narrows the list to one activity. Typing an empty value and
            // pressing enter clears the search, so the subject filter that follows starts from the
            // full list. Choosing another year in spinner_fecha leaves zero rows and shows the
            // empty-list message.
            telefono.Ejecutar(Ingreso + SinAsistente + @"
type editText_buscar laboratorio
enter editText_buscar
expect expandableListView [ExpandableListView] 2 rows
expect Informe de laboratorio
type editText_buscar
enter editText_buscar
tap abrirFiltros_Actividades
tap cardView_filtros
dialog item 0
expect [ ] #4 Ciencias Naturales
dialog item 2
dialog positive
expect textView_asignatura [TextView] ""Matemática""
tap button_notas_aceptar
expect expandableListView [ExpandableListView] 2 rows
expect Guía de fracciones | Matemática
tap abrirFiltros_Actividades
item spinner_fecha 1
tap button_notas_aceptar
expect No hay actividades para mostrar.
expect expandableListView [ExpandableListView] 0 rows
");
        }

        [Fact]
        public void EnviarActividadARevision_SubeQuitaYEnviaArchivos_ElServidorLosGuarda()
        {
            using var telefono = new Telefono(servidor);
            // Both files sit in the phone's data folder so that the script's pick lines can pass
            // their full paths to the host's file picker.
            string borrador = Path.Combine(telefono.Datos, "borrador.pdf"), informe = Path.Combine(telefono.Datos, "informe_tomas.pdf");
            // The first file is attached and then removed after a confirmation dialog. This checks
            // that removal empties recyclerView_adjuntosRevision before the second file is added.
            File.WriteAllText(borrador, "%PDF-1.4 borrador");
            File.WriteAllText(informe, "%PDF-1.4 informe de Tomás");
            // The send button stays disabled until a file is attached and checkbox_confirmar is
            // ticked. After sending, the activity shows the "Sin revisar" status and the prepare
            // button is disabled again, so a second delivery cannot be started.
            telefono.Ejecutar(Ingreso + SinAsistente + @"
item expandableListView 3
expect #0 pauta_informe.pdf
tap cardve_fragment_actividades_escolares_adjunto
expect Schoolnet/pauta_informe.pdf typ=application/pdf
tap button_prepararEnvioRevision
expect button_enviar [Button] ""Enviar"" (disabled)
tap linearLayout_adjuntarArchivo
pick " + borrador + @"
expect #0 borrador.pdf
tap imageView_eliminarArchivo
dialog positive
expect Archivo eliminado
expect recyclerView_adjuntosRevision [RecyclerView] 0 rows
tap linearLayout_adjuntarArchivo
pick " + informe + @"
type editText_comentario Adjunto el informe.
tap checkbox_confirmar
tap button_enviar
expect Tu entrega fue enviada a revisión.
expect Informe de laboratorio | Ciencias Naturales | Tarea | Entrega | Entrega: 2026-12-22 23:59:00 | 23:59 | Sin revisar
item expandableListView 3
expect | Sin revisar | Observaciones del alumno | Adjunto el informe. | Observaciones del profesor | informe_tomas.pdf
expect button_prepararEnvioRevision [Button] ""Preparar entrega"" (disabled)
tap imageView_descargar
expect Schoolnet/informe_tomas.pdf
");
            // The teacher's file came down, and the pupil's file came back from the server as it was sent.
            Assert.StartsWith("%PDF", File.ReadAllText(Archivo(telefono, "pauta_informe.pdf")));
            // Exact equality, not a prefix check, proves that the downloaded copy holds the same
            // text that was picked and uploaded.
            Assert.Equal("%PDF-1.4 informe de Tomás", File.ReadAllText(Archivo(telefono, "informe_tomas.pdf")));
        }

        [Fact]
        public void VerMapasDeAprendizaje_PorAsignaturaYPeriodoConDetalle_SinRedAvisa()
        {
            using var telefono = new Telefono(servidor);
            // The first period tab is selected at start, and the chosen subject has nothing in
            // that period. The second tab has one unit, whose detail lists each goal with its
            // level. Turning offline on before switching the carousel item makes the refresh fail,
            // and the app shows the update error instead of new data.
            telefono.Ejecutar(Ingreso + @"
tap ""Mapas de aprendizaje""
expect tabLayoutPeriodos [TabLayout] #0* ""Primer Semestre"", #1 ""Segundo Semestre""
tap buttonAsignaturas
expect #1 Matemática
dialog item 1
expect No hay información para mostrar.
item tabLayoutPeriodos 1
expect expandableListViewMapas [ExpandableListView] 1 row
item expandableListViewMapas 0
expect enunciadoText [TextView] ""Geometría""
expect #1     • Usa la fórmula del área del triángulo (L)\nLogrado
expect #2 Calcula el perímetro del círculo (ML)\nMedianamente logrado\nRepasar fórmula
back
offline on
item carouselRecyclerView 1
expect No fue posible actualizar los datos.
");
        }

        [Fact]
        public async Task AbrirEncuestaDeSalud_LaPaginaLlevaElTokenYGuardaLaRespuesta()
        {
            using var telefono = new Telefono(servidor);
            // The expected URL stops right after jwtSSOAccessSection=, so the check passes
            // whatever token value follows, and the full printed output is kept for the next step.
            string pantalla = telefono.Ejecutar(Ingreso + "tap \"Encuesta de salud\"\nexpect webView_Encuesta_Covid [WebView] url=" + servidor.Url + "sn4/encuesta_covid?app=snm&modoOscuro=false&jwtSSOAccessSection=\n");
            // Pulls the whole URL, token included, out of the host output; \S+ stops at the first
            // whitespace. With no match Value is empty, and the GET below fails the test.
            string url = Regex.Match(pantalla, @"url=(\S+jwtSSOAccessSection=\S+)").Groups[1].Value;

            // The page the web view opens answers for the logged-in guardian and keeps what its form sends.
            using var http = new System.Net.Http.HttpClient();
            // The page is fetched without the app, so the answer depends only on the token the web
            // view's URL carried.
            string pagina = await http.GetStringAsync(url);
            Assert.Contains("Encuesta de salud", pagina);
            // The form's action attribute is HTML-decoded because an ampersand in its query string
            // is written as &amp; in the markup.
            string accion = System.Net.WebUtility.HtmlDecode(Regex.Match(pagina, "action=\"([^\"]+)\"").Groups[1].Value);
            (await http.PostAsync(accion, new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("sintomas", "si") }))).EnsureSuccessStatusCode();
            // A second GET of the same URL now reports a last answer, which shows the server
            // stored the posted form under that token.
            Assert.Contains("Última respuesta", await http.GetStringAsync(url));
        }
    }
}
