/*
 * Search filters for job offers, carried as JSON: keywords, province, category, subcategory,
 * company and a salary range given by minimum and maximum.
 */
using System;
using System.Web;

namespace SYSADEX.PortalEmpleo.UI.Web.Models.Json
{
    public class JsonParametrosBusquedaOfertas
    {
        public String PalabrasClave { get; set; }
        public int ProvinciaId { get; set; }
        public int CategoriaOfertaId { get; set; }
        public int SubcategoriaOfertaId { get; set; }
        public int EmpresaId { get; set; }
        public int RangoSalarialMin { get; set; }
        public int RangoSalarialMax { get; set; }
    }
}
