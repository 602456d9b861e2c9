using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;

namespace ZalvoTra.Tests
{
    /// <summary>
    /// The school server's replacement (stubs/Server), started on a free loopback port for one test class.
    /// </summary>
    public sealed class ServidorEscuela : IDisposable
    {
        private readonly Process proceso;

        public string Url { get; }

        public ServidorEscuela()
        {
            var escucha = new TcpListener(IPAddress.Loopback, 0);
            escucha.Start();
            int puerto = ((IPEndPoint)escucha.LocalEndpoint).Port;
            escucha.Stop();
            Url = "http://127.0.0.1:" + puerto + "/";
            proceso = Process.Start(Dotnet(Salida("stubs/Server", "Server.dll"), "--urls", Url.TrimEnd('/')));
            using var http = new System.Net.Http.HttpClient();
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    http.GetAsync(Url + "snt/mobile/api/v2/menu3/").Wait();
                    return;
                }
                catch (Exception)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("El servidor no respondió en " + Url);
        }

        /// <summary>A call of the server's test-only endpoints (e.g. "test/pagar").</summary>
        public string Post(string ruta, string json)
        {
            using var http = new System.Net.Http.HttpClient();
            return http.PostAsync(Url + ruta, new StringContent(json, System.Text.Encoding.UTF8, "application/json")).Result.Content.ReadAsStringAsync().Result;
        }

        public void Dispose()
        {
            try { proceso.Kill(true); } catch (Exception) { }
            proceso.Dispose();
        }

        /// <summary>The built program of another project, beside the tests' own output (also under --artifacts-path).</summary>
        internal static string Salida(string proyecto, string dll)
        {
            string aqui = AppContext.BaseDirectory.TrimEnd('/');
            int artefactos = aqui.IndexOf("/bin/ZalvoTra.Tests/", StringComparison.Ordinal);
            if (artefactos >= 0)
                return Path.Combine(aqui.Replace("/bin/ZalvoTra.Tests/", "/bin/" + Path.GetFileName(proyecto) + "/"), dll);
            string bin = aqui.Substring(aqui.IndexOf("/bin/", StringComparison.Ordinal));
            string raiz = aqui.Substring(0, aqui.IndexOf("/tests/ZalvoTra.Tests/", StringComparison.Ordinal));
            return Path.Combine(raiz + "/" + proyecto + bin, dll);
        }

        /// <summary>The day of data.json: the server and the host run on a clock that starts there when the tests start.</summary>
        internal static readonly DateTime Dia = new DateTime(2026, 12, 14, 12, 0, 0);
        static readonly Stopwatch reloj = Stopwatch.StartNew();

        /// <summary>Debian's libfaketime (package faketime), preloaded without its wrapper, whose semaphores outlive a killed process.</summary>
        static readonly string libfaketime = Directory.GetDirectories("/usr/lib").Select(d => Path.Combine(d, "faketime", "libfaketimeMT.so.1")).FirstOrDefault(File.Exists)
            ?? throw new InvalidOperationException("libfaketimeMT.so.1 no está instalada (paquete faketime)");

        /// <summary>Runs a built program under libfaketime on the data's day (real monotonic time); the test runner keeps the real clock.</summary>
        internal static ProcessStartInfo Dotnet(string dll, params string[] argumentos)
        {
            var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
            info.Environment["LD_PRELOAD"] = libfaketime;
            info.Environment["FAKETIME"] = "@" + (Dia + reloj.Elapsed).ToString("yyyy-MM-dd HH:mm:ss");
            info.Environment["FAKETIME_DONT_FAKE_MONOTONIC"] = "1";
            info.ArgumentList.Add(dll);
            foreach (var a in argumentos)
                info.ArgumentList.Add(a);
            return info;
        }
    }

    /// <summary>
    /// Runs the app on the host program (stubs/Android/Host) with a script of user actions, as a user would.
    /// </summary>
    public sealed class Telefono : IDisposable
    {
        private readonly ServidorEscuela servidor;

        /// <summary>The app's data folder; it survives between runs of the same phone, as an installed app's does.</summary>
        public string Datos { get; } = Path.Combine(Path.GetTempPath(), "zalvotra-" + Guid.NewGuid().ToString("N"));

        public Telefono(ServidorEscuela servidor)
        {
            this.servidor = servidor;
            Directory.CreateDirectory(Datos);
        }

        /// <summary>Starts the app, runs the actions (one per line) and returns what the host printed; fails on a non-zero exit.</summary>
        public string Ejecutar(string acciones, params string[] opciones)
        {
            string guion = Path.Combine(Datos, "guion.txt");
            File.WriteAllText(guion, acciones);
            var argumentos = new System.Collections.Generic.List<string> { "--data", Datos, "--server", servidor.Url };
            argumentos.AddRange(opciones);
            argumentos.Add(guion);
            using var proceso = Process.Start(ServidorEscuela.Dotnet(ServidorEscuela.Salida("stubs/Android/Host", "ZalvoTra.Host.dll"), argumentos.ToArray()));
            var error = proceso.StandardError.ReadToEndAsync();
            string salida = proceso.StandardOutput.ReadToEnd();
            proceso.WaitForExit();
            if (proceso.ExitCode != 0)
                throw new Xunit.Sdk.XunitException("El anfitrión terminó con " + proceso.ExitCode + ":\n" + salida + "\n" + error.Result);
            return salida;
        }

        public void Dispose()
        {
            try { Directory.Delete(Datos, true); } catch (Exception) { }
        }
    }
}
