/*
 * Candidate user that extends Usuario with personal data, a cover text, a path to a résumé file
 * and collections of its work experience, skills, studies, certificates, test answers and offer
 * enrollments. The base constructor runs first, so a new Candidato is already active with
 * FechaAlta set before its own members are filled.
 */
using System.Collections.Generic;

namespace SYSADEX.PortalEmpleo.Dominio
{
    public class Candidato : Usuario
    {
        public DatosPersonales DatosPersonales { get; set; }
        public string CartaPresentacion { get; set; }
        public string RutaFicheroCurriculum { get; set; }
        public virtual ICollection<ExperienciaLaboral> ExperienciasLaborales { get; set; }
        public virtual ICollection<Conocimiento> Conocimientos { get; set; }
        public virtual ICollection<Estudio> Estudios { get; set; }
        public virtual ICollection<CertificadoCandidato> Certificados { get; set; }
        public virtual ICollection<RespuestaTestOferta> RespuestasTestsOfertas { get; set; }
        public virtual ICollection<InscripcionCandidato> InscripcionesOfertas { get; set; }

        /// <summary>
        /// Gives DatosPersonales a fresh object and every collection an empty list, so callers can
        /// add items without checking for null.
        /// </summary>
        public Candidato()
        {
            DatosPersonales = new DatosPersonales();
            ExperienciasLaborales = new List<ExperienciaLaboral>();
            Conocimientos = new List<Conocimiento>();
            Estudios = new List<Estudio>();
            Certificados = new List<CertificadoCandidato>();
            RespuestasTestsOfertas = new List<RespuestaTestOferta>();
            InscripcionesOfertas = new List<InscripcionCandidato>();
        }
    }
}
