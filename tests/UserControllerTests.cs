using System.Linq;
using System.Web.Mvc;
using SYSADEX.PortalEmpleo.Dominio;
using SYSADEX.PortalEmpleo.UI.Web.Controllers;
using Xunit;

namespace SYSADEX.PortalEmpleo.Tests
{
    [Collection("Portal")]
    public class UserControllerTests
    {
        private static UserController Registrar(string tipo, string nombre, string clave)
        {
            var controlador = Mvc.Preparar(new UserController(), null,
                "hiddenTipoUsuario", tipo, "txtNombreUsuario", nombre, "txtEmailLogin", nombre + "@correo.example",
                "txtContrasenya", clave, "txtConfirmaContraseña", clave);
            var redireccion = controlador.Registro();
            Assert.Equal("Home", redireccion.RouteValues["controller"]);
            return controlador;
        }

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
        }

        [Fact]
        public void Login_AceptaLaClaveBuenaRechazaLaMalaYCerrarSesionLaBorra()
        {
            Registrar(TipoUsuario.Empresa, "login1", "buena");

            Assert.Equal("KO", Mvc.Preparar(new UserController()).CompruebaDatosLogin("login1@correo.example", "mala"));
            var comprobado = Mvc.Preparar(new UserController());
            Assert.Equal("OK", comprobado.CompruebaDatosLogin("login1@correo.example", "buena"));
            Assert.Equal(TipoUsuario.Empresa, Mvc.Sesion(comprobado).TipoUsuario);

            Assert.Null(Mvc.Preparar(new UserController(), null, "txtEmailLogin", "login1@correo.example", "txtContrasenya", "mala").InicioSesion());
            var inicio = Mvc.Preparar(new UserController(), null, "txtEmailLogin", "login1@correo.example", "txtContrasenya", "buena");
            Assert.Equal("Home", inicio.InicioSesion().RouteValues["controller"]);
            Assert.Equal("login1", Mvc.Sesion(inicio).NombreUsuario);

            inicio.CerrarSesion();
            Assert.Null(Mvc.Sesion(inicio));
        }

        [Fact]
        public void Perfil_CambiaNombreYClave()
        {
            var sesion = Mvc.Sesion(Registrar(TipoUsuario.Candidato, "perfil1", "clave"));
            Assert.Equal("perfil1", ((Usuario)Mvc.Preparar(new UserController(), sesion).PerfilUsuario().Model).NombreUsuario);

            var controlador = Mvc.Preparar(new UserController(), sesion);
            controlador.EditPerfilUsuario(new Usuario { NombreUsuario = "perfil2", Clave = "nueva" });

            Assert.Equal("perfil2", Mvc.Sesion(controlador).NombreUsuario);
            Assert.Equal("OK", Mvc.Preparar(new UserController()).CompruebaDatosLogin("perfil1@correo.example", "nueva"));
            Assert.Equal("perfil2", Leer(sesion.UsuarioIdLogueado).NombreUsuario);
        }

        [Fact]
        public void EnviaMail_CambiaLaClaveYLaEnviaPorCorreo()
        {
            var sesion = Mvc.Sesion(Registrar(TipoUsuario.Candidato, "olvido1", "vieja"));

            Assert.Equal("KO", Mvc.Preparar(new UserController()).EnviaMail("nadie@correo.example"));
            Assert.Equal("OK", Mvc.Preparar(new UserController()).EnviaMail("olvido1@correo.example"));

            var nueva = Leer(sesion.UsuarioIdLogueado).Clave;
            Assert.NotEqual("vieja", nueva);
            var correo = Entorno.Correos().Single(c => c.Contains("olvido1@correo.example"));
            Assert.Contains("Su nueva contraseña es: " + nueva, correo);
            Assert.Equal("OK", Mvc.Preparar(new UserController()).CompruebaDatosLogin("olvido1@correo.example", nueva));
        }
    }
}
