/*
 * Maps the Pais country entity onto TB_PAISES with Entity Framework 6. The key is PAI_ID, the code
 * is capped at 5 characters and the display text at 100.
 */
using System.Data.Entity.ModelConfiguration;
using SYSADEX.PortalEmpleo.Dominio;

namespace SYSADEX.PortalEmpleo.Infraestructura.Datos.Modelo.Mapeos
{
    public class PaisConfigMapeo : EntityTypeConfiguration<Pais>
    {
        public PaisConfigMapeo()
        {
            ToTable("TB_PAISES");

            HasKey(p => p.PaisId);

            Property(p => p.PaisId)
                .HasColumnName("PAI_ID");
            Property(p => p.Codigo)
                .HasColumnName("PAI_CODIGO")
                .HasMaxLength(5);
            Property(p => p.Texto)
                .HasColumnName("PAI_TEXTO")
                .HasMaxLength(100);
        }
    }
}
