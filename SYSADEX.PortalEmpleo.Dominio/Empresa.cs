/*
 * Company user that extends Usuario with identification and contact data, the offers it has
 * published and the tests it owns; both lists start empty, while the active state and FechaAlta
 * come from the base constructor.
 */
using System.Collections.Generic;

namespace SYSADEX.PortalEmpleo.Dominio
{
    public class Empresa : Usuario
    {
        public string CifEmpresa { get; set; }
        public string Nombre { get; set; }
        public string Descripcion { get; set; }
        public string PathLogoEmpresa { get; set; }
        public string TelefonoEmpresa { get; set; }
        public string PersonaContacto { get; set; }
        public ICollection<OfertaTrabajo> OfertasPublicadas { get; set; }
        public ICollection<TestOferta> TestOfertas { get; set; }

        public Empresa()
        {
            OfertasPublicadas = new List<OfertaTrabajo>();
            TestOfertas = new List<TestOferta>();
        }
    }
}
