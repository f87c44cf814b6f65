/*
 * Job offer published by an Empresa and optionally placed in a category, subcategory, country and
 * province. A new offer starts active, with FechaAlta set to the local creation time, FechaBaja
 * null, and empty lists of attached tests and candidate enrollments.
 */
using System;
using System.Collections.Generic;

namespace SYSADEX.PortalEmpleo.Dominio
{
    public class OfertaTrabajo
    {
        public int OfertaTrabajoId { get; set; }
        public string Titulo { get; set; }
        public string Descripcion { get; set; }
        public string RequisitosMinimos { get; set; }
        public string RequisitosValorables { get; set; }
        public double SueldoMin { get; set; }
        public double SueldoMax { get; set; }
        public string LugarTrabajo { get; set; }
        public int NumeroVacantes { get; set; }
        public bool EstaActiva { get; set; }
        public DateTime? FechaAlta { get; set; }
        public DateTime? FechaBaja { get; set; }
        /// <summary>
        /// Non-nullable, so every offer carries a company id (0 until assigned), whereas the
        /// category, subcategory, country and province ids below are nullable and may be left
        /// empty.
        /// </summary>
        public int EmpresaId { get; set; }
        public virtual Empresa Empresa { get; set; }
        public int? CategoriaOfertaId { get; set; }
        public virtual CategoriaOferta CategoriaOferta { get; set; }
        public int? SubcategoriaOfertaId { get; set; }
        public virtual SubcategoriaOferta SubcategoriaOferta { get; set; }
        /// <summary>
        /// Tests attached to the offer; TestOferta.OfertasTrabajo holds the reverse side, and this
        /// class does not update it when items are added here.
        /// </summary>
        public virtual ICollection<TestOferta> TestOferta { get; set; }
        public virtual ICollection<InscripcionCandidato> InscripcionesCandidatos { get; set; }
        public int? PaisId { get; set; }
        public virtual Pais Pais { get; set; }
        public int? ProvinciaId { get; set; }
        public virtual Provincia Provincia { get; set; }

        public OfertaTrabajo()
        {
            FechaAlta = DateTime.Now;
            EstaActiva = true;
            this.TestOferta = new List<TestOferta>();
            InscripcionesCandidatos = new List<InscripcionCandidato>();
        }
    }
}
