/*
 * Administrator user type that adds nothing to Usuario, inheriting all its state and defaults.
 */
namespace SYSADEX.PortalEmpleo.Dominio
{
    public class Administrador : Usuario
    {
    }
}
