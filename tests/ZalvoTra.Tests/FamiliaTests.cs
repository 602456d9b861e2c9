/*
 * Covers the family sections: early pick-up requests and authorized people, personal data, the
 * contact-data prompt and benefits. Every test runs scripted actions on its own phone against the
 * server shared by the class. Several tests run more than one script, either on the same phone to
 * see what persisted or on a second phone to see what the server kept. Checks on a part of the
 * output take the text after the last echo of a given action, so earlier screens of the same run
 * cannot satisfy them.
 */
using System;
using System.IO;
using Xunit;

namespace ZalvoTra.Tests
{
    /// <summary>
    /// Early pick-up, personal data, contact data and school benefits, run on the host against the server replacement.
    /// </summary>
    public class FamiliaTests : IClassFixture<ServidorEscuela>
    {
        private readonly ServidorEscuela servidor;
        /// <summary>
        /// Hoy is the date the faked clocks start from, in the same form the requests list prints.
        /// Dia is at noon, so the date holds as long as the suite runs for less than twelve hours.
        /// </summary>
        private static readonly string Hoy = ServidorEscuela.Dia.ToString("yyyy-MM-dd");

        public FamiliaTests(ServidorEscuela servidor)
        {
            this.servidor = servidor;
        }

        /// <summary>
        /// Signs in as the guardian and dismisses the contact-data screen; unlike the settings
        /// login, it does not wait for a child's name.
        /// </summary>
        private const string Ingresar = "type editTextUsuario mperez\ntype editTextContrasena Aromos2026\ntap buttonIngresar\ntap perdatbtncancelar\n";

