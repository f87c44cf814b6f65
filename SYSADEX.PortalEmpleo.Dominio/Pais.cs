/*
 * Country that lists its provinces and the users and offers placed in it; all three lists start
 * empty.
 */
using System.Collections.Generic;

namespace SYSADEX.PortalEmpleo.Dominio
{
    public class Pais
    {
        public int PaisId { get; set; }
        public string Codigo { get; set; }
        public string Texto { get; set; }
        /// <summary>
        /// Each Provincia holds a non-nullable PaisId, so every province names a country.
        /// </summary>
        public virtual ICollection<Provincia> Provincias { get; set; }
        public virtual ICollection<Usuario> Usuarios { get; set; }
        public virtual ICollection<OfertaTrabajo> Ofertas { get; set; }

        public Pais()
        {
            Provincias = new List<Provincia>();
            Ofertas    = new List<OfertaTrabajo>();
            Usuarios   = new List<Usuario>();
        }
    }
}
