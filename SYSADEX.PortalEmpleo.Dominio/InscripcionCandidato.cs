/*
 * An application record tying a candidate, by UsuarioId, to a job offer, with its state held as an
 * int from EstadoInscripcionOfertaEnum.
 */
using System;

namespace SYSADEX.PortalEmpleo.Dominio
{
    public class InscripcionCandidato
    {

        public int InscripcionId { get; set; }
        public DateTime FechaInscripcion { get; set; }
        public int EstadoInscripcionOferta { get; set; }
        public int UsuarioId { get; set; }
        public virtual Candidato Candidato { get; set; }
        public int OfertaTrabajoId { get; set; }
        public virtual OfertaTrabajo OfertaTrabajo { get; set; }


        public InscripcionCandidato ()
	    {
            FechaInscripcion = DateTime.Now;
            // A new application is dated now and starts in EnProcesoRevision, which is stored as
            // 1.
            EstadoInscripcionOferta = (int)EstadoInscripcionOfertaEnum.EnProcesoRevision;
	    }

    }

    /// <summary>
    /// Numbering starts at 1, so a stored 0 matches no named state.
    /// </summary>
    public enum EstadoInscripcionOfertaEnum
    {
        EnProcesoRevision = 1,
        Descartada = 2,
        Aceptada = 3,
        Revisada = 4,
    }

}
