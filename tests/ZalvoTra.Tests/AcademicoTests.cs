/*
 * Drives the app's academic screens through scripted phone sessions against one shared
 * school-server fixture, checking what the screens, intents and downloaded files show. Each test
 * opens its own Telefono over the fixture, usually starts with the login script in Ingreso, and
 * hands the whole script to Ejecutar, which returns the run's output. Offline steps check both the
 * connection message and that lists loaded earlier stay visible. EjecutarConEstado runs the host
 * process itself instead, so it can post a forced estado code to the server at the moment the
 * script reaches a wait line.
 */
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace ZalvoTra.Tests
{
    /// <summary>
    /// The academic sections: conduct, attendance, classmates, grades, reports and teachers,
    /// run on the host against the server replacement.
    /// </summary>
    public class AcademicoTests : IClassFixture<ServidorEscuela>
    {
        /// <summary>
        /// Login prefix shared by most tests: it types the credentials, taps buttonIngresar and
        /// then perdatbtncancelar, and the final expect confirms the home screen shows the first
        /// pupil's name before any section is opened.
        /// </summary>
        private const string Ingreso = "type editTextUsuario mperez\ntype editTextContrasena Aromos2026\ntap buttonIngresar\ntap perdatbtncancelar\nexpect Tomás Pérez Soto\n";

        private readonly ServidorEscuela servidor;

        /// <summary>
        /// xUnit creates one ServidorEscuela for the whole class and injects it here, so every test
        /// talks to the same running server.
        /// </summary>
        public AcademicoTests(ServidorEscuela servidor)
        {
            this.servidor = servidor;
        }

        /// <summary>
        /// Walks the conduct tabs and their counts, opens an annotation detail and a punishment
        /// detail, switches to another pupil in the carousel whose list is empty, then goes offline
        /// and refreshes: the connection message appears while the tab counts loaded before stay on
        /// screen.
        /// </summary>
        [Fact]
        public void Conducta_AnotacionesCastigosYDetalle_PorAlumnoYSinRedConservaLosDatos()
        {
            using var telefono = new Telefono(servidor);
            telefono.Ejecutar(Ingreso + @"
tap ""Conducta""
expect #0* ""Positivas | 2"", #1 ""Negativas | 1"", #2 ""Neutras"", #3 ""Suspensiones"", #4 ""Castigos | 1""
expect #0 Cumple con sus tareas | 30 de noviembre, 2026
expect #1 Ayuda a compañeros | 5 de octubre, 2026
item listView 1
expect conductaDetalleProfesor [TextView] ""Prof. Carlos Fuentes""
expect Apoyó a sus compañeros en la guía de álgebra.
back
item tabLayoutConductas 4
item listView 0
expect conductaDetalleOp2 [TextView] ""2""
expect Trabajo formativo en biblioteca
back
item carouselRecyclerView 1
expect #0* ""Positivas"", #1 ""Negativas"", #2 ""Suspensiones"", #3 ""Castigos | 1""
expect No hay anotaciones para mostrar.
item tabLayoutConductas 3
expect #0 Atrasos reiterados
offline on
refresh ref_conducta
expect Sin conexión a internet.
expect #2 ""Suspensiones"", #3 ""Castigos | 1""
");
        }

        /// <summary>
        /// Checks the attendance percentage and a justified absence detail, then a period with no
        /// records (100% and the empty message), the late-arrivals view in the period at index 2,
        /// and the missed class hours of the second pupil in the carousel.
        /// </summary>
        [Fact]
        public void Asistencia_DiariaPorHoraYAtrasos_ConPeriodoVacio()
        {
            using var telefono = new Telefono(servidor);
            telefono.Ejecutar(Ingreso + @"
tap ""Asistencia""
expect porcAsistenciaLabel [TextView] ""99.0% de asistencia""
expect #1 12 de agosto, 2026
item tablaDatos 1
expect Certificado médico
expect Resfrío
back
item rvPeriodos 1
expect porcAsistenciaLabel [TextView] ""100.0% de asistencia""
expect No hay información para mostrar.
item rvPeriodos 2
tap btnAtrasos
expect itemDesplegarLabel [TextView] ""Atrasos""
item tablaDatos 0
expect detalle_atraso_despliegue_intersesion_Label [TextView] ""Sí""
expect Después del recreo
back
item carouselRecyclerView 1
expect nitemsDesplegarLabel [TextView] ""2""
expect itemDesplegarLabel [TextView] ""Clases perdidas""
expect #1 15 de septiembre, 2026 | 1
item tablaDatos 0
expect detalle_inasistenciahoradetalle_despliegue_asignatura_Label [TextView] ""Matemática""
expect Caída en recreo
");
        }

        /// <summary>
        /// Logs in as a different user whose attendance is shown as accumulated hours per subject;
        /// each subject row reports the selected period's hours next to the year's hours, checked
        /// first in the default period and then in the period at index 2.
        /// </summary>
        [Fact]
        public void Asistencia_HorasAcumuladas_PorAsignaturaDelAnioYDelPeriodo()
        {
            using var telefono = new Telefono(servidor);
            telefono.Ejecutar(@"
type editTextUsuario csilva
type editTextContrasena Silva2026
tap buttonIngresar
tap perdatbtncancelar
tap ""Asistencia""
expect itemDesplegarLabel [TextView] ""Horas de inasistencia""
expect nitemsDesplegarLabel [TextView] ""3""
expect #3 Ciencias
item tablaDatos 1
expect despliegue_asignatura_Label [TextView] ""Matemática""
expect despliegue_periodo_Label [TextView] ""0""
expect despliegue_horas_Label [TextView] ""2""
back
item rvPeriodos 2
item tablaDatos 0
expect despliegue_asignatura_Label [TextView] ""Lenguaje""
expect despliegue_periodo_Label [TextView] ""2""
expect despliegue_horas_Label [TextView] ""1""
");
        }

        /// <summary>
        /// Starts offline so the classmates list is empty, then refreshes online and opens a
        /// classmate: the two address dialog entries, the home phone and the mother's call, e-mail
        /// and add-contact actions are each checked by the intent text they leave in the output.
        /// </summary>
        [Fact]
        public void Companeros_SinRedVacio_DetalleYApoderadosAbrenMapaTelefonoCorreoYContactos()
        {
            using var telefono = new Telefono(servidor);
            telefono.Ejecutar(Ingreso + @"
offline on
tap ""Compañeros""
expect Sin conexión a internet.
expect No hay compañeros para mostrar.
offline off
refresh refresher
expect #0 Valentina Lagos Rivas | 8° Básico A
expect #1 Diego Rojas Muñoz | 8° Básico A
item listView 0
expect cumpleanos [TextView] ""19 de julio""
tap direccion
dialog item 0
expect dat=geo:0,0?q=Irarrázaval 2150 Ñuñoa
tap direccion
dialog item 1
expect dat=uber://?action=setPickup&pickup=my_location&dropoff[latitude]=-33.4543&dropoff[longitude]=-70.5972
tap telefonoLayout
expect dat=tel:+56225556677
tap madreLayout
expect nombre [TextView] ""Andrea Rivas Mella""
tap phone_call_button
expect dat=tel:+56961112233
tap email_email_button
expect android.intent.extra.EMAIL=[andrea.rivas@correo.example]
tap agregar_contacto_button
expect Bundle[{name=Andrea Rivas Mella, phone=+56961112233, email=andrea.rivas@correo.example, postal=Irarrázaval 2150, Ñuñoa}]
back
back
item recyclerview 1
expect #0 Benjamín Torres Mora | 3° Básico B
");
        }

        /// <summary>
        /// Covers the semester average, partial grades, a subject split into sub-subjects, the
        /// acronym view with its maximum, the teacher detail, and finally the spinner entry at
        /// index 2, whose grades are percentages, in both periods.
        /// </summary>
        [Fact]
        public void Calificaciones_PromediosParcialesSubasignaturasSiglasYModos()
        {
            using var telefono = new Telefono(servidor);
            string salida = telefono.Ejecutar(Ingreso + @"
tap ""Calificaciones""
expect textPromedio [TextView] ""Promedio del Segundo Semestre""
expect textPromedioValor [TextView] ""5.9""
expect #3 Ciencias | 6.4
item listCalificaciones 0
expect #0 Parcial 1 | 50% | 6.5
back
item listCalificaciones 3
expect #0 Biología | 50% | 6.1
tap acronimoButtton
expect txtgmax [TextView] ""6.4""
tap btn_Acronimo
item listaCalificaciones 1
expect subasignaturaText [TextView] ""Química""
expect #0 Laboratorio reacciones: 6.6
back
tap profesorLayout
expect nombreProfesor [TextView] ""Paula Herrera Silva""
back
back
item spinner 2
expect #0 Lenguaje | 87%
item tab_layout_periodos 1
expect textPromedio [TextView] ""Promedio del Primer Semestre""
expect textPromedioValor [TextView] ""80%""
");
            // The returned output must not contain the quoted text "Alumno" anywhere in the run.
            Assert.DoesNotContain("\"Alumno\"", salida);
        }

        /// <summary>
        /// Forces estado.codigo 1 on the refresh that follows the loaded grades and expects the app
        /// to drop back to the login screen with the session-expired toast.
        /// </summary>
        [Fact]
        public void Calificaciones_SesionRechazadaPorElServidor_VuelveAlIngreso()
        {
            using var telefono = new Telefono(servidor);
            // The login runs first through Telefono; the rest runs in a separate host process over
            // the same data folder so the forced code can be injected mid-script.
            telefono.Ejecutar(Ingreso);
            string pantalla = EjecutarConEstado(telefono, "tap \"Calificaciones\"\nexpect Ciencias | 6.4\nwait 2000\nrefresh refresher_calificaciones\n", 1);
            Assert.Contains("== Login", pantalla);
            Assert.Contains("toast: \"Tu sesión expiró. Inicia sesión nuevamente.\"", pantalla);
        }

        /// <summary>
        /// The first download is tried offline and must only show the failure toast; online, the
        /// report is saved under the external folder and opened as a PDF.
        /// </summary>
        [Fact]
        public void Informes_SinRedAvisa_ConRedDescargaYAbreElPdf()
        {
            using var telefono = new Telefono(servidor);
            telefono.Ejecutar(Ingreso + @"
tap ""Informes""
expect #0 Informe de notas Primer Semestre | 10 de julio, 2026
expect #1 Informe de desarrollo personal | 10 de julio, 2026
offline on
item listView1 0
expect toast: ""No fue posible descargar el informe.""
offline off
item listView1 0
expect informes/1001.151/Informe%20de%20notas%20Primer%20Semestre.pdf typ=application/pdf
");
            // Pdf.Crear writes Latin-1 text with each line as a parenthesised string, so reading
            // the file as Latin-1 lets the assertions match a whole line including its
            // parentheses.
            string pdf = File.ReadAllText(Path.Combine(telefono.Datos, "external/Schoolnet/informes/1001.151/Informe de notas Primer Semestre.pdf"), Encoding.Latin1);
            Assert.Contains("(Alumno: Tomás Pérez Soto - 8° Básico A)", pdf);
            Assert.Contains("(Matemática: 4.8)", pdf);
        }

        /// <summary>
        /// After the list loads, going offline and refreshing keeps the teachers shown; the fourth
        /// teacher's detail then still lists the schedule entries and its e-mail row opens a mailto
        /// intent.
        /// </summary>
        [Fact]
        public void Profesores_DetalleConHorarioYCorreo_SinRedConservaLaLista()
        {
            using var telefono = new Telefono(servidor);
            telefono.Ejecutar(Ingreso + @"
tap ""Profesores""
expect #0 Jorge Castro Vera | Historia, geografía y ciencias sociales
item geeksTopicList 1
expect #1 Paula Herrera Silva | Lenguaje y comunicación
item geeksTopicList 0
offline on
refresh refresher
expect Sin conexión a internet.
expect #3 Ana Muñoz Reyes | Lenguaje y literatura
item listView 3
expect #0 Lunes 08:00 - 08:45 Lenguaje y Literatura
expect #1 Lunes 08:45 - 09:30 Lenguaje y Literatura
tap emailLayout
expect dat=mailto:ana.munoz@losaromos.example
");
        }

        /// <summary>Runs the actions on the host; when they reach "wait", the server's next v2 answer for mperez carries that estado.codigo.</summary>
        private string EjecutarConEstado(Telefono telefono, string acciones, int codigo)
        {
            // The script is written into the phone's data folder and passed to the host as its
            // last argument.
            string guion = Path.Combine(telefono.Datos, "guion.txt");
            File.WriteAllText(guion, acciones);
            // Runs the host directly instead of through Telefono so its output can be read line by
            // line while it is still running.
            using var proceso = Process.Start(ServidorEscuela.Dotnet(ServidorEscuela.Salida("stubs/Android/Host", "ZalvoTra.Host.dll"), "--data", telefono.Datos, "--server", servidor.Url, guion));
            // Standard error is drained in the background so a full error pipe cannot stall the
            // host while standard output is read synchronously.
            var error = proceso.StandardError.ReadToEndAsync();
            var salida = new StringBuilder();
            for (string linea; (linea = proceso.StandardOutput.ReadLine()) != null;)
            {
                salida.AppendLine(linea);
                // The host echoes each action after "> "; at the wait line the forced code is
                // posted, and the server's Env puts it into the next v2 answer for that login and
                // then removes it, so only the first request after the wait sees it.
                if (linea.StartsWith("> wait"))
                    servidor.Post("test/estado", "{\"login\": \"mperez\", \"codigo\": " + codigo + "}");
            }
            proceso.WaitForExit();
            // A non-zero exit fails the test with both outputs as the message.
            Assert.True(proceso.ExitCode == 0, salida + error.Result);
            return salida.ToString();
        }
    }
}
