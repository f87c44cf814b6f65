/*
 * One candidate's answer text to one test question, linked to the candidate by UsuarioId and to
 * the question by PreguntaTestOfertaId.
 */
namespace SYSADEX.PortalEmpleo.Dominio
{
    public class RespuestaTestOferta
    {

        public int RespuestaTestOfertaId { get; set; }
        public string Texto { get; set; }
        public int UsuarioId { get; set; }
        public virtual Candidato Candidato { get; set; }
        public int PreguntaTestOfertaId { get; set; }
        public virtual PreguntaTestOferta PreguntaTestOferta { get; set; }
    }
}
