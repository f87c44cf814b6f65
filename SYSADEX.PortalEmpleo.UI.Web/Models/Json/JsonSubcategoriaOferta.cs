/*
 * Holds an offer subcategory's id, name and parent category id.
 */
namespace SYSADEX.PortalEmpleo.UI.Web.Models.Json
{
    public class JsonSubcategoriaOferta
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
        public int CategoriaId { get; set; }
    }
}
