/*
 * Base knowledge entry for a candidate, which General and Idioma extend with their own level
 * fields.
 */
using System;

namespace SYSADEX.PortalEmpleo.Dominio
{
    public class Conocimiento
    {

        public int ConocimientoId { get; set; }
        public string Descripcion { get; set; }
        public string Texto { get; set; }
        public DateTime UltimaActualizacion { get; set; }
        public int UsuarioId { get; set; }
        public virtual Candidato Candidato { get; set; }

        public Conocimiento()
        {
            // Stamped with local time when constructed.
            UltimaActualizacion = DateTime.Now;
        }
    }
}
