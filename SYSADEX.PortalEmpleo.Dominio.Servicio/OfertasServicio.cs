/*
 * Reads and edits job offers and runs the public offer search through the Entity Framework unit of
 * work passed to the constructor. The search is two methods built in parallel: one builds an
 * Entity SQL query for a sorted page of active offers, and the other builds the same WHERE clause
 * to count all matches, so a caller can show page N of M. Both add a filter only when its value is
 * present and positive, and both bind keywords as numbered parameters whose names must match the
 * placeholders written into the query text. Edits are only forwarded to the repository and are
 * persisted when GuardarCambios is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SYSADEX.PortalEmpleo.Infraestructura.Datos;
using SYSADEX.PortalEmpleo.Dominio.Interfaces;
using SYSADEX.PortalEmpleo.Dominio;
using System.Data.Entity;
using System.Data.Entity.Core.Objects;
using System.Text;

namespace SYSADEX.PortalEmpleo.Dominio.Servicio
{
    public class OfertasServicio : IServicio<OfertaTrabajo>, IDisposable
    {
        private UnidadTrabajo unidadTrabajo = null;
        /// <summary>
        /// Deferred base query over the offers repository, reused by Obtener to build a new
        /// filtered query on each call.
        /// </summary>
        private IQueryable<OfertaTrabajo> query = null;

        public OfertasServicio(UnidadTrabajo unidadTrabajo)
        {
            this.unidadTrabajo = unidadTrabajo;
            query = this.unidadTrabajo.OfertasTrabajo.Query();
        }

        public OfertaTrabajo Obtener(int id)
        {
            IQueryable<OfertaTrabajo> principalQuery;
            // Turns off lazy loading on the shared context so the listed relations come only from
            // the Include calls below; the setting stays off for later queries through that
            // context.
            unidadTrabajo.ContextoDA.Configuration.LazyLoadingEnabled = false; 
            principalQuery = query.Include(p => p.Pais).Include(p => p.Provincia).Include(p => p.CategoriaOferta).Include(p => p.SubcategoriaOferta).Include(p => p.TestOferta).Include(p => p.InscripcionesCandidatos).Include(p => p.Empresa);                
            principalQuery = principalQuery.Where(o => o.OfertaTrabajoId == id);
            // Returns null when no offer has that id.
            return principalQuery.FirstOrDefault();
        }

        /// <summary>
        /// numeroPagina is one-based and numeroResultados is the page size; null, zero or negative
        /// filter values are ignored, and only active offers are returned.
        /// </summary>
        public List<OfertaTrabajo> ObtenerOfertasTrabajoFiltraje(int numeroPagina, int numeroResultados, string orderByColumna, string tipoOrden, string palabrasClave, int? idEmpresa, int? idPais, int? idProvincia, int? idCategoriaOferta, int? idsubcategoriaOferta, double? rangoMinSalarial, double? rangoMaxSalarial)
        {
            var contexto = ((System.Data.Entity.Infrastructure.IObjectContextAdapter)this.unidadTrabajo.ContextoDA).ObjectContext;
            StringBuilder sbQuery = new StringBuilder();
            sbQuery.Append("SELECT VALUE ofertas FROM ContextoDA.OfertasTrabajo AS ofertas WHERE ofertas.EstaActiva = true");
            // Splitting on spaces with RemoveEmptyEntries means a word like "java" matches any
            // description containing it, and extra spaces add no empty terms.
            if (!String.IsNullOrWhiteSpace(palabrasClave))
            {
                sbQuery.Append(" AND (");
                var arrayPalabra = palabrasClave.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                string palabrasTemporal = "";
                int numPalabra = 0;
                foreach (var palabra in arrayPalabra)
                {
                    // Every term is written with a leading OR so that all of them can be joined
                    // without special-casing the first one.
                    palabrasTemporal = palabrasTemporal + "OR ofertas.Descripcion LIKE '%'+ @palabra" + numPalabra +"+'%'";
                    numPalabra++;
                }
                // Drops the leading "OR": for "java sql" this yields "(ofertas.Descripcion LIKE
                // '%'+ @palabra0+'%'OR ofertas.Descripcion LIKE '%'+ @palabra1+'%')".
                sbQuery.Append(palabrasTemporal.Substring(2));
                sbQuery.Append(") ");
            }
            // Each condition here must match the parameter block below: a placeholder without a
            // bound value, or a bound value without a placeholder, makes the query fail.
            if ( idEmpresa != null && idEmpresa.Value > 0)
                sbQuery.Append(" AND ofertas.EmpresaId = @empresaId");
            if (idPais != null && idPais.Value > 0)
                sbQuery.Append(" AND ofertas.PaisID = @paisId");
            if (idProvincia != null && idProvincia.Value > 0)
                sbQuery.Append(" AND ofertas.ProvinciaID = @provinciaId");
            if (idCategoriaOferta != null && idCategoriaOferta.Value > 0)
                sbQuery.Append(" AND ofertas.CategoriaOfertaId = @categoriaOfertaId");
            if (idsubcategoriaOferta != null && idsubcategoriaOferta.Value > 0)
                sbQuery.Append(" AND ofertas.SubcategoriaOfertaId = @SubcategoriaOfertaId");
            if (rangoMinSalarial != null && rangoMinSalarial.Value > 0)
                sbQuery.Append(" AND ofertas.SueldoMin >= @sueldoMin");
            if (rangoMaxSalarial != null && rangoMaxSalarial.Value > 0)
                sbQuery.Append(" AND ofertas.SueldoMax <= @sueldoMax ");

            // The column name is spliced into the text rather than bound, so only letters, digits
            // and underscores are accepted; anything else, or an empty value, falls back to
            // OfertaTrabajoId.
            if (String.IsNullOrEmpty(orderByColumna) || !orderByColumna.All(c => Char.IsLetterOrDigit(c) || c == '_'))
                orderByColumna = "OfertaTrabajoId";
            // Only "DESC" in any letter case, ignoring surrounding spaces, sorts descending; null
            // or any other text sorts ascending.
            string orden = "DESC".Equals(tipoOrden == null ? null : tipoOrden.Trim(), StringComparison.OrdinalIgnoreCase) ? "DESC" : "ASC";
            // Sorting comes before SKIP and LIMIT so that pages are taken from a stable order.
            sbQuery.Append(" ORDER BY ofertas." + orderByColumna + " " + orden + " SKIP @indice LIMIT @numResults");

            // Include loads each offer's Empresa and Provincia together with the page.
            var consulta = contexto.CreateQuery<OfertaTrabajo>(sbQuery.ToString()).Include("Empresa").Include("Provincia");
            int indice = 0;
            if (numeroPagina > 0)
            {
                // Page 3 with 10 results gives indice 20; page 0 or a negative page gives 0, the
                // same as page 1.
                indice = (numeroPagina - 1) * numeroResultados;
            }
            consulta.Parameters.Add(new ObjectParameter("indice", indice));
            consulta.Parameters.Add(new ObjectParameter("numResults", numeroResultados));
            // The words are split again exactly as above so that palabra0, palabra1 and the rest
            // line up with the placeholders written into the query.
            if (!String.IsNullOrWhiteSpace(palabrasClave))
            {
                int numPalabra = 0;
                var arrayPalabra = palabrasClave.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var palabra in arrayPalabra)
                {                    
                    consulta.Parameters.Add(new ObjectParameter("palabra" + numPalabra, palabra));
                    numPalabra++;
                }
            }
            if (idEmpresa != null && idEmpresa.Value > 0)            
                consulta.Parameters.Add(new ObjectParameter("empresaId", idEmpresa.Value)); 
            if (idPais != null && idPais.Value > 0)            
                consulta.Parameters.Add(new ObjectParameter("paisId", idPais.Value));            
            if (idProvincia != null && idProvincia.Value > 0)            
                consulta.Parameters.Add(new ObjectParameter("provinciaId", idProvincia.Value));            
            if (idCategoriaOferta != null && idCategoriaOferta.Value > 0)            
                consulta.Parameters.Add(new ObjectParameter("categoriaOfertaId", idCategoriaOferta.Value));            
            if (idsubcategoriaOferta != null && idsubcategoriaOferta.Value > 0)            
                consulta.Parameters.Add(new ObjectParameter("SubcategoriaOfertaId", idsubcategoriaOferta.Value));
            if (rangoMinSalarial != null && rangoMinSalarial.Value > 0)
                consulta.Parameters.Add(new ObjectParameter("sueldoMin", rangoMinSalarial.Value));
            if (rangoMaxSalarial != null && rangoMaxSalarial.Value > 0)
                consulta.Parameters.Add(new ObjectParameter("sueldoMax", rangoMaxSalarial.Value));

            // The query runs only here, when the list is materialised.
            return consulta.ToList();
        }

        /// <summary>
        /// Takes the same filters as ObtenerOfertasTrabajoFiltraje without the paging and sort
        /// arguments; the two must stay in step so the count matches the pages.
        /// </summary>
        public int NumeroOfertasTrabajoFiltraje(string palabrasClave, int? idEmpresa, int? idPais, int? idProvincia, int? idCategoriaOferta, int? idsubcategoriaOferta, double? rangoMinSalarial, double? rangoMaxSalarial)
        {
            var contexto = ((System.Data.Entity.Infrastructure.IObjectContextAdapter)this.unidadTrabajo.ContextoDA).ObjectContext;
            StringBuilder sbQuery = new StringBuilder();
            // Counts active offers under the same WHERE clause, with no ORDER BY, SKIP or LIMIT.
            sbQuery.Append("SELECT VALUE COUNT(ofertas.OfertaTrabajoId) FROM ContextoDA.OfertasTrabajo AS ofertas WHERE ofertas.EstaActiva = true");
            if (!String.IsNullOrWhiteSpace(palabrasClave))
            {
                sbQuery.Append(" AND (");
                var arrayPalabra = palabrasClave.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                string palabrasTemporal = "";
                int numPalabra = 0;
                foreach (var palabra in arrayPalabra)
                {
                    palabrasTemporal = palabrasTemporal + "OR ofertas.Descripcion LIKE '%'+ @palabra" + numPalabra + "+'%'";
                    numPalabra++;
                }
                sbQuery.Append(palabrasTemporal.Substring(2));
                sbQuery.Append(") ");
            }

            if (idEmpresa != null && idEmpresa.Value > 0)
                sbQuery.Append(" AND ofertas.EmpresaId = @empresaId");
            if (idPais != null && idPais.Value > 0)
                sbQuery.Append(" AND ofertas.PaisID = @paisId");
            if (idProvincia != null && idProvincia.Value > 0)
                sbQuery.Append(" AND ofertas.ProvinciaID = @provinciaId");
            if (idCategoriaOferta != null && idCategoriaOferta.Value > 0)
                sbQuery.Append(" AND ofertas.CategoriaOfertaId = @categoriaOfertaId");
            if (idsubcategoriaOferta != null && idsubcategoriaOferta.Value > 0)
                sbQuery.Append(" AND ofertas.SubcategoriaOfertaId = @SubcategoriaOfertaId");
            if (rangoMinSalarial != null && rangoMinSalarial.Value > 0)
                sbQuery.Append(" AND ofertas.SueldoMin >= @sueldoMin");
            if (rangoMaxSalarial != null && rangoMaxSalarial.Value > 0)
                sbQuery.Append(" AND ofertas.SueldoMax <= @sueldoMax ");

            // Only the filter parameters are bound here, since this query has no @indice or
            // @numResults placeholders.
            var consulta = contexto.CreateQuery<int>(sbQuery.ToString());
            
            if (!String.IsNullOrWhiteSpace(palabrasClave))
            {
                int numPalabra = 0;
                var arrayPalabra = palabrasClave.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (var palabra in arrayPalabra)
                {
                    consulta.Parameters.Add(new ObjectParameter("palabra" + numPalabra, palabra));
                    numPalabra++;
                }
            }
            if (idEmpresa != null && idEmpresa.Value > 0)
                consulta.Parameters.Add(new ObjectParameter("empresaId", idEmpresa.Value));
            if (idPais != null && idPais.Value > 0)
                consulta.Parameters.Add(new ObjectParameter("paisId", idPais.Value));
            if (idProvincia != null && idProvincia.Value > 0)
                consulta.Parameters.Add(new ObjectParameter("provinciaId", idProvincia.Value));
            if (idCategoriaOferta != null && idCategoriaOferta.Value > 0)
                consulta.Parameters.Add(new ObjectParameter("categoriaOfertaId", idCategoriaOferta.Value));
            if (idsubcategoriaOferta != null && idsubcategoriaOferta.Value > 0)
                consulta.Parameters.Add(new ObjectParameter("SubcategoriaOfertaId", idsubcategoriaOferta.Value));
            if (rangoMinSalarial != null && rangoMinSalarial.Value > 0)
                consulta.Parameters.Add(new ObjectParameter("sueldoMin", rangoMinSalarial.Value));
            if (rangoMaxSalarial != null && rangoMaxSalarial.Value > 0)
                consulta.Parameters.Add(new ObjectParameter("sueldoMax", rangoMaxSalarial.Value));

            // COUNT returns a single value, so First reads it, and it is 0 when nothing matches.
            return consulta.First();
        }

        public List<InscripcionCandidato> ObtenerInscripcionesOferta(int idOferta)
        {
            // Loads every sign-up for the offer together with its candidate and offer; an unknown
            // id gives an empty list.
            return unidadTrabajo.InscripcionesCandidato.Query().Include(p => p.Candidato).Include(p => p.OfertaTrabajo).Where(i => i.OfertaTrabajoId == idOferta).ToList();
        }

        public void Borrar(OfertaTrabajo obj)
        {
            unidadTrabajo.OfertasTrabajo.Borrar(obj);
        }
        public void Actualizar(OfertaTrabajo obj)
        {
            unidadTrabajo.OfertasTrabajo.Actualizar(obj);
        }
        public void Anyadir(OfertaTrabajo obj)
        { 
            unidadTrabajo.OfertasTrabajo.Anyadir(obj);
        }
        public void GuardarCambios()
        {
            unidadTrabajo.GrabarCambios();
        }
        public void Dispose()
        {
            // Disposing this service also disposes the injected unit of work, including the
            // context used by the search methods.
            unidadTrabajo.Dispose();
        }
    }
}
