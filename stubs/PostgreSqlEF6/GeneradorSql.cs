// Sustituto (stand-in) de SQL Server y de su proveedor de Entity Framework 6 (EntityFramework.SqlServer):
// traduce a SQL de PostgreSQL los árboles de comandos que producen los trabajos del portal.
// Cada operación relacional es una subconsulta con alias; una forma que ningún trabajo produce lanza NotSupportedException.
using System;
using System.Collections.Generic;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Globalization;
using System.Linq;
using Npgsql;
using NpgsqlTypes;

namespace PostgreSqlEF6
{
    internal class GeneradorSql
    {
        /// <summary>
        /// Valor de una expresión: un texto SQL escalar o un registro de campos con nombre
        /// </summary>
        private class Valor
        {
            public string Sql;
            public List<KeyValuePair<string, Valor>> Campos;

            public Valor Campo(string nombre)
            {
                return Campos.First(c => c.Key == nombre).Value;
            }
        }

        private readonly NpgsqlCommand comando;
        private readonly Dictionary<string, Valor> variables = new Dictionary<string, Valor>();
        private int contador;

        public GeneradorSql(NpgsqlCommand comando)
        {
            this.comando = comando;
        }

        public static string Identificador(string nombre)
        {
            return "\"" + nombre.Replace("\"", "\"\"") + "\"";
        }

        public static string Tabla(EntitySetBase conjunto)
        {
            var entitySet = (EntitySet)conjunto;
            return Identificador(entitySet.Schema) + "." + Identificador(entitySet.Table ?? entitySet.Name);
        }

        public string Generar(DbCommandTree arbol)
        {
            switch (arbol.CommandTreeKind)
            {
                case DbCommandTreeKind.Query:
                    Valor forma;
                    return Relacion(((DbQueryCommandTree)arbol).Query, out forma);
                case DbCommandTreeKind.Insert:
                    var insercion = (DbInsertCommandTree)arbol;
                    var destino = LigarDestino(insercion.Target);
                    var clausulas = insercion.SetClauses.Cast<DbSetClause>().ToList();
                    return "INSERT INTO " + destino + (clausulas.Count == 0 ? " DEFAULT VALUES" :
                        " (" + string.Join(", ", clausulas.Select(c => Escalar(c.Property).Sql)) + ") VALUES (" +
                        string.Join(", ", clausulas.Select(c => Escalar(c.Value).Sql)) + ")") + Devolviendo(insercion.Returning);
                case DbCommandTreeKind.Update:
                    var actualizacion = (DbUpdateCommandTree)arbol;
                    destino = LigarDestino(actualizacion.Target);
                    clausulas = actualizacion.SetClauses.Cast<DbSetClause>().ToList();
                    if (clausulas.Count == 0)
                    {
                        throw new NotSupportedException("PostgreSqlEF6: UPDATE sin columnas");
                    }
                    return "UPDATE " + destino + " SET " +
                        string.Join(", ", clausulas.Select(c => Escalar(c.Property).Sql + " = " + Escalar(c.Value).Sql)) +
                        " WHERE " + Escalar(actualizacion.Predicate).Sql + Devolviendo(actualizacion.Returning);
                case DbCommandTreeKind.Delete:
                    var borrado = (DbDeleteCommandTree)arbol;
                    destino = LigarDestino(borrado.Target);
                    return "DELETE FROM " + destino + " WHERE " + Escalar(borrado.Predicate).Sql;
                default:
                    throw new NotSupportedException("PostgreSqlEF6: árbol de comandos no admitido: " + arbol.CommandTreeKind);
            }
        }

        /// <summary>
        /// La tabla de una inserción, actualización o borrado: sus columnas se nombran sin alias
        /// </summary>
        private string LigarDestino(DbExpressionBinding destino)
        {
            var conjunto = ((DbScanExpression)destino.Expression).Target;
            variables[destino.VariableName] = Columnas(conjunto, Identificador);
            return Tabla(conjunto);
        }

        /// <summary>
        /// Registro con un campo por columna de la tabla, escrito como diga columna
        /// </summary>
        private static Valor Columnas(EntitySetBase conjunto, Func<string, string> columna)
        {
            return new Valor
            {
                Campos = conjunto.ElementType.Members.Select(m => new KeyValuePair<string, Valor>(m.Name, new Valor { Sql = columna(m.Name) })).ToList()
            };
        }

