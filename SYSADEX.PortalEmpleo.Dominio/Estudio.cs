/*
 * Study record of a candidate; FechaInicio defaults to the creation time, while FechaFin stays
 * null until it is set.
 */
using System;

namespace SYSADEX.PortalEmpleo.Dominio
{
    public class Estudio
    {
        public int EstudioId { get; set; }
        public DateTime? FechaInicio { get; set; }
        public DateTime? FechaFin { get; set; }
        public string Titulo { get; set; }
        public string Descripcion { get; set; }
        public string Centro { get; set; }
        /// <summary>
        /// Id of the owning Candidato, held beside the Candidato reference; nothing here keeps the
        /// two in step.
        /// </summary>
        public int UsuarioId { get; set; }
        public virtual Candidato Candidato { get; set; }

        public Estudio()
        {
            FechaInicio = DateTime.Now;
        }
    }
}
