/*
 * Job-offer category that groups offers and subcategories; a new instance starts active, stamped
 * with the local time of creation, and with empty Ofertas and Subcategorias lists.
 */
using System;
using System.Collections.Generic;

namespace SYSADEX.PortalEmpleo.Dominio
{
    public class CategoriaOferta
    {
        public int CategoriaOfertaId { get; set; }
        public string Titulo { get; set; }
        public string Descripcion { get; set; }
        public DateTime FechaAlta { get; set; }
        /// <summary>
        /// Each SubcategoriaOferta keeps its own EstaActiva flag, and nothing here ties the two
        /// flags together.
        /// </summary>
        public bool EstaActiva { get; set; }
        public virtual ICollection<OfertaTrabajo> Ofertas { get; set; }
        public virtual ICollection<SubcategoriaOferta> Subcategorias { get; set; }

        public CategoriaOferta()
        {
            EstaActiva = true;
            FechaAlta = DateTime.Now;
            Ofertas = new List<OfertaTrabajo>();
            Subcategorias = new List<SubcategoriaOferta>();
        }
    }
}
