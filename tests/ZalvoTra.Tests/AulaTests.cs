/*
 * Covers the academic sections by driving the host with scripted taps and expectations, each test
 * on a fresh phone against the class-wide server. Some tests run a second script on the same
 * Telefono; the data folder persists, so that script starts already signed in and often turns
 * offline on to check the messages and saved data the app falls back to. Files the app downloaded
 * are read back as Latin-1 text through Archivo, to confirm that the server's content reached the
 * phone.
 */
using System.IO;
using System.Text;
using Xunit;

namespace ZalvoTra.Tests
{
    /// <summary>
    /// The academic sections: observations, agenda, health, timetable, teaching material, class plans,
    /// class sessions and news, run on the host against the server replacement.
    /// </summary>
    public class AulaTests : IClassFixture<ServidorEscuela>
    {
        /// <summary>
        /// Same guardian login as the other classes; the final tap dismisses the contact-data
        /// screen.
        /// </summary>
        private const string Ingreso = "type editTextUsuario mperez\ntype editTextContrasena Aromos2026\ntap buttonIngresar\ntap perdatbtncancelar\n";

        private readonly ServidorEscuela servidor;

        public AulaTests(ServidorEscuela servidor)
        {
            this.servidor = servidor;
        }

        /// <summary>Un archivo que la app guardó (los PDF del servidor llevan su texto en Latin-1).</summary>
        private static string Archivo(Telefono telefono, string ruta) => File.ReadAllText(Path.Combine(telefono.Datos, "external/Schoolnet", ruta), Encoding.Latin1);