        private string Devolviendo(DbExpression devolucion)
        {
            if (devolucion == null)
            {
                return "";
            }
            return " RETURNING " + string.Join(", ", Escalar(devolucion).Campos.Select(c => c.Value.Sql + " AS " + Identificador(c.Key)));
        }

        #region Expresiones relacionales

        /// <summary>
        /// Traduce una expresión de colección a una sentencia SELECT; forma dice qué columna tiene cada campo de sus filas
        /// </summary>
        private string Relacion(DbExpression expresion, out Valor forma)
        {
            string origen, alias, alias2;
            List<string> columnas;
            Valor forma2;
            switch (expresion.ExpressionKind)
            {
                case DbExpressionKind.Scan:
                    var conjunto = ((DbScanExpression)expresion).Target;
                    forma = Columnas(conjunto, nombre => nombre);
                    return "SELECT * FROM " + Tabla(conjunto);

                case DbExpressionKind.NewInstance:
                    var elementos = ((DbNewInstanceExpression)expresion).Arguments;
                    if (elementos.Count != 1)
                    {
                        throw new NotSupportedException("PostgreSqlEF6: colección de " + elementos.Count + " elementos");
                    }
                    columnas = new List<string>();
                    forma = Aplanar(Escalar(elementos[0]), columnas);
                    return "SELECT " + string.Join(", ", columnas);

                case DbExpressionKind.Filter:
                    var filtro = (DbFilterExpression)expresion;
                    origen = Ligar(filtro.Input, out alias, out forma);
                    return "SELECT " + alias + ".* FROM " + origen + " WHERE " + Escalar(filtro.Predicate).Sql;

                case DbExpressionKind.Project:
                    var proyeccion = (DbProjectExpression)expresion;
                    origen = Ligar(proyeccion.Input, out alias, out forma);
                    columnas = new List<string>();
                    forma = Aplanar(Escalar(proyeccion.Projection), columnas);
                    return "SELECT " + string.Join(", ", columnas) + " FROM " + origen;

                case DbExpressionKind.Sort:
                    var orden = (DbSortExpression)expresion;
                    origen = Ligar(orden.Input, out alias, out forma);
                    return "SELECT " + alias + ".* FROM " + origen + OrdenarPor(orden.SortOrder);

                case DbExpressionKind.Skip:
                    var salto = (DbSkipExpression)expresion;
                    origen = Ligar(salto.Input, out alias, out forma);
                    return "SELECT " + alias + ".* FROM " + origen + OrdenarPor(salto.SortOrder) + " OFFSET " + Escalar(salto.Count).Sql;

                case DbExpressionKind.Limit:
                    var limite = (DbLimitExpression)expresion;
                    // A LIMIT that keeps ties throws here, whereas the SQL Server provider writes
                    // it as TOP (n) WITH TIES.
                    if (limite.WithTies)
                    {
                        throw new NotSupportedException("PostgreSqlEF6: LIMIT WITH TIES");
                    }
                    origen = Subconsulta(limite.Argument, out alias, out forma);
                    return "SELECT " + alias + ".* FROM " + origen + " LIMIT " + Escalar(limite.Limit).Sql;

                case DbExpressionKind.InnerJoin:
                case DbExpressionKind.LeftOuterJoin:
                    var union = (DbJoinExpression)expresion;
                    origen = Ligar(union.Left, out alias, out forma) +
                        (expresion.ExpressionKind == DbExpressionKind.InnerJoin ? " INNER JOIN " : " LEFT OUTER JOIN ") +
                        Ligar(union.Right, out alias2, out forma2) + " ON " + Escalar(union.JoinCondition).Sql;
                    return SeleccionFilas(new[] { union.Left, union.Right }, origen, out forma);

                case DbExpressionKind.UnionAll:
                    var binaria = (DbBinaryExpression)expresion;
                    string izquierda = Subconsulta(binaria.Left, out alias, out forma);
                    string derecha = Subconsulta(binaria.Right, out alias2, out forma2);
                    columnas = new List<string>();
                    forma = Aplanar(Referencia(forma, alias), columnas);
                    return "SELECT " + string.Join(", ", columnas) + " FROM " + izquierda + " UNION ALL " +
                        "SELECT " + string.Join(", ", Hojas(Referencia(forma2, alias2))) + " FROM " + derecha;

                case DbExpressionKind.GroupBy:
                    var agrupacion = (DbGroupByExpression)expresion;
                    origen = Subconsulta(agrupacion.Input.Expression, out alias, out forma);
                    variables[agrupacion.Input.VariableName] = Referencia(forma, alias);
                    variables[agrupacion.Input.GroupVariableName] = Referencia(forma, alias);
                    var claves = agrupacion.Keys.Select(k => Escalar(k).Sql).ToList();
                    var valores = claves.Concat(agrupacion.Aggregates.Select(Agregado)).ToList();
                    var propiedades = ((RowType)((CollectionType)agrupacion.ResultType.EdmType).TypeUsage.EdmType).Properties;
                    columnas = new List<string>();
                    forma = Aplanar(new Valor
                    {
                        Campos = propiedades.Select((p, i) => new KeyValuePair<string, Valor>(p.Name, new Valor { Sql = valores[i] })).ToList()
                    }, columnas);
                    return "SELECT " + string.Join(", ", columnas) + " FROM " + origen + (claves.Count > 0 ? " GROUP BY " + string.Join(", ", claves) : "");

                default:
                    // Relational kinds outside this switch, such as Distinct, Except, Intersect,
                    // CrossJoin, FullOuterJoin, CrossApply and OuterApply, throw
                    // NotSupportedException here, while the SQL Server provider translates them.
                    throw new NotSupportedException("PostgreSqlEF6: expresión relacional no admitida: " + expresion.ExpressionKind);
            }
        }

