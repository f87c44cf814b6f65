/*
 * Configures Entity Framework code-first migrations for the ContextoDA context, so that schema
 * changes need explicit migrations and no seed data is inserted.
 */
namespace SYSADEX.PortalEmpleo.Infraestructura.Datos.Migrations
{
    using System.Data.Entity;
    using System.Data.Entity.Migrations;
    using SYSADEX.PortalEmpleo.Infraestructura.Datos.Modelo.Contexto;
   
    using SYSADEX.PortalEmpleo.Dominio;
   

    internal sealed class Configuration : DbMigrationsConfiguration<ContextoDA>
    {
        public Configuration()
        {
            // Model changes are never applied to the database automatically, so each change needs
            // an added migration.
            AutomaticMigrationsEnabled = false;
        }

        protected override void Seed(ContextoDA context)
        {
          
        } 
    }
}
