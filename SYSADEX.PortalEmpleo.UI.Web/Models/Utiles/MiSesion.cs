/*
 * Holds the logged-in user's state, stored in session under "MiSesion" and read by the
 * controllers.
 */
namespace SYSADEX.PortalEmpleo.UI.Web.Models.Utiles
{
    public class MiSesion
    {
        public bool Logueado { get; set; }
        public string TipoUsuario { get; set; }
        public int UsuarioIdLogueado { get; set; }
        public string NombreUsuario { get; set; }

        public string EmailLoginUsuario { get; set; }
        public string PasswordLoginUsuario { get; set; }
    }
}
