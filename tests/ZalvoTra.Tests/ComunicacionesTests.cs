/*
 * Drives the app's communications screens by passing newline-separated command scripts to
 * Telefono.Ejecutar. Each script starts with the shared Ingreso prefix, which fills in the login
 * fields, taps the sign-in button, taps perdatbtncancelar and opens "Comunicaciones". xUnit builds
 * one ServidorEscuela for the whole class and hands it to the constructor, so all four tests use
 * that same server instance. Each test creates its own Telefono in a using declaration, so it is
 * disposed when the test method ends. Files to pick are written under telefono.Datos before the
 * script runs. Two tests also check results afterwards: one reads back a saved attachment, and one
 * matches the returned screen text.
 */
using System.IO;
using Xunit;

namespace ZalvoTra.Tests
{
    /// <summary>
    /// Communications: reading, replying and sending in the cloud edition, reading in the EF edition,
    /// run on the host against the server replacement.
    /// </summary>
    public class ComunicacionesTests : IClassFixture<ServidorEscuela>
    {
        /// <summary>
        /// Every test puts this in front of its own script, so changing these login steps or
        /// credentials changes all four tests. The trailing newline makes the appended script start
        /// on a new line.
        /// </summary>
        private const string Ingreso = "type editTextUsuario mperez\ntype editTextContrasena Aromos2026\ntap buttonIngresar\ntap perdatbtncancelar\ntap \"Comunicaciones\"\n";

        /// <summary>
        /// This is the class-wide fixture instance received from xUnit. The class never creates or
        /// disposes it.
        /// </summary>
        private readonly ServidorEscuela servidor;

        public ComunicacionesTests(ServidorEscuela servidor)
        {
            this.servidor = servidor;
        }

