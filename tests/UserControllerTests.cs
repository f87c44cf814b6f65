/*
 * Drives UserController with form values and sessions set up by Mvc.Preparar. It then checks the
 * session the controller leaves, read with Mvc.Sesion, and the saved users, read in separate
 * units. Registration, login, profile edits and password reset are each followed by a real login
 * through CompruebaDatosLogin. E-mails are the user name plus @correo.example, which Cuantos and
 * the login calls rely on.
 */
using System;
using System.Linq;
using System.Web.Mvc;
using SYSADEX.PortalEmpleo.Dominio;
using SYSADEX.PortalEmpleo.UI.Web.Controllers;
using SYSADEX.PortalEmpleo.UI.Web.Models.Utiles;
using Xunit;

namespace SYSADEX.PortalEmpleo.Tests
{
    [Collection("Portal")]
    public class UserControllerTests
    {
        /// <summary>
        /// Posts the registration form: user type, name, an e-mail derived from the name, and the
        /// same password in both password fields.
        /// </summary>
        private static UserController Formulario(string tipo, string nombre, string clave, MiSesion sesion = null)
        {
            return Mvc.Preparar(new UserController(), sesion,
                "hiddenTipoUsuario", tipo, "txtNombreUsuario", nombre, "txtEmailLogin", nombre + "@correo.example",
                "txtContrasenya", clave, "txtConfirmaContraseña", clave);
        }

        /// <summary>
        /// Expects a redirect to Home even when the registration is refused, as in the admin and
        /// unknown-type cases, and returns the controller so its session can be read.
        /// </summary>
        private static UserController Registrar(string tipo, string nombre, string clave, MiSesion sesion = null)
        {
            var controlador = Formulario(tipo, nombre, clave, sesion);
            var redireccion = controlador.Registro();
            Assert.Equal("Home", redireccion.RouteValues["controller"]);
            return controlador;
        }

        /// <summary>
        /// Reads the user in a unit of its own, so the result reflects what the controller saved.
        /// </summary>
        private static Usuario Leer(int id)
        {
            using (var unidad = Entorno.NuevaUnidad())
            {
                return unidad.Usuarios.Primer(u => u.UsuarioId == id);
            }
        }

        [Fact]
        public void Registro_CreaCandidatoOEmpresaYDejaLaSesionIniciada()
        {
            // Registro called with only a type just shows the form and passes that type to the
            // view.
            Assert.Equal("C", ((ViewResult)Mvc.Preparar(new UserController()).Registro("C")).ViewBag.TipoUsuario);
            foreach (var tipo in new[] { TipoUsuario.Candidato, TipoUsuario.Empresa })
            {
                var sesion = Mvc.Sesion(Registrar(tipo, "registro" + tipo, "clave"));
                Assert.Equal(tipo, sesion.TipoUsuario);
                Assert.True(sesion.Logueado);
                var usuario = Leer(sesion.UsuarioIdLogueado);
                Assert.Equal("registro" + tipo, usuario.NombreUsuario);
                Assert.Equal(tipo == TipoUsuario.Candidato, usuario is Candidato);
                Assert.Equal(tipo == TipoUsuario.Empresa, usuario is Empresa);
            }

            // Solo un administrador da de alta a otro; un tipo desconocido no crea usuario ni deja sesión
            foreach (var tipo in new[] { TipoUsuario.Admin, "X" })
            {
                // Without an administrator session, registering an admin, like an unknown type,
                // still redirects but leaves no session and creates no user.
                Assert.Null(Mvc.Sesion(Registrar(tipo, "registro" + tipo, "clave")));
                Assert.Equal(0, Cuantos("registro" + tipo));
            }
            // With a session whose type is Admin, the same request creates an Administrador.
            var administrador = Mvc.Sesion(Registrar(TipoUsuario.Admin, "registroA2", "clave", new MiSesion { TipoUsuario = TipoUsuario.Admin }));
            Assert.IsAssignableFrom<Administrador>(Leer(administrador.UsuarioIdLogueado));

            // El mismo email con otra contraseña no crea una segunda cuenta
            var duplicado = Formulario(TipoUsuario.Candidato, "registroC", "otra");
            // The refusal comes as an OperationCanceledException, with the message written to the
            // response that ContextoPrueba captures.
            Assert.Throws<OperationCanceledException>(() => duplicado.Registro());
            Assert.Contains("Usuario ya existe", ((ContextoPrueba)duplicado.HttpContext).Respuesta.Texto);
            Assert.Null(Mvc.Sesion(duplicado));
            Assert.Equal(1, Cuantos("registroC"));
        }

        private static int Cuantos(string nombre)
        {
            using (var unidad = Entorno.NuevaUnidad())
            {
                return unidad.Usuarios.Query().Count(u => u.Email == nombre + "@correo.example");
            }
        }