        [Fact]
        public void RetiroDeAlumnos_MuestraSolicitudesYAutorizadosYFiltraPorEstado()
        {
            using var telefono = new Telefono(servidor);
            // The state filter's item 1 keeps only the approved request and item 3 only the
            // rejected one. recyclerViewSelector 1 switches to the authorized people, where a name
            // search leaves one row; back on the requests tab, a search for a reason keeps one
            // request. The second child has no records.
            telefono.Ejecutar(Ingresar + @"
tap ""Retiro de alumnos""
expect Aprobado | 2026-12-03 | 11:00 | 13:00 | Hora médica | María Soto Lagos | Madre | Control dental | Documento adjunto | certificado_dental.pdf
expect Rechazado | 2026-11-20 | 15:00 | Sin regreso | Actividad deportiva | Rosa Lagos Mena | Abuela | Campeonato de fútbol
tap ""certificado_dental.pdf""
expect Schoolnet/certificado_dental.pdf typ=application/pdf
tap imageView_estado
expect #1 Aprobadas
dialog item 1
expect recyclerViewRetiro [RecyclerView] 1 row
expect Aprobado | 2026-12-03
tap imageView_estado
dialog item 3
expect recyclerViewRetiro [RecyclerView] 1 row
expect Rechazado | 2026-11-20
item recyclerViewSelector 1
expect Pedro Pérez Vidal | Padre | Familiar | Aprobado | 10.111.222-3 | +56933334444
expect Rosa Lagos Mena | Abuela | Otro | Aprobado | 6.543.210-K | +56977778888
type field_buscar Rosa
expect recyclerViewRetiro [RecyclerView] 1 row
expect Rosa Lagos Mena | Abuela
item recyclerViewSelector 0
type field_buscar Control
expect recyclerViewRetiro [RecyclerView] 1 row
expect Control dental
item recyclerViewSelector 0
item carouselRecyclerView 1
expect No hay registros para mostrar.
");
        }

        [Fact]
        public void SolicitudDeRetiro_ValidaSeCreaYSoloLaPendienteSeElimina()
        {
            using var telefono = new Telefono(servidor);
            // The interpolated string puts Hoy into the script. An empty form first shows the
            // required-field toast. The date and time dialogs are accepted with their defaults,
            // and the creation is tried offline, failing, before it succeeds online as a pending
            // request. Deleting row 1 is refused because its time has passed, while the new
            // request at row 0 is deleted after confirming.
            string salida = telefono.Ejecutar(Ingresar + $@"
tap ""Retiro de alumnos""
tap button_salidaAccion
tap button_crearSolicitudCrear
expect toast: ""Campo obligatorio""
tap textView_crearSolicitudFecha
dialog positive
tap textView_crearSolicitudHoraSalida
dialog positive
item spinner_crearSolicitudMotivo 1
type editText_crearSolicitudDescripcion Trámite en el registro civil
offline on
tap button_crearSolicitudCrear
expect No fue posible crear la solicitud de retiro.
offline off
tap button_crearSolicitudCrear
expect Pendiente | {Hoy}
expect Sin regreso | Trámite familiar | María Soto Lagos | Madre | Trámite en el registro civil
tap imageViewEliminar 1
expect No se puede eliminar una solicitud cuya hora ya pasó.
tap imageViewEliminar 0
tap btnEliminarSiDialogLegal
expect Solicitud eliminada.
");
            // Only the output after the final confirmation is checked. It must list no pending
            // request while the approved one remains, so just the new request was removed.
            string fin = salida.Substring(salida.LastIndexOf("> tap btnEliminarSiDialogLegal", StringComparison.Ordinal));
            Assert.DoesNotContain("Pendiente", fin);
            Assert.Contains("Aprobado | 2026-12-03", fin);
        }

        [Fact]
        public void PersonasAutorizadas_AgregaFamiliarYExternoConFotoEditaYQuitaYElServidorLoGuarda()
        {
            using var telefono = new Telefono(servidor);
            // The photo sits in the data folder so the pick line can pass its path to the host
            // picker.
            string foto = Path.Combine(telefono.Datos, "foto.png");
            // Writes the bytes from the base64 literal as the photo file to attach.
            File.WriteAllBytes(foto, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAIAAAAmkwkpAAAAEElEQVR4nGP4z8AARwzEcQCukw/x0F8jngAAAABJRU5ErkJggg=="));
            // Add stays disabled until a family member is chosen, and choosing one fills the RUT.
            // Adding the same member again is refused. An external person is added with the photo
            // and every field, and then edited: editing the family member is refused. Finally the
            // external person is deleted after confirming.
            telefono.Ejecutar(Ingresar + $@"
tap ""Retiro de alumnos""
item carouselRecyclerView 1
item recyclerViewSelector 1
expect No hay registros para mostrar.
tap button_salidaAccion
tap btnAgregarPersonaDialog
expect ""Agregar"" (disabled)
item spinner_retiroFamiliar 0
expect textView_agregarPersonaRut [TextView] ""10.111.222-3""
tap button_agregarPersonaAgregar
expect Pedro Pérez Vidal | Padre | Familiar | Aprobado
tap button_salidaAccion
tap btnAgregarPersonaDialog
item spinner_retiroFamiliar 0
tap button_agregarPersonaAgregar
expect La persona ya está autorizada
tap button_salidaAccion
tap btnAgregarPersonaExternaDialog
tap imageView_agregarPersonaFoto
pick {foto}
type editText_agregarPersonaNombres Carmen
type editText_agregarPersonaPrimerApellido Muñoz
type editText_agregarPersonaSegundoApellido Reyes
type editText_agregarRUT 9.876.543-2
tap textview_agregarFechaNacimiento
dialog positive
type editText_agregarParentesco Vecina
type editText_agregarDireccion Los Aromos 140
type editText_agregarCorreoElectronico carmen.munoz@correo.example
type editText_agregarTelefono 987654321
tap button_agregarPersonaAgregar
expect Carmen Muñoz Reyes | Vecina | Otro | Aprobado | 9.876.543-2 | 987654321 | carmen.munoz@correo.example | Los Aromos 140
tap imageViewEditar 0
expect No se pueden modificar los datos de un familiar.
tap imageViewEditar 1
expect imageView_editarPersonaFoto [ImageView] image 4x4
type editText_editarDireccion Los Aromos 150
tap button_editarPersonaAgregar
expect carmen.munoz@correo.example | Los Aromos 150
tap imageViewEliminar 1
tap btnEliminarDialogSi
");

            // A new run on the same phone reloads the list, so what it shows comes from the
            // server, not from the screen left by the previous run.
            string reinicio = telefono.Ejecutar(@"
tap ""Retiro de alumnos""
item carouselRecyclerView 1
item recyclerViewSelector 1
expect Pedro Pérez Vidal | Padre | Familiar | Aprobado
");
            // The text after the last selector tap must not contain the external person's first
            // name, which confirms that the delete reached the server.
            Assert.DoesNotContain("Carmen", reinicio.Substring(reinicio.LastIndexOf("> item recyclerViewSelector 1", StringComparison.Ordinal)));
        }

        [Fact]
        public void DatosPersonales_ActualizaCamposYListasDeSaludConfirmaComentaYGuardaSinConexion()
        {
            using var telefono = new Telefono(servidor);
            // fab1 opens the action buttons, and sending with nothing changed reports that there
            // are no changes. After editing is enabled, the address, a contact, a vaccine, an
            // allergy, a disease and a treatment are added, and sending needs two dialog
            // confirmations. Sending again right afterwards has nothing new to send.
            telefono.Ejecutar(Ingresar + @"
tap ""Datos personales""
expect Dirección | Los Aromos 123
expect Rosa Lagos | Abuelo(a) | +56977778888
expect ¿Apto para deporte? | No apto para deporte
tap fab1
tap fab2
expect No hay cambios que enviar.
tap cb_dp_enable_edition
type et_dp_text Los Aromos 456
tap ""Agregar contacto de emergencia""
type et_dp_new_contact_name Juan Soto
type et_dp_new_contact_relation Tío
type et_dp_new_contact_phones +56922223333
tap ""Agregar vacuna""
item spinner_dp_nueva_vacuna 1
type et_dp_nueva_vacuna 12
tap ""Agregar alergia""
item spinner_dp_nueva_vacuna 1
type et_dp_nueva_vacuna Penicilina
tap ""Agregar enfermedad""
item spinner_dp_nueva_enfermedad 1
tap ""Agregar tratamiento""
type et_dp_new_treatment Antihistamínico diario
tap fab2
dialog positive
expect Tus datos personales están completos.
dialog positive
expect Dirección | Los Aromos 456 | Editar | Los Aromos 456
tap fab1
tap fab2
expect No hay cambios que enviar.
");

            // Lo enviado vuelve del servidor al abrir la sección otra vez; sin conexión el cambio queda pendiente.
            telefono.Ejecutar($@"
tap ""Datos personales""
expect Dirección | Los Aromos 456
expect Antihistamínico diario | {Hoy}
expect Juan Soto | Tío | +56922223333
expect Penicilina | Medicamento
expect Diabetes
expect Hepatitis B | 12
tap fab1
tap fab3
dialog positive
expect Gracias, tus datos fueron confirmados.
dialog positive
tap fab1
tap fab4
type et_frag_comment_comment El teléfono de la abuela cambió
tap btn_frag_comment_send
expect Tu comentario fue enviado.
dialog positive
offline on
tap ""Agregar contacto de emergencia""
type et_dp_new_contact_name Ana Pérez
type et_dp_new_contact_relation Tía
type et_dp_new_contact_phones +56944445555
tap fab1
tap fab2
dialog positive
expect Tus datos personales están completos.
");

            // A third run on the same phone checks that the contact added while offline is still
            // listed when the section opens again.
            telefono.Ejecutar("tap \"Datos personales\"\nexpect Ana Pérez | Tía | +56944445555\n");
        }

        [Fact]
        public void DatosDeContacto_SePidenAlIniciar_ElCorreoEsObligatorioYElCelularQuedaEnElServidor()
        {
            // This account is taken to the contact-data screen at sign-in, so the login has no
            // cancel tap.
            const string ingreso = "type editTextUsuario csilva\ntype editTextContrasena Silva2026\ntap buttonIngresar\n";
            using var telefono = new Telefono(servidor);
            // The stored e-mail and mobile come prefilled. Clearing the e-mail and sending shows
            // the required-field error on that field. With the e-mail restored and a new mobile
            // entered, sending leads to home.
            telefono.Ejecutar(ingreso + @"
expect persdatempemail [EditText] ""carolina.vega@correo.example""
expect TextCodPaisselector [TextView] "" +56""
expect persdattellab [EditText] ""977778888""
type persdatempemail
tap perdatbtnenviar
expect persdatempemail [EditText] """" error=""Campo obligatorio""
type persdatempemail carolina.vega@correo.example
type persdattellab 944443333
tap perdatbtnenviar
expect == ContainerActivity [Home
");
            // The next start does not ask again; another phone gets the mobile the server kept.
            Assert.DoesNotContain("ActualizarDatosPersonales", telefono.Ejecutar("expect == ContainerActivity [Home\n"));
            // A second phone with a fresh data folder can only learn the new mobile from the
            // server.
            using var otro = new Telefono(servidor);
            otro.Ejecutar(ingreso + "expect persdattellab [EditText] \"944443333\"\n");
        }

        [Fact]
        public void Beneficios_MuestraElCodigoDeCanjeSoloEnSN()
        {
            using var telefono = new Telefono(servidor);
            string salida = telefono.Ejecutar(Ingresar + @"
tap ""Beneficios""
expect Tu código de beneficio
expect Descuento en librería 15% de descuento en textos escolares.
");
            // The redemption code is checked only for its form: a fixed prefix, a hyphen and six
            // uppercase hex digits.
            Assert.Matches("beneficio_codigo \\[TextView\\] \"LIB15-[0-9A-F]{6}\"", salida);

            using var ef = new Telefono(servidor);
            // The extra --package option goes through Ejecutar's opciones, before the script path.
            // With it, the drawer is expected to lack the benefits entry.
            string drawer = ef.Ejecutar(Ingresar + "expect \"Políticas\"\n", "--package", "cl.fenbetor.pelrefenfamilia");
            Assert.DoesNotContain("Beneficios", drawer);
        }
    }
}
