/*
 * Handles account registration, login, logout, profile editing and password reset for users of the
 * employment portal. All actions share login state through one session entry, Session["MiSesion"],
 * holding a MiSesion object. CompruebaDatosLogin or InicioSesion creates it from a stored user,
 * Registro creates it after saving a new account, EditPerfilUsuario updates it, and CerrarSesion
 * clears it. Login and registration use the unit of work created in the constructor and released
 * in Dispose. Profile and password-reset actions open their own unit of work inside a using block.
 */
using System;
using System.Web;
using System.Web.Mvc;
using SYSADEX.PortalEmpleo.Dominio;
using SYSADEX.PortalEmpleo.Dominio.Servicio;
using SYSADEX.PortalEmpleo.Dominio.Servicio.Utiles;
using SYSADEX.PortalEmpleo.Infraestructura.Datos;
using SYSADEX.PortalEmpleo.Infraestructura.Datos.Repositorios;
using SYSADEX.PortalEmpleo.UI.Web.Models.Utiles;
using System.Configuration;

namespace SYSADEX.PortalEmpleo.UI.Web.Controllers
{
    public class UserController : Controller
    {
        /// <summary>
        /// Comes from the connection string named SYSADEXPortalEmpleoConexion; the constructor
        /// fails if that entry is absent from configuration.
        /// </summary>
        private string cadenaConexion;
        /// <summary>
        /// Created once per controller instance, shared by the login and registration actions, and
        /// disposed in Dispose.
        /// </summary>
        private UnidadTrabajo unidadTrabajo;

        public UserController()
        {
            cadenaConexion = ConfigurationManager.ConnectionStrings["SYSADEXPortalEmpleoConexion"].ConnectionString;
            unidadTrabajo = new UnidadTrabajo(cadenaConexion);
        }

        [HttpGet]
        public ActionResult Registro(String tipo)
        {
            // The requested type only reaches the view here; the POST Registro reads the type from
            // the posted hiddenTipoUsuario field.
            ViewBag.TipoUsuario = tipo;
            return View("~/Views/User/ViewRegistroUsuario.cshtml");
        }

        [HttpGet]
        public String PantallaAccesoDatos()
        {
            // Returns the login partial rendered to raw HTML, so the caller receives markup text
            // rather than an ActionResult.
            return this.RenderPartialViewToString("Controles/vucIniciarSesion", null);
        }

        [HttpPost]
        public String CompruebaDatosLogin(String email, String password)
        {
            // Stays "KO" unless a user with this email exists and the password matches its stored
            // hash.
            String respuesta = "KO";
            Usuario usuario = unidadTrabajo.Usuarios.Primer(p => p.Email == email);
            if (usuario != null && Util.CompruebaClave(password, usuario.Clave))
            {
                // Unlike the session built in InicioSesion, this one also keeps the email and
                // stored hash, so a following InicioSesion post can recheck the credentials
                // against the session without a lookup.
                MiSesion miSesion = new MiSesion()
                {
                    Logueado = true,
                    TipoUsuario = TipoUsuarioToString(usuario),
                    UsuarioIdLogueado = usuario.UsuarioId,
                    NombreUsuario = usuario.NombreUsuario,
                    PasswordLoginUsuario = usuario.Clave,
                    EmailLoginUsuario = email
                };
                Session["MiSesion"] = miSesion;
                respuesta = "OK";
            }
            return respuesta;
        }

        [HttpPost]
        public RedirectToRouteResult InicioSesion()
        {
            MiSesion miSesion = null;
            bool inicioSesion = false;
            // Two paths: with an existing session the posted credentials are checked against it;
            // without one the user is looked up by email.
            if (Session["MiSesion"] != null)
            {
                miSesion = Session["MiSesion"] as MiSesion;
                // Both txtEmailLogin and txtContrasenya must be posted, since each is converted
                // with ToString.
                if (miSesion.EmailLoginUsuario == Request["txtEmailLogin"].ToString() && Util.CompruebaClave(Request["txtContrasenya"].ToString(), miSesion.PasswordLoginUsuario))
                {
                    inicioSesion = true;
                }
            }
            else
            {
                string email = Request["txtEmailLogin"].ToString(), contrasenya = Request["txtContrasenya"].ToString();
                Usuario usuario = unidadTrabajo.Usuarios.Primer(p => p.Email == email);
                if (usuario != null && Util.CompruebaClave(contrasenya, usuario.Clave))
                {
                    // This session carries no email or password hash.
                    miSesion = new MiSesion()
                    {
                        Logueado = true,
                        TipoUsuario = TipoUsuarioToString(usuario),
                        UsuarioIdLogueado = usuario.UsuarioId,
                        NombreUsuario = usuario.NombreUsuario
                    };
                    Session["MiSesion"] = miSesion;
                    inicioSesion = true;

                }
            }
            if (inicioSesion == true)
            {
                return RedirectToAction("Index", new { controller = "Home" });
            }
            // A null action result is sent by MVC as an empty response, so a failed login does not
            // redirect.
            return null;
        }

