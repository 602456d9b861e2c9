using Xunit;

namespace ZalvoTra.Tests
{
    /// <summary>
    /// Starting the app and logging in (A1, A2), run on the host against the server replacement.
    /// </summary>
    public class SesionTests : IClassFixture<ServidorEscuela>
    {
        private readonly ServidorEscuela servidor;

        public SesionTests(ServidorEscuela servidor)
        {
            this.servidor = servidor;
        }

        [Fact]
        public void IniciarSesion_ConUsuarioYContrasena_AbreElInicioYLaSesionSeRestaura()
        {
            using var telefono = new Telefono(servidor);
            string pantalla = telefono.Ejecutar(@"
expect buttonIngresar
type editTextUsuario mperez
tap buttonIngresar
expect Campo obligatorio
type editTextContrasena equivocada
tap buttonIngresar
expect Usuario o contraseña incorrectos.
type editTextContrasena Aromos2026
tap buttonIngresar
expect == ContainerActivity [Home
expect Tomás Pérez Soto | 8° Básico A
expect Sofía Pérez Soto | 3° Básico B
expect ""Calificaciones""
");
            Assert.Contains("Colegio Los Aromos", pantalla);

            string reinicio = telefono.Ejecutar("expect Tomás Pérez Soto\n");
            Assert.DoesNotContain("== Login", reinicio);
        }
    }
}
