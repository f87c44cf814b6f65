/*
 * Province id and name, serialized as JSON.
 */
using System;
using System.Web;
using SYSADEX.PortalEmpleo.Dominio;

namespace SYSADEX.PortalEmpleo.UI.Web.Models.Json
{
    public class JsonProvincia
    {
        public int Id { get; set; }
        public String Nombre { get; set; }
    }
}
