/*
 * Province belonging to a country through the required PaisId, listing the offers and users placed
 * in it; both lists start empty and Pais is left null.
 */
using System.Collections.Generic;

namespace SYSADEX.PortalEmpleo.Dominio
{
    public class Provincia
    {
        public int ProvinciaId { get; set; }
        public string Texto { get; set; }
        public int PaisId { get; set; }
        public virtual Pais Pais { get; set; }
        public virtual ICollection<OfertaTrabajo> Ofertas { get; set; }
        public virtual ICollection<Usuario> Usuarios { get; set; }

        public Provincia()
        {
            Ofertas  = new List<OfertaTrabajo>();
            Usuarios = new List<Usuario>();
        }
    }
}
