/*
 * Maps offer tests to TB_TEST. Each test belongs to one required company through TEST_USUARIOID,
 * and it links many-to-many to job offers through a join table that holds only the two keys.
 */
using System.ComponentModel.DataAnnotations;
using System.Data.Entity.ModelConfiguration;
using SYSADEX.PortalEmpleo.Dominio;

namespace SYSADEX.PortalEmpleo.Infraestructura.Datos.Modelo.Mapeos
{
    /// <summary>
    /// Clase que mapea la entidad de los tests de las ofertas
    /// </summary>
    public class TestOfertasConfigMapeo : EntityTypeConfiguration<TestOferta>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public TestOfertasConfigMapeo()
            : base()
        {
            ToTable("TB_TEST");
            HasKey(p => p.TestOfertaId);

            Property(p => p.TestOfertaId).HasColumnName("TEST_ID");
            Property(p => p.Descripcion).HasColumnName("TEST_DESCRIPCION").HasMaxLength(200);
            Property(p => p.FechaAlta).HasColumnName("TEST_FECHAALTA");
            Property(p => p.UsuarioId).HasColumnName("TEST_USUARIOID");

            // The join table TB_TEST_OFERTAS has no entity of its own. The left key refers to this
            // test and the right key to the offer, and Entity Framework writes its rows when
            // either collection changes.
            HasMany(p => p.OfertasTrabajo).WithMany(p => p.TestOferta).Map(p =>
               {
                   p.MapLeftKey("TESTOF_TESTID");
                   p.MapRightKey("TESTOF_OFERTAID");
                   p.ToTable("TB_TEST_OFERTAS");
               }
               );

            // TEST_USUARIOID holds the company that owns the test.
            HasRequired(p => p.Empresa)
                .WithMany(p => p.TestOfertas)
                .HasForeignKey(p => p.UsuarioId); 
        }
    }
}
