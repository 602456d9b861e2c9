/*
 * Contract for session handling: opening a session with credentials, password recovery and change,
 * reading the current or other stored accounts, switching accounts, and closing with a callback.
 * openSession and olvidoButtonAction return ManejadorDeErrores.Accion, and cambiarContrasena runs
 * asynchronously.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace ZalvoTra
{
    public interface ILoginController
    {
        void elegirIdiomaAction();

        ManejadorDeErrores.Accion openSession(string usuario, string contrasena, string token, string localizacion, string deviceToken, bool isEFFM);

        ManejadorDeErrores.Accion olvidoButtonAction(string email, string localizacion, string token);

        Task<int> cambiarContrasena(string login, string old_password, string new_password);

        Usuario getSession();

        void updateDatabase();

        List<Usuario> getOtrasCuentas();

        Usuario getSessionByLogin(string login);

        void closeSession(Action<string> afterCloseSession);

        void cambiarCuenta(Usuario cuentaSeleccionada);

        bool TieneSesionActiva();
    }
}