        /// <summary>
        /// Las filas de una unión o aplicación: un registro con un campo por variable, sus columnas renombradas
        /// </summary>
        private string SeleccionFilas(IEnumerable<DbExpressionBinding> entradas, string origen, out Valor forma)
        {
            var columnas = new List<string>();
            forma = Aplanar(new Valor
            {
                Campos = entradas.Select(e => new KeyValuePair<string, Valor>(e.VariableName, variables[e.VariableName])).ToList()
            }, columnas);
            return "SELECT " + string.Join(", ", columnas) + " FROM " + origen;
        }

        private string Ligar(DbExpressionBinding entrada, out string alias, out Valor forma)
        {
            var origen = Subconsulta(entrada.Expression, out alias, out forma);
            variables[entrada.VariableName] = Referencia(forma, alias);
            return origen;
        }

        private string Subconsulta(DbExpression expresion, out string alias, out Valor forma)
        {
            var sql = Relacion(expresion, out forma);
            alias = Identificador("t" + (++contador));
            return "(" + sql + ") AS " + alias;
        }

        private string OrdenarPor(IList<DbSortClause> claves)
        {
            return " ORDER BY " + string.Join(", ", claves.Select(c => Escalar(c.Expression).Sql + (c.Ascending ? " ASC" : " DESC")));
        }

        private string Agregado(DbAggregate agregado)
        {
            var funcion = agregado as DbFunctionAggregate;
            // Only a non-distinct Edm.Count is accepted, whereas the SQL Server provider also
            // translates Sum, Avg, Min, Max, BigCount and DISTINCT aggregates.
            if (funcion == null || funcion.Function.FullName != "Edm.Count" || funcion.Distinct)
            {
                throw new NotSupportedException("PostgreSqlEF6: agregado no admitido");
            }
            return "CAST(COUNT(" +
                string.Join(", ", funcion.Arguments.Select(a => Escalar(a).Sql)) + ") AS " + TipoPg(funcion.ResultType) + ")";
        }

        /// <summary>
        /// Da un nombre de columna a cada hoja del valor; columnas recibe "expresión AS nombre"
        /// </summary>
        private Valor Aplanar(Valor valor, List<string> columnas)
        {
            if (valor.Campos == null)
            {
                var nombre = "c" + (++contador);
                columnas.Add(valor.Sql + " AS " + Identificador(nombre));
                return new Valor { Sql = nombre };
            }
            return new Valor { Campos = valor.Campos.Select(c => new KeyValuePair<string, Valor>(c.Key, Aplanar(c.Value, columnas))).ToList() };
        }

