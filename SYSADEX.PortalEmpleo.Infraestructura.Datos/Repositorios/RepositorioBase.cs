/*
 * Generic data access over one entity set of a shared ContextoDA. The query methods build on the
 * context's set, while add, update and delete only change tracking state. Nothing reaches the
 * database until GuardarCambios calls SaveChanges, which also saves the changes staged by every
 * other repository on the same context.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Entity;
using System.Linq;
using System.Linq.Expressions;
using SYSADEX.PortalEmpleo.Dominio.Interfaces;
using SYSADEX.PortalEmpleo.Infraestructura.Datos.Modelo.Contexto;

namespace SYSADEX.PortalEmpleo.Infraestructura.Datos.Repositorios
{
    public class RepositorioBase<T> : IRepositorio<T>
        where T : class
    {
        #region Variables

        /// <summary>
        /// The context is received and shared, not owned: this class never disposes it.
        /// </summary>
        private ContextoDA contexto;
        #endregion

        #region Métodos públicos

        /// <summary>
        /// Consulta
        /// </summary>
        /// <returns>Consulta-Realizada</returns>
        public IQueryable<T> Query() 
        {
            // The query is deferred: it runs against the database only when enumerated, and the
            // context must still be alive then.
            return contexto.Set<T>().AsQueryable();
        }

        /// <summary>
        /// Búsqueda
        /// </summary>
        public IEnumerable<T> Buscar(Expression<Func<T, bool>> predicate)
        {
           // AsEnumerable still doesn't run the query. It executes when the caller enumerates the
           // result, which then happens in memory-side LINQ.
           return contexto.Set<T>().Where(predicate).AsEnumerable();
        }

        /// <summary>
        /// Búsqueda primero
        /// </summary>
        public T Primer(Expression<Func<T, bool>> predicate)
        {
            // This runs the query at once and returns null when no row matches.
            return contexto.Set<T>().Where(predicate).FirstOrDefault();
        }

        /// <summary>
        /// Borrar
        /// </summary>
        public void Borrar(T obj)
        {
            // Remove throws on an entity the context isn't tracking, so a detached one is attached
            // first.
            if ((contexto.Entry<T>(obj).State == System.Data.Entity.EntityState.Detached))
            {
                contexto.Set<T>().Attach(obj);
            }

            contexto.Set<T>().Remove(obj);
        }

        /// <summary>
        /// Actualizar
        /// </summary>
        /// <param name="obj"></param>
        public void Actualizar(T obj)
        {
            // Attach throws if another instance with the same key is already tracked. Setting
            // Modified makes SaveChanges update every mapped column, not only the changed ones.
            contexto.Set<T>().Attach(obj);
            contexto.Entry<T>(obj).State = System.Data.Entity.EntityState.Modified;
        }

        /// <summary>
        /// Anyadir
        /// </summary>
        /// <param name="obj"></param>
        public void Anyadir(T obj)
        {
            contexto.Set<T>().Add(obj);
        }

        /// <summary>
        /// Guarda los cambios
        /// </summary>
        public void GuardarCambios() 
        {
            // This saves every pending change in the shared context, not just those for T.
            contexto.SaveChanges();
        }

        #endregion

        #region Constructores

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="contextoDA"></param>
        public RepositorioBase(ContextoDA contextoDA) 
        {
            this.contexto = contextoDA;
        }

        #endregion
    }
}
