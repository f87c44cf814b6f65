// Sustituto (stand-in) de SQL Server y de su proveedor de Entity Framework 6 (EntityFramework.SqlServer):
// manifiesto con los tipos de PostgreSQL que usa el modelo del portal.
using System;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Metadata.Edm;
using System.IO;
using System.Xml;

namespace PostgreSqlEF6
{
    /// <summary>
    /// Manifiesto del proveedor: tipos de la base de datos y su correspondencia con los tipos EDM
    /// </summary>
    public class ManifiestoPostgreSql : DbXmlEnabledProviderManifest
    {
        public const string Token = "PostgreSQL";

        /// <summary>
        /// This manifest declares only these seven store types and no store functions, while the
        /// SQL Server manifest lists many more types and its SqlServer functions.
        /// </summary>
        private const string Xml =
@"<?xml version=""1.0"" encoding=""utf-8""?>
<ProviderManifest Namespace=""PostgreSql"" xmlns=""http://schemas.microsoft.com/ado/2006/04/edm/providermanifest"">
  <Types>
    <Type Name=""int4"" PrimitiveTypeKind=""Int32"" />
    <Type Name=""bool"" PrimitiveTypeKind=""Boolean"" />
    <Type Name=""float8"" PrimitiveTypeKind=""Double"" />
    <Type Name=""timestamp"" PrimitiveTypeKind=""DateTime"">
      <FacetDescriptions><Precision DefaultValue=""6"" Constant=""true"" /></FacetDescriptions>
    </Type>
    <Type Name=""varchar"" PrimitiveTypeKind=""String"">
      <FacetDescriptions>
        <MaxLength Minimum=""1"" Maximum=""10485760"" DefaultValue=""10485760"" Constant=""false"" />
        <Unicode DefaultValue=""true"" Constant=""true"" />
        <FixedLength DefaultValue=""false"" Constant=""true"" />
      </FacetDescriptions>
    </Type>
    <Type Name=""text"" PrimitiveTypeKind=""String"">
      <FacetDescriptions>
        <MaxLength DefaultValue=""1073741823"" Constant=""true"" />
        <Unicode DefaultValue=""true"" Constant=""true"" />
        <FixedLength DefaultValue=""false"" Constant=""true"" />
      </FacetDescriptions>
    </Type>
    <Type Name=""bytea"" PrimitiveTypeKind=""Binary"">
      <FacetDescriptions>
        <MaxLength DefaultValue=""1073741823"" Constant=""true"" />
        <FixedLength DefaultValue=""false"" Constant=""true"" />
      </FacetDescriptions>
    </Type>
  </Types>
  <Functions />
</ProviderManifest>";

        public ManifiestoPostgreSql()
            : base(XmlReader.Create(new StringReader(Xml)))
        {
        }

        public override TypeUsage GetEdmType(TypeUsage storeType)
        {
            var tipo = (PrimitiveType)storeType.EdmType;
            var edm = PrimitiveType.GetEdmPrimitiveType(tipo.PrimitiveTypeKind);
            switch (tipo.Name)
            {
                case "varchar":
                    return TypeUsage.CreateStringTypeUsage(edm, true, false, (int)storeType.Facets["MaxLength"].Value);
                case "text":
                    return TypeUsage.CreateStringTypeUsage(edm, true, false);
                case "bytea":
                    return TypeUsage.CreateBinaryTypeUsage(edm, false);
                default:
                    return TypeUsage.CreateDefaultTypeUsage(edm);
            }
        }

        public override TypeUsage GetStoreType(TypeUsage edmType)
        {
            var tipo = edmType.EdmType as PrimitiveType;
            switch (tipo == null ? (PrimitiveTypeKind?)null : tipo.PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Int32:
                    return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["int4"]);
                case PrimitiveTypeKind.Boolean:
                    return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["bool"]);
                case PrimitiveTypeKind.Double:
                    return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["float8"]);
                case PrimitiveTypeKind.DateTime:
                    return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["timestamp"]);
                case PrimitiveTypeKind.Binary:
                    return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["bytea"]);
                case PrimitiveTypeKind.String:
                    Facet longitud;
                    if (edmType.Facets.TryGetValue("MaxLength", false, out longitud) && !longitud.IsUnbounded && longitud.Value != null)
                    {
                        return TypeUsage.CreateStringTypeUsage(StoreTypeNameToStorePrimitiveType["varchar"], true, false, (int)longitud.Value);
                    }
                    return TypeUsage.CreateDefaultTypeUsage(StoreTypeNameToStorePrimitiveType["text"]);
                default:
                    throw new NotSupportedException("PostgreSqlEF6: tipo no admitido: " + edmType.EdmType.Name);
            }
        }

        protected override XmlReader GetDbInformation(string informationType)
        {
            // Any request for store schema information throws here, whereas the SQL Server
            // manifest returns its store schema definition and mapping XML.
            throw new NotSupportedException("PostgreSqlEF6: información no admitida: " + informationType);
        }
    }
}
