/*
 * Configures how Entity Framework 6 stores OfertaTrabajo in TB_OFERTAS_TRABAJO. It sets a
 * database-generated OFE_ID key, one OFE_ column per property with length caps on the text fields,
 * and foreign keys to the publishing company, category, subcategory, province and country. Only
 * the company link is required; the other four are optional. Every relationship has cascade delete
 * switched off, so deleting a referenced company, category, subcategory, province or country never
 * deletes the offers that point to it.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.ModelConfiguration;
using SYSADEX.PortalEmpleo.Dominio;

namespace SYSADEX.PortalEmpleo.Infraestructura.Datos.Modelo.Mapeos
{
    public class OfertasTrabajoConfigMapeo : EntityTypeConfiguration<OfertaTrabajo>
    {
        public OfertasTrabajoConfigMapeo()
        {
            ToTable("TB_OFERTAS_TRABAJO");

            HasKey(p => p.OfertaTrabajoId);

            // OFE_ID is an identity column: the database supplies the value on insert, and EF
            // reads it back into OfertaTrabajoId.
            Property(p => p.OfertaTrabajoId)
                .HasColumnName("OFE_ID")
                .HasDatabaseGeneratedOption(DatabaseGeneratedOption.Identity);
            Property(p => p.CategoriaOfertaId)
                .HasColumnName("OFE_CATEGOFERTAID");
            // Text caps are 2000 characters for the description, 1000 for each requirements field,
            // 200 for the title and 100 for the workplace.
            Property(p => p.Descripcion)
                .HasColumnName("OFE_DESCRIPCION")
                .HasMaxLength(2000);
            Property(p => p.EmpresaId)
                .HasColumnName("OFE_EMPRESAID");
            Property(p => p.EstaActiva)
                .HasColumnName("OFE_ESTAACTIVA");
            Property(p => p.FechaAlta)
                .HasColumnName("OFE_FECHAALTA");
            Property(p => p.FechaBaja)
                .HasColumnName("OFE_FECHABAJA");
            Property(p => p.LugarTrabajo)
                .HasColumnName("OFE_LUGARTRABAJO")
                .HasMaxLength(100);
            Property(p => p.NumeroVacantes)
                .HasColumnName("OFE_NUMVACANTES");
            Property(p => p.RequisitosMinimos)
                .HasColumnName("OFE_REQUISITOSMIN")
                .HasMaxLength(1000);
            Property(p => p.RequisitosValorables)
                .HasColumnName("OFE_REQUISITOSVAL")
                .HasMaxLength(1000);
            Property(p => p.SubcategoriaOfertaId)
                .HasColumnName("OFE_SUBCATEGORIAOFERTAID");
            Property(p => p.SueldoMax)
                .HasColumnName("OFE_SUELDOMAX");
            Property(p => p.SueldoMin)
                .HasColumnName("OFE_SUELDOMIN");
            Property(p => p.PaisId)
                .HasColumnName("OFE_PAISID");
            Property(p => p.ProvinciaId)
                .HasColumnName("OFE_PROVINCIAID");
            Property(p => p.Titulo)
                .HasColumnName("OFE_TITULO")
                .HasMaxLength(200);

            //configurar relaciones
            HasRequired(p => p.Empresa)
                .WithMany(p => p.OfertasPublicadas)
                .HasForeignKey(p => p.EmpresaId)
                .WillCascadeOnDelete(false);
            // An offer can exist without a category, subcategory, province or country, so these
            // four foreign keys may be empty.
            HasOptional(p => p.CategoriaOferta)
                .WithMany(p => p.Ofertas)
                .HasForeignKey(p => p.CategoriaOfertaId)
                .WillCascadeOnDelete(false);
            HasOptional(p => p.SubcategoriaOferta)
                .WithMany(p => p.Ofertas)
                .HasForeignKey(p => p.SubcategoriaOfertaId)
                .WillCascadeOnDelete(false);
            HasOptional(p => p.Provincia)
                .WithMany(p => p.Ofertas)
                .HasForeignKey(p => p.ProvinciaId)
                .WillCascadeOnDelete(false);
            HasOptional(p => p.Pais)
                .WithMany(p => p.Ofertas)
                .HasForeignKey(p => p.PaisId)
                .WillCascadeOnDelete(false);

        }
    }
}