        /// <summary>
        /// Maps the user's runtime subtype to its TipoUsuario constant; a Usuario of any other type
        /// yields an empty string.
        /// </summary>
        private string TipoUsuarioToString(Usuario usuario)
        {
            string tipo = "";
            if (usuario is Candidato)
            {
                tipo = TipoUsuario.Candidato;
            }
            else if (usuario is Empresa)
            {
                tipo = TipoUsuario.Empresa;
            }
            else if (usuario is Administrador)
            {
                tipo = TipoUsuario.Admin;
            }
            return tipo;
        }

        public String OlvidarContrasenya()
        {
            return "Cambio Contraeña";
        }

        [HttpPost]
        public RedirectToRouteResult Registro()
        {
            string tipoUsuario = Request["hiddenTipoUsuario"].ToString();
            string nombreUsuario = Request["txtNombreUsuario"].ToString();
            string mail = Request["txtEmailLogin"].ToString();
            string contrasenya = Request["txtContrasenya"].ToString();
            string confirmaContrasenya = Request["txtConfirmaContraseña"].ToString();
            int iUsuarioId = 0;
            MiSesion sesionActual = Session["MiSesion"] as MiSesion;

            // An existing email writes an alert script and ends the response with Response.End,
            // which aborts the request, so no second account with this email is created.
            Usuario usuario = unidadTrabajo.Usuarios.Primer(p => p.Email == mail);
            if (usuario != null)
            {
                Response.Write("<script type='text/javascript'>alert('Usuario ya existe');</script>");
                Response.End();
            }
            // Hashed once and reused for both the new entity and the new session.
            string hashClave = Util.CalculaHashClave(contrasenya);
            if (tipoUsuario == TipoUsuario.Candidato)
            {
                using (CandidatoServicio servicio = new CandidatoServicio(unidadTrabajo))
                {
                    Candidato can = new Candidato()
                    {
                        Clave = hashClave,
                        Email = mail,
                        NombreUsuario = nombreUsuario,
                    };
                    servicio.Anyadir(can);
                    servicio.GuardarCambios();
                    // The new id is read only after GuardarCambios has run.
                    iUsuarioId = can.UsuarioId;
                }
            }
            else if (tipoUsuario == TipoUsuario.Empresa)
            {
                using (EmpresaServicio servicio = new EmpresaServicio(unidadTrabajo))
                {
                    Empresa emp = new Empresa()
                    {
                        Clave = hashClave,
                        Email = mail,
                        NombreUsuario = nombreUsuario,
                    };
                    servicio.Anyadir(emp);
                    servicio.GuardarCambios();
                    iUsuarioId = emp.UsuarioId;
                }
            }
            else if (tipoUsuario == TipoUsuario.Admin && sesionActual != null && sesionActual.TipoUsuario == TipoUsuario.Admin)
            {
                using (AdministradorServicio servicio = new AdministradorServicio(unidadTrabajo))
                {
                    Administrador adm = new Administrador()
                    {
                        Clave = hashClave,
                        Email = mail,
                        NombreUsuario = nombreUsuario,
                    };
                    servicio.Anyadir(adm);
                    servicio.GuardarCambios();
                    iUsuarioId = adm.UsuarioId;
                }
            }
            // Zero means no branch ran. For example, tipoUsuario "Admin" posted without an admin
            // session leaves the id at 0, so the request redirects home without touching the
            // session.
            if (iUsuarioId == 0)
                return RedirectToAction("Index", new { controller = "Home" });
            // Replaces any existing session, so an admin who registers another admin is then
            // logged in as the new account.
            MiSesion miSesion = new MiSesion()
            {
                Logueado = true,
                TipoUsuario = tipoUsuario,
                UsuarioIdLogueado = iUsuarioId,
                NombreUsuario = nombreUsuario,
                EmailLoginUsuario = mail,
                PasswordLoginUsuario = hashClave
            };
            Session["MiSesion"] = miSesion;
            return RedirectToAction("Index", new { controller = "Home" });
        }