        [Fact]
        public void Login_AceptaLaClaveBuenaRechazaLaMalaYCerrarSesionLaBorra()
        {
            var registro = Mvc.Sesion(Registrar(TipoUsuario.Empresa, "login1", "buena"));
            Assert.NotEqual("buena", Leer(registro.UsuarioIdLogueado).Clave);

            // CompruebaDatosLogin answers "OK" or "KO" and, on success, opens a session carrying
            // the user's type.
            Assert.Equal("KO", Mvc.Preparar(new UserController()).CompruebaDatosLogin("login1@correo.example", "mala"));
            var comprobado = Mvc.Preparar(new UserController());
            Assert.Equal("OK", comprobado.CompruebaDatosLogin("login1@correo.example", "buena"));
            Assert.Equal(TipoUsuario.Empresa, Mvc.Sesion(comprobado).TipoUsuario);

            // InicioSesion reads the same credentials from the form and returns null when they
            // fail.
            Assert.Null(Mvc.Preparar(new UserController(), null, "txtEmailLogin", "login1@correo.example", "txtContrasenya", "mala").InicioSesion());
            var inicio = Mvc.Preparar(new UserController(), null, "txtEmailLogin", "login1@correo.example", "txtContrasenya", "buena");
            Assert.Equal("Home", inicio.InicioSesion().RouteValues["controller"]);
            Assert.Equal("login1", Mvc.Sesion(inicio).NombreUsuario);

            // CerrarSesion leaves Mvc.Sesion with no session to read.
            inicio.CerrarSesion();
            Assert.Null(Mvc.Sesion(inicio));
        }

        [Fact]
        public void Perfil_CambiaNombreYClave()
        {
            var sesion = Mvc.Sesion(Registrar(TipoUsuario.Candidato, "perfil1", "clave"));
            Assert.Equal("perfil1", ((Usuario)((ViewResult)Mvc.Preparar(new UserController(), sesion).PerfilUsuario()).Model).NombreUsuario);

            var controlador = Mvc.Preparar(new UserController(), sesion);
            // The session tells the controller whose profile this is; the edit changes the name
            // both in the session and in the database, and sets a new password.
            controlador.EditPerfilUsuario(new Usuario { NombreUsuario = "perfil2", Clave = "nueva" });

            Assert.Equal("perfil2", Mvc.Sesion(controlador).NombreUsuario);
            // The e-mail is unchanged, so the old e-mail with the new password logs in.
            Assert.Equal("OK", Mvc.Preparar(new UserController()).CompruebaDatosLogin("perfil1@correo.example", "nueva"));
            Assert.Equal("perfil2", Leer(sesion.UsuarioIdLogueado).NombreUsuario);

            // Sin contraseña nueva se cambia el nombre y la contraseña sigue siendo la misma
            Mvc.Preparar(new UserController(), sesion).EditPerfilUsuario(new Usuario { NombreUsuario = "perfil3", Clave = "" });
            // An empty Clave keeps the previous password, so "nueva" still works.
            Assert.Equal("perfil3", Leer(sesion.UsuarioIdLogueado).NombreUsuario);
            Assert.Equal("OK", Mvc.Preparar(new UserController()).CompruebaDatosLogin("perfil1@correo.example", "nueva"));
        }

        [Fact]
        public void EnviaMail_CambiaLaClaveYLaEnviaPorCorreo()
        {
            var sesion = Mvc.Sesion(Registrar(TipoUsuario.Candidato, "olvido1", "vieja"));

            Assert.Equal("KO", Mvc.Preparar(new UserController()).EnviaMail("nadie@correo.example"));
            Assert.Equal("OK", Mvc.Preparar(new UserController()).EnviaMail("olvido1@correo.example"));

            // Entorno.Correos holds the mails sent during the tests; the one for this address
            // carries the new password.
            var correo = Entorno.Correos().Single(c => c.Contains("olvido1@correo.example"));
            // 24 is the length of the marker text, so the substring starts right after it; Trim
            // removes the surrounding whitespace.
            var nueva = correo.Substring(correo.IndexOf("Su nueva contraseña es: ") + 24).Trim();
            Assert.NotEqual("vieja", nueva);
            Assert.NotEqual(nueva, Leer(sesion.UsuarioIdLogueado).Clave);
            Assert.Equal("OK", Mvc.Preparar(new UserController()).CompruebaDatosLogin("olvido1@correo.example", nueva));
            // After the reset, the old password no longer works.
            Assert.Equal("KO", Mvc.Preparar(new UserController()).CompruebaDatosLogin("olvido1@correo.example", "vieja"));
        }
    }
}
