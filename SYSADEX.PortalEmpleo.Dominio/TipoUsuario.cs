/*
 * Single-letter string codes for the candidate, company and admin user types.
 */
namespace SYSADEX.PortalEmpleo.Dominio
{
    public static class TipoUsuario
    {
        public const string Candidato = "C";
        public const string Empresa = "E";
        public const string Admin = "A";
    }
}
