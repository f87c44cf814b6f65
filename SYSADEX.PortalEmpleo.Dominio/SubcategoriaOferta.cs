/*
 * Second level of offer classification under a CategoriaOferta; like a category, it starts active,
 * stamped with the local creation time, and with an empty Ofertas list.
 */
using System;
using System.Collections.Generic;

namespace SYSADEX.PortalEmpleo.Dominio
{
    public class SubcategoriaOferta
    {
        public int SubcategoriaOfertaId { get; set; }
        public string Titulo { get; set; }
        public string Descripcion { get; set; }
        public DateTime FechaAlta { get; set; }
        public bool EstaActiva { get; set; }
        /// <summary>
        /// Nullable, so a subcategory may exist without a parent category.
        /// </summary>
        public int? CategoriaOfertaId { get; set; }
        public virtual CategoriaOferta CategoriaOferta { get; set; }
        public virtual ICollection<OfertaTrabajo> Ofertas { get; set; }

        public SubcategoriaOferta()
        {
            EstaActiva = true;
            FechaAlta = DateTime.Now;
            Ofertas = new List<OfertaTrabajo>();
        }
    }
}
