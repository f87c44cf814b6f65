/*
 * One question in an offer test, holding the answers given to it.
 */
using System.Collections.Generic;

namespace SYSADEX.PortalEmpleo.Dominio
{
    public class PreguntaTestOferta
    {
        public int PreguntaTestOfertaId { get; set; }
        public string Texto { get; set; }
        public int TestOfertaId { get; set; }
        public virtual TestOferta TestOferta { get; set; }
        public virtual ICollection<RespuestaTestOferta> RespuestasPregunta { get; set; }

        public PreguntaTestOferta()
        {
            // Starts as an empty list, so answers can be added without first checking for null.
            RespuestasPregunta = new List<RespuestaTestOferta>();
        }
    }
}
