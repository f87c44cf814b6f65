/*
 * Generic data-access contract for reference types: IQueryable access, predicate search,
 * first-match lookup, add, update and delete, with GuardarCambios as a separate call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace SYSADEX.PortalEmpleo.Dominio.Interfaces
{
    public interface IRepositorio<T> where T : class
    {
        IQueryable<T> Query();
        IEnumerable<T> Buscar(Expression<Func<T, bool>> predicate);
        T Primer(Expression<Func<T, bool>> predicate);
        void Borrar(T obj);
        void Actualizar(T obj);
        void Anyadir(T obj);
        void GuardarCambios();
    }
}