        [Fact]
        public void LeerComunicacion_AbreHiloYAdjunto_QuedaLeidaYSinRedMuestraVacio()
        {
            // The script opens the attachment first and only then turns the network off. With the
            // network off, the refresh is expected to show the empty-list message instead of the
            // threads listed earlier.
            using var telefono = new Telefono(servidor);
            telefono.Ejecutar(Ingreso + @"
expect Ana Muñoz Reyes | No leída | Justificativo inasistencia | 04/12/2026 - 09:10 | Adjuntos: 1
expect Jorge Castro Vera | No leída | Premiación fin de año | 09/12/2026 - 11:00
tap ""Justificativo inasistencia""
expect #0 Ana Muñoz Reyes | 03/12/2026 - 16:20 | <p>Apoderada, favor enviar el justificativo del 5 de noviembre.</p>
expect #1 María Soto Lagos | 04/12/2026 - 09:10 | <p>Profesora, lo envío mañana con Tomás.</p>
tap imgAttachment 0
item ListaAdjuntos 0
expect comunicaciones/formulario_justificativo.pdf typ=application/pdf
back
back
expect Ana Muñoz Reyes | Justificativo inasistencia | 04/12/2026 - 09:10
offline on
refresh refresher
expect No hay comunicaciones para mostrar.
");
        }

        [Fact]
        public void ResponderHilo_SinYConAdjunto_LaRespuestaApareceEnElHilo()
        {
            using var telefono = new Telefono(servidor);
            // The file is created under telefono.Datos before the script runs, because the pick
            // command below names it by this full path.
            string archivo = Path.Combine(telefono.Datos, "autorizacion.txt");
            File.WriteAllText(archivo, "Autorizo la salida de Tomás.");
            telefono.Ejecutar(Ingreso + @"
tap ""Salida pedagógica""
expect #0 Carlos Fuentes Lara | 07/12/2026 - 10:00
tap enviarBtn
expect Escribe un mensaje antes de enviar.
dialog neutral
type mensajeParaEnviarHilo Sí, autorizo la salida.
tap enviarBtn
expect Tu mensaje fue enviado.
dialog neutral
tap ""Salida pedagógica""
expect #1 María Soto Lagos
expect Sí, autorizo la salida.
type mensajeParaEnviarHilo Adjunto la autorización firmada.
tap adjuntoBtn
pick " + archivo + @"
expect #0 autorizacion.txt
tap enviarBtn
expect Tu mensaje fue enviado.
dialog neutral
tap ""Salida pedagógica""
expect Adjunto la autorización firmada.
tap imgAttachment 0
item ListaAdjuntos 0
expect comunicaciones/autorizacion.txt
");
            // After the script, this checks that the copy under external/Schoolnet/comunicaciones
            // holds exactly the text written to autorizacion.txt above.
            Assert.Equal("Autorizo la salida de Tomás.", File.ReadAllText(Path.Combine(telefono.Datos, "external/Schoolnet/comunicaciones/autorizacion.txt")));
        }

        [Fact]
        public void EnviarComunicacionNueva_ADestinatariosConCopiaYAdjunto_ApareceEnLaLista()
        {
            using var telefono = new Telefono(servidor);
            string archivo = Path.Combine(telefono.Datos, "certificado.pdf");
            // The file only needs to exist under the name certificado.pdf for the pick step, so
            // its content is just a PDF header line.
            File.WriteAllText(archivo, "%PDF-1.4\n");
            // The returned screen text is kept for the Assert.Matches below. That pattern leaves
            // the row's date open with .+ because the date comes from the moment of sending.
            string pantalla = telefono.Ejecutar(Ingreso + @"
menu item_enviar
type asuntoInput Certificado médico
type cuerpoComunicacion Envío el certificado de Tomás.
menu menuItemSend
expect Escribe el asunto y el mensaje, y elige al menos un destinatario.
dialog neutral
tap addPara
expect [ ] #1 Carlos Fuentes Lara
dialog item 0
dialog positive
tap btnCopia
tap addCopia
dialog item 1
dialog positive
expect nombreDestinatariosCC [TextView] ""Carlos Fuentes Lara""
menu menuItemAttach
pick " + archivo + @"
expect #0 certificado.pdf
offline on
menu menuItemSend
expect Si sales ahora perderás la comunicación
dialog neutral
expect asuntoInput [EditText] ""Certificado médico""
offline off
menu menuItemSend
expect Tu mensaje fue enviado.
tap footer
expect María Soto Lagos | Certificado médico
tap entradaBtn
dialog item 2
expect anualList [ListView] 1 row
expect María Soto Lagos | Certificado médico
tap entradaBtn
dialog item 1
expect Jorge Castro Vera | No leída | Premiación fin de año
");
            Assert.Matches(@"#0 María Soto Lagos \| Certificado médico \| .+ \| Adjuntos: 1", pantalla);
        }

        [Fact]
        public void LeerComunicacionesEF_OrdenadasPorFecha_ContenidoAdjuntoYSinRed()
        {
            using var telefono = new Telefono(servidor);
            // This is the only test here that passes extra arguments after the script: the
            // "--package" pair.
            telefono.Ejecutar(Ingreso + @"
item rv_carouselPersons 2
expect #0 Paula Herrera | No leída | Lectura de vacaciones | 11/12/2026 - 12:00
expect #1 Paula Herrera | No leída | Cierre del año escolar | 10/12/2026 - 09:00
item rv_carouselPersons 0
expect #4 Ana Muñoz | No leída | Reunión de apoderados | 01/12/2026 - 18:00 | Adjuntos: 1
tap ""Reunión de apoderados""
expect fechaText [TextView] ""01/12/2026 - 18:00""
expect la reunión será el jueves 17 de diciembre a las 19:00.
item listaAdjuntos 0
expect comunicaciones_adjuntos/citacion_reunion.pdf typ=application/pdf
back
expect #4 Ana Muñoz | Reunión de apoderados | 01/12/2026 - 18:00
offline on
refresh swipe_refresh_pelrefen
expect Sin conexión a internet.
", "--package", "cl.fenbetor.pelrefenfamilia");
        }
    }
}
