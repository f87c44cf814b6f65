/*
 * One certificate file path stored for a candidate, linked to that candidate through UsuarioId.
 */
namespace SYSADEX.PortalEmpleo.Dominio
{
    public class CertificadoCandidato
    {

        public int CertificadoCandidatoId { get; set; }
        public string PathCertificado { get; set; }
        public int UsuarioId { get; set; }
        public virtual Candidato Candidato { get; set; }

    }
}
