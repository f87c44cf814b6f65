/*
 * Holds a country's id and name.
 */
namespace SYSADEX.PortalEmpleo.UI.Web.Models.Json
{
    public class JsonPais
    {
        public int Id { get; set; }
        public string Nombre { get; set; }
    }
}
