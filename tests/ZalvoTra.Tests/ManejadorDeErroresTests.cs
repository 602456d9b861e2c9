/*
 * Checks that ManejadorDeErrores.Instance.ProcesarEstado turns a status object's "codigo" into an
 * action made of an id, a flag saying whether the content is processed, and a message key or text.
 * It also checks that a missing status or code lets the content through.
 */
using Newtonsoft.Json.Linq;
using Xunit;
using ZalvoTra;

namespace ZalvoTra.Tests
{
    public class ManejadorDeErroresTests
    {
        /// <summary>
        /// Each row is a code and its expected action. Rows 2, 12, 0 and 99 expect processing on,
        /// and 99 expects the same action as 0.
        /// </summary>
        [Theory]
        [InlineData(1, 1, false, "msj_error_token")]
        [InlineData(2, 16, true, "")]
        [InlineData(3, 16, false, "")]
        [InlineData(4, 1, false, "msj_schoolnet_desactivado")]
        [InlineData(5, 1, false, "msj_el_colegio_no_publica")]
        [InlineData(6, 1, false, "msj_usuario_inactivo")]
        [InlineData(7, 1, false, "msj_version_activa")]
        [InlineData(9, 1, false, "msj_datos_sesion_incorrectos")]
        [InlineData(10, 2, false, "msj_no_existe_usuario_asociado")]
        [InlineData(11, 2, false, "Error al enviar el e-mail, por favor intente más tarde")]
        [InlineData(12, 12, true, "msj_login_google_ok")]
        [InlineData(13, 13, false, "msj_login_google_fail")]
        [InlineData(14, 14, false, "msj_login_google_vacio")]
        [InlineData(15, 15, false, "msj_login_google_deshabilitado")]
        [InlineData(0, 0, true, "")]
        [InlineData(99, 0, true, "")]
        public void ProcesarEstado_MapsEachServerCodeToItsAction(int codigo, int idAccion, bool procesar, string mensaje)
        {
            // Only "codigo" is set, so each row tests that field alone.
            var accion = ManejadorDeErrores.Instance.ProcesarEstado(new JObject { ["codigo"] = codigo });

            Assert.Equal(idAccion, accion.IdAccion);
            Assert.Equal(procesar, accion.Procesar);
            Assert.Equal(mensaje, accion.Mensaje);
        }

        [Fact]
        public void ProcesarEstado_WithoutEstadoOrCodigo_LetsTheContentThrough()
        {
            // Covers three shapes of a missing code: no status object, an empty one, and a
            // "codigo" key holding JSON null. All three must give action 0 with processing on.
            foreach (var estado in new[] { null, new JObject(), new JObject { ["codigo"] = null } })
            {
                var accion = ManejadorDeErrores.Instance.ProcesarEstado(estado);
                Assert.Equal(0, accion.IdAccion);
                Assert.True(accion.Procesar);
            }
        }
    }
}
