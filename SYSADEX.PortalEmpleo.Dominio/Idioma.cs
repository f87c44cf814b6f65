/*
 * Language entry extending Conocimiento with written, spoken and read levels, each an int starting
 * at 0; NivelConocimientoEnum names values 0 to 3.
 */
namespace SYSADEX.PortalEmpleo.Dominio
{
    public class Idioma: Conocimiento
    {
        public int NivelEscrito { get; set; }
        public int NivelHablado { get; set; }
        public int NivelLeido { get; set; }

        public Idioma()
        {
            NivelEscrito = 0;
            NivelHablado = 0;
            NivelLeido = 0;
        }
    }

    public enum NivelConocimientoEnum
    {
        Basico = 0,
        Medio = 1,
        Alto = 2,
        Nativo = 3
    }
}
