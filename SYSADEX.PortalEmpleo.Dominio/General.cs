/*
 * General knowledge entry adding two integer levels, both starting at 0; NivelExperienciaEnum
 * names experience values 0 through 3.
 */
namespace SYSADEX.PortalEmpleo.Dominio
{
    public class General : Conocimiento
    {
        public int NivelConocimiento { get; set; }
        public int NivelExperiencia { get; set; }

        public General()
        {
            NivelConocimiento = 0;
            NivelExperiencia = 0;
        }

    }

    public enum NivelExperienciaEnum
    {
        Menos1Anyo = 0,
        Entre1y2Anyos = 1,
        Entre2y5Anyos = 2,
        Mas5Anyos = 3
    }
}
