/*
 * One job-history entry for a candidate, with dates, position, company and recommendation, tied to
 * the candidate by UsuarioId.
 */
using System;

namespace SYSADEX.PortalEmpleo.Dominio
{
    public class ExperienciaLaboral
    {
        public int ExperienciaLaboralId { get; set; }
        public DateTime? FechaInicio { get; set; }
        public DateTime? FechaFin { get; set; }
        public string DescripcionPuesto { get; set; }
        public string Empresa { get; set; }
        public string Recomendacion { get; set; }
        public int UsuarioId { get; set; }
        public virtual Candidato Candidato { get; set; }

        public ExperienciaLaboral()
        {
            // The start date defaults to the current local time, while FechaFin stays null until
            // it is set.
            FechaInicio = DateTime.Now;
        }
    }
}