        private static IEnumerable<string> Hojas(Valor forma)
        {
            return forma.Campos == null ? new[] { forma.Sql } : forma.Campos.SelectMany(c => Hojas(c.Value));
        }

        private static Valor Referencia(Valor forma, string alias)
        {
            if (forma.Campos == null)
            {
                return new Valor { Sql = alias + "." + Identificador(forma.Sql) };
            }
            return new Valor { Campos = forma.Campos.Select(c => new KeyValuePair<string, Valor>(c.Key, Referencia(c.Value, alias))).ToList() };
        }

        #endregion

        #region Expresiones escalares

        private Valor Escalar(DbExpression expresion)
        {
            return EsRegistro(expresion) ? Registro(expresion) : new Valor { Sql = Sql(expresion) };
        }

        private static bool EsRegistro(DbExpression expresion)
        {
            return expresion.ResultType.EdmType is RowType || expresion.ResultType.EdmType is EntityType;
        }

        private Valor Registro(DbExpression expresion)
        {
            switch (expresion.ExpressionKind)
            {
                case DbExpressionKind.VariableReference:
                    return variables[((DbVariableReferenceExpression)expresion).VariableName];
                case DbExpressionKind.Property:
                    var propiedad = (DbPropertyExpression)expresion;
                    return Registro(propiedad.Instance).Campo(propiedad.Property.Name);
                case DbExpressionKind.NewInstance:
                    var registro = (DbNewInstanceExpression)expresion;
                    var miembros = ((StructuralType)expresion.ResultType.EdmType).Members;
                    return new Valor
                    {
                        Campos = registro.Arguments.Select((a, i) => new KeyValuePair<string, Valor>(miembros[i].Name, Escalar(a))).ToList()
                    };
                default:
                    throw new NotSupportedException("PostgreSqlEF6: registro no admitido: " + expresion.ExpressionKind);
            }
        }

        private string Sql(DbExpression expresion)
        {
            switch (expresion.ExpressionKind)
            {
                case DbExpressionKind.Constant:
                    return Constante(((DbConstantExpression)expresion).Value, expresion.ResultType);
                case DbExpressionKind.Null:
                    return "CAST(NULL AS " + TipoPg(expresion.ResultType) + ")";
                case DbExpressionKind.ParameterReference:
                    return "@" + ((DbParameterReferenceExpression)expresion).ParameterName;
                case DbExpressionKind.VariableReference:
                case DbExpressionKind.Property:
                    return Registro(expresion).Sql;
                case DbExpressionKind.Equals:
                    return Binaria(expresion, " = ");
                case DbExpressionKind.NotEquals:
                    return Binaria(expresion, " <> ");
                case DbExpressionKind.LessThan:
                    return Binaria(expresion, " < ");
                case DbExpressionKind.LessThanOrEquals:
                    return Binaria(expresion, " <= ");
                case DbExpressionKind.GreaterThan:
                    return Binaria(expresion, " > ");
                case DbExpressionKind.GreaterThanOrEquals:
                    return Binaria(expresion, " >= ");
                case DbExpressionKind.And:
                    return Binaria(expresion, " AND ");
                case DbExpressionKind.Or:
                    return Binaria(expresion, " OR ");
                case DbExpressionKind.Not:
                    return "(NOT " + Sql(((DbNotExpression)expresion).Argument) + ")";
                case DbExpressionKind.IsNull:
                    var argumento = ((DbIsNullExpression)expresion).Argument;
                    return "(" + string.Join(" AND ", Hojas(Escalar(argumento)).Select(h => h + " IS NULL")) + ")";
                case DbExpressionKind.Case:
                    var caso = (DbCaseExpression)expresion;
                    return "(CASE" + string.Concat(caso.When.Select((w, i) => " WHEN " + Sql(w) + " THEN " + Sql(caso.Then[i]))) +
                        " ELSE " + Sql(caso.Else) + " END)";
                case DbExpressionKind.Like:
                    var like = (DbLikeExpression)expresion; // sin distinguir mayúsculas, como la intercalación de SQL Server
                    return "(" + Sql(like.Argument) + " ILIKE " + Sql(like.Pattern) +
                        (like.Escape.ExpressionKind == DbExpressionKind.Null ? "" : " ESCAPE " + Sql(like.Escape)) + ")";
                case DbExpressionKind.Function:
                    return Funcion((DbFunctionExpression)expresion);
                case DbExpressionKind.IsEmpty:
                    Valor forma;
                    return "(NOT EXISTS (" + Relacion(((DbIsEmptyExpression)expresion).Argument, out forma) + "))";
                default:
                    // Arithmetic, Cast, In and type tests fall into this default and throw, while
                    // the SQL Server provider translates them.
                    throw new NotSupportedException("PostgreSqlEF6: expresión no admitida: " + expresion.ExpressionKind);
            }
        }

