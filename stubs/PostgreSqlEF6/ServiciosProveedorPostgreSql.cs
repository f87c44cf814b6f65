// Sustituto (stand-in) de SQL Server y de su proveedor de Entity Framework 6 (EntityFramework.SqlServer):
// proveedor de EF 6 para PostgreSQL sobre Npgsql, con solo lo que usan los trabajos del portal.
using System;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using Npgsql;

namespace PostgreSqlEF6
{
    /// <summary>
    /// Servicios del proveedor: SQL de los árboles de comandos y creación de la base de datos
    /// </summary>
    public sealed class ServiciosProveedorPostgreSql : DbProviderServices
    {
        public static readonly ServiciosProveedorPostgreSql Instance = new ServiciosProveedorPostgreSql();

        protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
        {
            var comando = new NpgsqlCommand();
            foreach (var parametro in commandTree.Parameters)
            {
                comando.Parameters.Add(new NpgsqlParameter(parametro.Key, GeneradorSql.TipoNpgsql(parametro.Value)));
            }
            comando.CommandText = new GeneradorSql(comando).Generar(commandTree);
            return CreateCommandDefinition(comando);
        }

        protected override string GetDbProviderManifestToken(DbConnection connection)
        {
            return ManifiestoPostgreSql.Token;
        }

        protected override DbProviderManifest GetDbProviderManifest(string manifestToken)
        {
            return new ManifiestoPostgreSql();
        }

        protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            var datos = new NpgsqlConnectionStringBuilder(connection.ConnectionString);
            using (var conexion = ConexionAdministracion(datos))
            using (var comando = new NpgsqlCommand("SELECT COUNT(*) FROM pg_database WHERE datname = @nombre", conexion))
            {
                comando.Parameters.AddWithValue("nombre", datos.Database);
                return Convert.ToInt64(comando.ExecuteScalar()) > 0;
            }
        }

        protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
        {
            var datos = new NpgsqlConnectionStringBuilder(connection.ConnectionString);
            using (var conexion = ConexionAdministracion(datos))
            using (var comando = new NpgsqlCommand("CREATE DATABASE " + GeneradorSql.Identificador(datos.Database), conexion))
            {
                comando.ExecuteNonQuery();
            }
            using (var conexion = new NpgsqlConnection(datos.ConnectionString))
            using (var comando = new NpgsqlCommand(GeneradorDdl.Script(storeItemCollection), conexion))
            {
                conexion.Open();
                comando.ExecuteNonQuery();
            }
        }

        protected override string DbCreateDatabaseScript(string providerManifestToken, StoreItemCollection storeItemCollection)
        {
            return GeneradorDdl.Script(storeItemCollection);
        }

        /// <summary>
        /// Conexión a la base de datos de mantenimiento "postgres" del mismo servidor
        /// </summary>
        private static NpgsqlConnection ConexionAdministracion(NpgsqlConnectionStringBuilder datos)
        {
            var administracion = new NpgsqlConnectionStringBuilder(datos.ConnectionString) { Database = "postgres", Pooling = false };
            var conexion = new NpgsqlConnection(administracion.ConnectionString);
            conexion.Open();
            return conexion;
        }
    }

    /// <summary>
    /// Factoría de conexiones: DbContext recibe una cadena de conexión y la abre con Npgsql
    /// </summary>
    public class FactoriaConexionesNpgsql : IDbConnectionFactory
    {
        public DbConnection CreateConnection(string nameOrConnectionString)
        {
            return new NpgsqlConnection(nameOrConnectionString);
        }
    }
}