        [Fact]
        public void VerObservaciones_PorPeriodoConDetalleYProfesorJefe_PeriodoFinalVacio()
        {
            using var telefono = new Telefono(servidor);
            // The first period has no observations. The second lists subjects with their averages,
            // and opening a row shows the teacher's text. The carousel's second item belongs to
            // another pupil, so switching to it changes the teacher and average; the test then
            // returns to item 0 before checking the third period.
            telefono.Ejecutar(Ingreso + @"
tap ""Observaciones""
expect No hay observaciones para mostrar.
item observacion_tabLayout_periodos 1
expect #0 Lenguaje (Promedio 6.0) | Profesor: Ana Muñoz Reyes
expect #1 Matemática (Promedio 4.8) | Profesor: Carlos Fuentes Lara
item observacion_list 1
expect texto_observacion [TextView] ""Debe reforzar operatoria con potencias.""
back
tap observacion_btn_verObservacionProfJefe
expect Tomás es un alumno respetuoso y participativo.
back
item carousel_recycler_view 1
expect #0 Lenguaje (Promedio 6.9) | Profesor: Paula Herrera Silva
item carousel_recycler_view 0
item observacion_tabLayout_periodos 2
item observacion_list 1
expect texto_observacion [TextView] ""Subir su promedio de Matemática sobre 5,5.""
");
        }

        [Fact]
        public void VerAgenda_FiltraPorHijoYAgregaAlCalendario_SinRedAvisa()
        {
            using var telefono = new Telefono(servidor);
            // Choosing the third agenda row leaves one event in lista_eventos. The calendar
            // intent's title joins event and subject with " - ", and its description joins the
            // child's name and the event text. After a refresh while offline, the unavailable
            // message appears but the event already loaded stays listed.
            telefono.Ejecutar(Ingreso + @"
tap ""Agenda""
expect #0 16/12/2026 | Prueba de Matemática | Matemática | Tomás
expect #2 17/12/2026 | Entrega de proyecto de lectura | Lenguaje y Comunicación | Sofía
item recycler_view 2
expect lista_eventos [ListView] 1 row
item lista_eventos 0
expect descText [TextView] ""Maqueta del cuento leído.""
tap agregarEventoButton
expect act=android.intent.action.EDIT typ=vnd.android.cursor.item/event } Bundle[{title=Entrega de proyecto de lectura - Lenguaje y Comunicación
expect description=Sofía - Maqueta del cuento leído.
back
offline on
refresh refresher
expect El colegio no está disponible en este momento.
expect #0 17/12/2026 | Entrega de proyecto de lectura
");
        }

        [Fact]
        public void VerSalud_VisitasDelAnioEHistorialConDetalle_HijaSinVisitasAnteriores()
        {
            using var telefono = new Telefono(servidor);
            // The health list shows this year's visits with their treatment, and row 4 opens the
            // measurements screen with the BMI. The history view lists earlier years, where the
            // second child has a single "No registra visitas" row.
            telefono.Ejecutar(Ingreso + @"
tap ""Salud""
expect #1 Dolor de cabeza | 09/09/2026 - Tratamiento: Reposo 20 minutos
expect #2 Torcedura de tobillo | 20/05/2026 - Tratamiento: Hielo y vendaje
item lvSalud 2
expect observacion [TextView] ""Retirado por su madre.""
back
item lvSalud 4
expect imc [TextView] ""19.8""
back
tap historial
expect #1 Dolor de estómago | 07/10/2025 - Tratamiento: Agua de hierbas
item recyclerView 1
expect #0 No registra visitas
");
        }

        [Fact]
        public void VerHorario_BloquesPorDiaYDetalleDeAsignatura_DiaSinClases()
        {
            using var telefono = new Telefono(servidor);
            // Tab index 0 and tab index 1 show different subjects in block 3, and opening a block
            // lists every day that subject meets. For the second pupil, a day with no classes
            // fills its blocks with dashes.
            telefono.Ejecutar(Ingreso + @"
tap ""Horario""
item tabLayoutDiasHorario 1
expect #2 Bloque 3 | Ciencias | Paula Herrera Silva | Laboratorio
item tabLayoutDiasHorario 0
expect #2 Bloque 3 | Matemática | Carlos Fuentes Lara | Sala 12
item lvHorario 2
expect #1 Lunes: | Bloque 3 | Carlos Fuentes Lara | Sala 12
back
item recyclerView 1
expect #1 Bloque 2 | Matemática | Carlos Fuentes Lara | Sala 3
item tabLayoutDiasHorario 1
expect #0 Bloque 1 | - | - | -
");
        }

        [Fact]
        public void VerMaterialDocente_AbreGuiaDocumentoYEnlace_SinRedNoDescarga()
        {
            using var telefono = new Telefono(servidor);
            // The three kinds of material each take a different path. A guide is downloaded and
            // opened as a PDF, a document opens the in-app viewer with the resource URL, and a
            // link leaves the app as a text/html intent.
            telefono.Ejecutar(Ingreso + @"
tap ""Material docente""
expect #1 Matemática | 2 documentos
item lvMaterialDocente 1
item listViewMaterialDocenteGuias 0
expect md_guias/guia_geometria.pdf typ=application/pdf
item listViewMaterialDocenteGuias 1
expect == MaterialDocenteVerDocumento
expect viewer?url=" + servidor.Url + @"recursos/114
back
back
item lvMaterialDocente 0
item listViewMaterialDocenteGuias 0
expect dat=" + servidor.Url + @"recursos/112 typ=text/html
");
            // The saved guide holds the server's title text, so the download wrote real content
            // rather than an empty file.
            Assert.Contains("Guía de ejercicios de geometría", Archivo(telefono, "md_guias/guia_geometria.pdf"));

            // A new run on the same phone starts signed in. Offline, the same guide downloaded
            // earlier reports a download failure instead of opening the file already saved.
            telefono.Ejecutar(@"
offline on
tap ""Material docente""
item lvMaterialDocente 1
item listViewMaterialDocenteGuias 0
expect No fue posible descargar la guía.
");
        }

        [Fact]
        public void VerPlanesDeClase_PlanesConAdjuntos_SiElColegioSoloPublicaAdjuntosSeVenConReferencias()
        {
            using var apoderado = new Telefono(servidor);
            // The guardian sees two units for the second subject. Choosing an attachment from a
            // plan's dialog opens it as a PDF stored under the plan's number.
            string salida = apoderado.Ejecutar(Ingreso + @"
tap ""Planes de clase""
item listview_asignaturas 1
expect #0 Unidad 3: Álgebra
expect #1 Unidad 4: Geometría
item listaPlanes 1
expect #1 Video áreas
dialog item 0
expect planes/131/rubrica_geometria.pdf typ=application/pdf
back
offline on
refresh swipeRefreshMainClassPlains
expect Sin conexión a internet.
");
            // Checks that the quoted text "Alumno" appears nowhere in the guardian's whole run
            // output.
            Assert.DoesNotContain("\"Alumno\"", salida);

            // 8° Básico publica solo adjuntos y referencias; Tomás, alumno, solo tiene ese nivel.
            using var alumno = new Telefono(servidor);
            // The pupil's login has no perdatbtncancelar tap, so no contact-data screen is
            // expected for this account. The same subject opens the references screen directly,
            // not a list of plans.
            alumno.Ejecutar(@"
type editTextUsuario tperez
type editTextContrasena Tomas2026
tap buttonIngresar
tap ""Planes de clase""
item listview_asignaturas 1
expect == PlanDeClaseReferenciasInternetDocumentos
expect #0 rubrica_geometria.pdf
item ListaReferencia 1
expect typ=application/pdf
");
            // A reference with no file of its own is saved as a PDF named after it, and that PDF
            // contains the server resource URL it points to.
            Assert.Contains(servidor.Url + "recursos/132", Archivo(alumno, "planes/132/Video áreas.pdf"));
        }

        [Fact]
        public void VerSesionesDeClase_PorAsignaturaYFecha_SinRedMuestraLasGuardadas()
        {
            using var telefono = new Telefono(servidor);
            // The first run caches the sessions. Offline, switching to the second child and
            // refreshing still lists a subject. Leaving through home and coming back keeps the
            // header on the child chosen while offline.
            telefono.Ejecutar(Ingreso + @"
tap ""Sesiones de clase""
expect #1 2.- Matemática
item fssclistView 1
expect #0 1.- 9-12-2026
expect #1 2.- 2-12-2026
item listView 1
expect SCDTVContenidos [TextView] ""Perímetro de polígonos""
expect SCDTVObservaciones [TextView] ""Traer regla""
back
back
offline on
item recyclerview 1
refresh fssclistViewSwipeRefresher
expect #0 1.- Matemática
menu home
tap ""Inicio""
menu home
tap ""Sesiones de clase""
expect nombreHijo [TextView] ""Sofía - 3° Básico B""
");
        }

        [Fact]
        public void VerNoticias_PaginaDelColegioYArchivo_SinRedAvisa()
        {
            using var telefono = new Telefono(servidor);
            // A direct file link on the server's news pages; the app is expected to download it,
            // not show it in the web view.
            string archivo = servidor.Url + "noticias/301/programa_licenciatura.pdf";
            // Navigating the web view to the PDF saves it as descarga.pdf and opens it. The same
            // navigation offline shows the no-connection message instead.
            telefono.Ejecutar(Ingreso + @"
tap ""Noticias""
expect webViewNoticias [WebView] url=" + servidor.Url + @"noticias
navigate webViewNoticias " + archivo + @"
expect Schoolnet/descarga.pdf typ=application/pdf
offline on
navigate webViewNoticias " + archivo + @"
expect Sin conexión a internet.
");
            // Confirms that the saved download holds the news file's text.
            Assert.Contains("Ceremonia de licenciatura", Archivo(telefono, "descarga.pdf"));
        }
    }
}
