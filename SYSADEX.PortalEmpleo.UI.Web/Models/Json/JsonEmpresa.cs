/*
 * Holds a company's id and name as a plain data object, with each property backed by its own
 * private field and no logic beyond get and set.
 */
using System.Web;

namespace SYSADEX.PortalEmpleo.UI.Web.Models.Json
{
    public class JsonEmpresa
    {
        private int _Id;
        public int Id
        {
            get
            {
                return _Id;
            }
            set
            {
                _Id = value;
            }
        }
        private string _Nombre;
        public string Nombre
        {
            get
            {
                return _Nombre;
            }
            set
            {
                _Nombre = value;
            }
        }
    }
}