        private string Binaria(DbExpression expresion, string operador)
        {
            var binaria = (DbBinaryExpression)expresion;
            return "(" + Sql(binaria.Left) + operador + Sql(binaria.Right) + ")";
        }

        private string Funcion(DbFunctionExpression funcion)
        {
            var argumentos = funcion.Arguments.Select(Sql).ToList();
            // Only the canonical Edm.Concat is translated, as ||. Any other function throws,
            // whereas the SQL Server provider maps the canonical functions, such as Length,
            // Substring, ToUpper and the date parts, as well as its own SqlServer store functions.
            if (funcion.Function.NamespaceName == "Edm")
            {
                switch (funcion.Function.Name)
                {
                    case "Concat":
                        return "(" + string.Join(" || ", argumentos) + ")";
                }
            }
            throw new NotSupportedException("PostgreSqlEF6: función no admitida: " + funcion.Function.FullName);
        }

        /// <summary>
        /// Números y booleanos van en el texto; el resto de constantes, como parámetros
        /// </summary>
        private string Constante(object valor, TypeUsage tipo)
        {
            // Strings, dates, byte arrays and any other constant that is not a bool, Int32 or
            // Double become extra command parameters. Each is named cte plus the current parameter
            // count, so with two parameters already present the next is cte2. The SQL Server
            // provider instead writes such constants into the SQL text as literals.
            switch (Type.GetTypeCode(valor.GetType()))
            {
                case TypeCode.Boolean:
                    return (bool)valor ? "TRUE" : "FALSE";
                case TypeCode.Int32:
                    return "CAST(" + Convert.ToString(valor, CultureInfo.InvariantCulture) + " AS " + TipoPg(tipo) + ")";
                case TypeCode.Double:
                    return "CAST(" + ((double)valor).ToString("R", CultureInfo.InvariantCulture) + " AS float8)";
                default:
                    var nombre = "cte" + comando.Parameters.Count;
                    comando.Parameters.Add(new NpgsqlParameter(nombre, TipoNpgsql(tipo)) { Value = valor });
                    return "@" + nombre;
            }
        }

        #endregion

        #region Tipos

        public static NpgsqlDbType TipoNpgsql(TypeUsage tipo)
        {
            // Only six primitive kinds are mapped here. Int64, Decimal, Guid, Byte, Int16, Time
            // and DateTimeOffset throw, though the SQL Server provider supports them.
            switch (((PrimitiveType)tipo.EdmType).PrimitiveTypeKind)
            {
                case PrimitiveTypeKind.Boolean: return NpgsqlDbType.Boolean;
                case PrimitiveTypeKind.Int32: return NpgsqlDbType.Integer;
                case PrimitiveTypeKind.Double: return NpgsqlDbType.Double;
                case PrimitiveTypeKind.String: return NpgsqlDbType.Text;
                case PrimitiveTypeKind.DateTime: return NpgsqlDbType.Timestamp;
                case PrimitiveTypeKind.Binary: return NpgsqlDbType.Bytea;
                default: throw new NotSupportedException("PostgreSqlEF6: tipo no admitido: " + tipo.EdmType.Name);
            }
        }

        private static string TipoPg(TypeUsage tipo)
        {
            switch (TipoNpgsql(tipo))
            {
                case NpgsqlDbType.Boolean: return "bool";
                case NpgsqlDbType.Integer: return "int4";
                case NpgsqlDbType.Double: return "float8";
                case NpgsqlDbType.Text: return "text";
                case NpgsqlDbType.Timestamp: return "timestamp";
                default: return "bytea";
            }
        }

        #endregion
    }
}
