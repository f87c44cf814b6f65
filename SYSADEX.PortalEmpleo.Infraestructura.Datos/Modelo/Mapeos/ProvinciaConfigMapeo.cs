/*
 * Maps Provincia onto TB_PROVINCIAS with Entity Framework 6. Every province must belong to one
 * country, and each country keeps its provinces in Pais.Provincias.
 */
using System.Data.Entity.ModelConfiguration;
using SYSADEX.PortalEmpleo.Dominio;

namespace SYSADEX.PortalEmpleo.Infraestructura.Datos.Modelo.Mapeos
{
    public class ProvinciaConfigMapeo: EntityTypeConfiguration<Provincia>
    {
        public ProvinciaConfigMapeo()
        {
            ToTable("TB_PROVINCIAS");

            HasKey(p => p.ProvinciaId);

            Property(p => p.ProvinciaId)
                .HasColumnName("PROV_ID");
            // PROV_PAISID is the foreign key of the required country link below. Cascade delete is
            // off there, so deleting a country never removes its provinces.
            Property(p => p.PaisId)
                .HasColumnName("PROV_PAISID");
            Property(p => p.Texto)
                .HasColumnName("PROV_TEXTO")
                .HasMaxLength(100);
            //config relaciones
            HasRequired(p => p.Pais)
                .WithMany(p => p.Provincias)
                .HasForeignKey(p => p.PaisId)
                .WillCascadeOnDelete(false);
        }
    }
}
