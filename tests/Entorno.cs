/*
 * Sets up the shared environment the controller tests need: a reset PostgreSQL database, a
 * temporary web folder tree for uploads and a local SMTP server that stores mail on disk.
 * ColeccionPortal makes xUnit build one Entorno for the "Portal" collection and dispose of it at
 * the end, while tests use its static members. Mvc.Preparar hands a controller a ContextoPrueba
 * whose session, request, response and server are the Prueba classes below. MotorVistasPrueba
 * replaces every view engine, so rendering a view writes only its name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Configuration;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Mvc;
using System.Web.Routing;
using Npgsql;
using SYSADEX.PortalEmpleo.Infraestructura.Datos;
using SYSADEX.PortalEmpleo.UI.Web.Models.Utiles;
using Xunit;

namespace SYSADEX.PortalEmpleo.Tests
{
    /// <summary>
    /// Una base de datos de pruebas nueva y el servidor de correo de la aplicación (aiosmtpd) para toda la ejecución
    /// </summary>
    public class Entorno : IDisposable
    {
        /// <summary>
        /// The aiosmtpd process is started in the constructor and killed in Dispose.
        /// </summary>
        private readonly Process servidorCorreo;

        public static string CadenaConexion
        {
            get { return ConfigurationManager.ConnectionStrings["SYSADEXPortalEmpleoConexion"].ConnectionString; }
        }

        /// <summary>
        /// These are static and set by the constructor, so they are valid only once the fixture
        /// exists. The path is unique to each run.
        /// </summary>
        public static string CarpetaWeb { get; private set; }
        public static string CarpetaCorreo { get; private set; }

        public Entorno()
        {
            // Reading the connection string gives the name of the test database to drop.
            var datos = new NpgsqlConnectionStringBuilder(CadenaConexion);
            // The drop must run from the "postgres" maintenance database, since a database cannot
            // be dropped while connected to it. Without pooling, no idle connection is kept
            // afterwards.
            var administracion = new NpgsqlConnectionStringBuilder(CadenaConexion) { Database = "postgres", Pooling = false };
            using (var conexion = new NpgsqlConnection(administracion.ConnectionString))
            using (var comando = new NpgsqlCommand("DROP DATABASE IF EXISTS \"" + datos.Database + "\" WITH (FORCE)", conexion))
            {
                conexion.Open();
                comando.ExecuteNonQuery();
            }

            // The "N" format gives 32 hex digits without dashes, so parallel or repeated runs get
            // separate folders.
            var temporal = Path.Combine(Path.GetTempPath(), "sysadex-pruebas-" + Guid.NewGuid().ToString("N"));
            CarpetaWeb = Path.Combine(temporal, "web");
            CarpetaCorreo = Path.Combine(temporal, "correo");
            // These three folders are where the photo, CV and logo tests expect uploads, through
            // ServidorPrueba.MapPath.
            foreach (var carpeta in new[] { "candidato/fotos", "candidato/CV", "empresa/fotos" })
            {
                Directory.CreateDirectory(Path.Combine(CarpetaWeb, "Content/files", carpeta));
            }

            // Host and port come from the same smtp configuration the application uses to send
            // mail, so mail reaches this server.
            var smtp = ((SmtpSection)ConfigurationManager.GetSection("system.net/mailSettings/smtp")).Network;
            // The Mailbox handler writes each message as a file in a maildir under CarpetaCorreo,
            // which Correos reads.
            servidorCorreo = Process.Start(new ProcessStartInfo("/usr/bin/python3",
                "-m aiosmtpd -n -l " + smtp.Host + ":" + smtp.Port + " -c aiosmtpd.handlers.Mailbox " + CarpetaCorreo) { UseShellExecute = false });
            // Startup waits until the SMTP port accepts a TCP connection, so the first test that
            // sends mail does not fail.
            for (var intento = 0; ; intento++)
            {
                try
                {
                    using (new TcpClient(smtp.Host, smtp.Port)) break;
                }
                catch (SocketException)
                {
                    // Attempts 0 to 100 give 101 tries with 100 sleeps of 100 ms, about 10
                    // seconds, before the last SocketException is rethrown.
                    if (intento == 100) throw;
                    Thread.Sleep(100);
                }
            }

            // ViewEngines.Engines is process-wide, so every controller in the run renders through
            // MotorVistasPrueba.
            ViewEngines.Engines.Clear();
            ViewEngines.Engines.Add(new MotorVistasPrueba());
        }

        public void Dispose()
        {
            if (!servidorCorreo.HasExited) servidorCorreo.Kill();
        }

        /// <summary>
        /// Los correos recibidos, con el cuerpo descodificado
        /// </summary>
        public static List<string> Correos()
        {
            // Maildir keeps unread messages in "new". Before any mail arrives the folder may not
            // exist, which gives an empty list.
            var carpeta = Path.Combine(CarpetaCorreo, "new");
            if (!Directory.Exists(carpeta)) return new List<string>();
            return Directory.GetFiles(carpeta).Select(f =>
            {
                // Line endings are normalized first so the blank line between headers and body can
                // be found as "\n\n".
                var texto = File.ReadAllText(f).Replace("\r\n", "\n");
                var separacion = texto.IndexOf("\n\n", StringComparison.Ordinal);
                // Everything after the first blank line is the body. With "Subject: x\n\naGk=" the
                // headers are "Subject: x" and the body is "aGk=".
                var cuerpo = texto.Substring(separacion + 2).Trim();
                // A message with a base64 transfer-encoding header anywhere in it has its body
                // decoded as UTF-8, so "aGk=" becomes "hi". Other messages keep their body as is.
                return texto.Substring(0, separacion) + "\n\n" +
                    (texto.Contains("Content-Transfer-Encoding: base64") ? Encoding.UTF8.GetString(Convert.FromBase64String(cuerpo)) : cuerpo);
            }).ToList();
        }

        /// <summary>
        /// Each call returns a new UnidadTrabajo on the test database, which callers must dispose.
        /// </summary>
        public static UnidadTrabajo NuevaUnidad()
        {
            return new UnidadTrabajo(CadenaConexion);
        }
    }

    /// <summary>
    /// Binds the name "Portal" used in [Collection] to the Entorno fixture.
    /// </summary>
    [CollectionDefinition("Portal")]
    public class ColeccionPortal : ICollectionFixture<Entorno>
    {
    }

    /// <summary>
    /// Prepara un controlador como lo llama MVC: contexto con sesión, petición, respuesta y servidor de prueba
    /// </summary>
    public static class Mvc
    {
        /// <summary>
        /// Mirrors what MVC sets up before calling an action: a new context per call, the session
        /// stored under "MiSesion" and request data given as name/value pairs, where an odd count
        /// throws. The route's controller value is the type name without "Controller", for example
        /// "Candidato".
        /// </summary>
        public static T Preparar<T>(T controlador, MiSesion sesion = null, params string[] datosPeticion) where T : Controller
        {
            var contexto = new ContextoPrueba();
            // With a null session the key is left unset, so the controller reads null, which is
            // how the anonymous tests work.
            if (sesion != null) contexto.Sesion["MiSesion"] = sesion;
            for (var i = 0; i < datosPeticion.Length; i += 2)
            {
                contexto.Peticion.Datos[datosPeticion[i]] = datosPeticion[i + 1];
            }
            var ruta = new RouteData();
            ruta.Values["controller"] = typeof(T).Name.Replace("Controller", "");
            controlador.ControllerContext = new ControllerContext(contexto, ruta, controlador);
            return controlador;
        }

        public static MiSesion Sesion(Controller controlador)
        {
            // Returns null when nothing, or something other than a MiSesion, is stored under
            // "MiSesion".
            return controlador.Session["MiSesion"] as MiSesion;
        }
    }

    public class ContextoPrueba : HttpContextBase
    {
        /// <summary>
        /// Exposed as concrete types so tests can read what an action did, such as
        /// Respuesta.Redireccion.
        /// </summary>
        public readonly SesionPrueba Sesion = new SesionPrueba();
        public readonly PeticionPrueba Peticion = new PeticionPrueba();
        public readonly RespuestaPrueba Respuesta = new RespuestaPrueba();
        private readonly ServidorPrueba servidor = new ServidorPrueba();
        /// <summary>
        /// Items is backed by a Hashtable, which returns null for a missing key like ASP.NET's
        /// does.
        /// </summary>
        private readonly Hashtable elementos = new Hashtable();

        public override HttpSessionStateBase Session { get { return Sesion; } }
        public override HttpRequestBase Request { get { return Peticion; } }
        public override HttpResponseBase Response { get { return Respuesta; } }
        public override HttpServerUtilityBase Server { get { return servidor; } }
        public override IDictionary Items { get { return elementos; } }
    }

    public class SesionPrueba : HttpSessionStateBase
    {
        private readonly Dictionary<string, object> valores = new Dictionary<string, object>();

        public override object this[string name]
        {
            // A missing key gives null instead of throwing, matching ASP.NET session behaviour.
            // Keys are case-sensitive.
            get { object valor; return valores.TryGetValue(name, out valor) ? valor : null; }
            set { valores[name] = value; }
        }

        public override void Clear()
        {
            valores.Clear();
        }
    }

    public class PeticionPrueba : HttpRequestBase
    {
        /// <summary>
        /// Both the request indexer and Form read this one collection, so a field set through
        /// Preparar is seen either way.
        /// </summary>
        public readonly NameValueCollection Datos = new NameValueCollection();

        public override string this[string key] { get { return Datos[key]; } }
        public override NameValueCollection Form { get { return Datos; } }
        /// <summary>
        /// A new empty collection is returned on each read, so query-string values are never
        /// present.
        /// </summary>
        public override NameValueCollection QueryString { get { return new NameValueCollection(); } }
        public override Uri Url { get { return new Uri("http://localhost/"); } }
    }

    public class RespuestaPrueba : HttpResponseBase
    {
        /// <summary>
        /// Only the last URL is kept; it stays null if the action never redirects.
        /// </summary>
        public string Redireccion;
        public string Texto = "";

        public override void Write(string s)
        {
            // Written text accumulates across calls in order.
            Texto += s;
        }

        /// <summary>
        /// Como en ASP.NET, End corta la acción en curso
        /// </summary>
        public override void End()
        {
            // The exception stops the action at the point where it calls End, as ASP.NET ends a
            // request there.
            throw new OperationCanceledException("Response.End");
        }

        public override void Redirect(string url)
        {
            // Only records the URL: execution continues after Redirect, unlike ASP.NET's overload
            // that ends the response.
            Redireccion = url;
        }
    }

    public class ServidorPrueba : HttpServerUtilityBase
    {
        public override string MapPath(string path)
        {
            // Leading '~' and '/' are removed before combining, so "~/Content/files/candidato/CV"
            // maps to CarpetaWeb/Content/files/candidato/CV.
            return Path.Combine(Entorno.CarpetaWeb, path.TrimStart('~', '/'));
        }
    }

    public class FicheroPrueba : HttpPostedFileBase
    {
        private readonly byte[] contenido;
        private readonly string nombre;

        public FicheroPrueba(string nombre, string contenido)
        {
            this.nombre = nombre;
            // Content is stored as UTF-8 bytes: "%PDF" gives 4 bytes and ContentLength 4.
            this.contenido = Encoding.UTF8.GetBytes(contenido);
        }

        public override int ContentLength { get { return contenido.Length; } }
        public override string FileName { get { return nombre; } }

        public override void SaveAs(string filename)
        {
            // Writes the bytes to the given path, replacing any existing file.
            File.WriteAllBytes(filename, contenido);
        }
    }

    /// <summary>
    /// Motor de vistas de prueba: una vista parcial se "renderiza" como su nombre
    /// </summary>
    public class MotorVistasPrueba : IViewEngine
    {
        public ViewEngineResult FindPartialView(ControllerContext controllerContext, string partialViewName, bool useCache)
        {
            // Every partial view name is found, whatever it is, so no view files are needed.
            return new ViewEngineResult(new VistaPrueba(partialViewName), this);
        }

        public ViewEngineResult FindView(ControllerContext controllerContext, string viewName, string masterName, bool useCache)
        {
            return new ViewEngineResult(new VistaPrueba(viewName), this);
        }

        /// <summary>
        /// The views hold no resources, so there is nothing to release.
        /// </summary>
        public void ReleaseView(ControllerContext controllerContext, IView view)
        {
        }

        private class VistaPrueba : IView
        {
            private readonly string nombre;

            public VistaPrueba(string nombre)
            {
                this.nombre = nombre;
            }

            public void Render(ViewContext viewContext, TextWriter writer)
            {
                // Rendering writes only the view name. Actions that render a partial view to a
                // string therefore return that name.
                writer.Write(nombre);
            }
        }
    }
}