        public RedirectToRouteResult CerrarSesion()
        {
            // Removes every session entry, including MiSesion, which logs the user out.
            Session.Clear();
            return RedirectToAction("Index", new { controller = "Home" });
        }

        [HttpPost]
        public ActionResult EditPerfilUsuario(Usuario usuario)
        {
            Usuario u = null;
            MiSesion miSesion = (Session["MiSesion"] as MiSesion);
            if (miSesion == null)
                return RedirectToAction("Index", new { controller = "Home" });
            using (UnidadTrabajo unidadTrabajo = new UnidadTrabajo(cadenaConexion))
            {
                // The user to edit comes from the session id, not from the posted model.
                u = unidadTrabajo.Usuarios.Primer(p => p.UsuarioId == miSesion.UsuarioIdLogueado);
                if (usuario != null)
                {
                    u.NombreUsuario = usuario.NombreUsuario;
                    if (!String.IsNullOrEmpty(usuario.Clave))
                        u.Clave = Util.CalculaHashClave(usuario.Clave);
                    unidadTrabajo.GrabarCambios();
                    // Keeps the session's display name in step with the saved name.
                    miSesion.NombreUsuario = u.NombreUsuario;
                    Session["MiSesion"] = miSesion;
                }

            }
            // Shows the stored entity. When no model was posted, it appears unchanged.
            return View("~/Views/User/ViewPerfilUsuario.cshtml", u);
        }

        [HttpGet]
        public ActionResult PerfilUsuario()
        {
            Usuario u = new Usuario();
            MiSesion miSesion = (Session["MiSesion"] as MiSesion);
            if (miSesion == null)
                return RedirectToAction("Index", new { controller = "Home" });
            using (UnidadTrabajo unidadTrabajo = new UnidadTrabajo(cadenaConexion))
            {
                // Overwrites the placeholder Usuario created above with the stored user.
                u = unidadTrabajo.Usuarios.Primer(p => p.UsuarioId == miSesion.UsuarioIdLogueado);
            }
            return View("~/Views/User/ViewPerfilUsuario.cshtml", u);

        }

        [HttpGet]
        public ViewResult OlvidoClave()
        {
            return View("~/Views/User/ViewCambioClaveUsuario.cshtml");
        }

        [HttpPost]
        public String EnviaMail(string email)
        {
            // Returned for an unknown email and for any exception during lookup, mailing or
            // saving.
            string respuesta = "KO";
            using (UnidadTrabajo unidadTrabajo = new UnidadTrabajo(cadenaConexion))
            {
                try
                {
                    Usuario usuario = unidadTrabajo.Usuarios.Primer(p => p.Email == email);
                    if (usuario != null)
                    {
                        // The plain new password is mailed through the {0} placeholder in the
                        // bodyEmailNuevoPassword setting, while only its hash is stored.
                        string nuevaClave = Util.GeneraStringAleatorio();
                        usuario.Clave = Util.CalculaHashClave(nuevaClave);
                        string subject = System.Configuration.ConfigurationManager.AppSettings["emailSubject"];
                        string body = System.Configuration.ConfigurationManager.AppSettings["bodyEmailNuevoPassword"];
                        body = String.Format(body, nuevaClave);
                        System.Net.Mail.MailMessage mail = new System.Net.Mail.MailMessage();
                        mail.To.Add(email);
                        mail.Subject = subject;
                        mail.Body = body;
                        // The parameterless SmtpClient takes its host and credentials from the
                        // application's mail configuration.
                        System.Net.Mail.SmtpClient smtp = new System.Net.Mail.SmtpClient();
                        smtp.Send(mail);
                        // Saving comes after a successful Send, so if mailing throws, the new hash
                        // is never saved and the old password still works.
                        unidadTrabajo.GrabarCambios();
                        respuesta = "OK";
                    }
                }
                catch (Exception)
                {
                    respuesta = "KO";
                }
            }
            return respuesta;
        }

        protected override void Dispose(bool disposing)
        {
            // Only the controller-level unit of work needs disposing here; the per-action ones are
            // disposed by their using blocks.
            if (disposing)
                unidadTrabajo.Dispose();
            base.Dispose(disposing);
        }
    }

}
