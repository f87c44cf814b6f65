/*
 * Serves administrator records and manages the reference data around them: countries, provinces,
 * offer categories and subcategories, and paged lists of companies and candidates. Every method
 * forwards to a repository of the shared UnidadTrabajo passed to the constructor, which the
 * service then owns and disposes. The create, update and delete methods only forward to those
 * repositories and never call GrabarCambios themselves; a caller persists them by calling
 * GuardarCambios, on this service or on another holding the same unit of work.
 */
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SYSADEX.PortalEmpleo.Infraestructura.Datos;
using SYSADEX.PortalEmpleo.Dominio.Interfaces;
using SYSADEX.PortalEmpleo.Dominio;
using System.Data.Entity;

namespace SYSADEX.PortalEmpleo.Dominio.Servicio
{
    public class AdministradorServicio :IServicio<Administrador>, System.IDisposable
    {
        private UnidadTrabajo unidadTrabajo = null;
        /// <summary>
        /// Deferred query over the users repository that keeps only Administrador rows; it is built
        /// once, and each call to Obtener runs it afresh.
        /// </summary>
        private IQueryable<Administrador> query = null;

        public AdministradorServicio(UnidadTrabajo unidadTrabajo)
        {
            this.unidadTrabajo = unidadTrabajo;
            // OfType narrows the shared users set, so administrators live alongside companies and
            // candidates in the same repository.
            query = this.unidadTrabajo.Usuarios.Query().OfType<Administrador>();
        }
        public Administrador Obtener(int id)
        {
            // Returns null when no administrator has that UsuarioId, including when the id belongs
            // to a user of another type.
            return query.Where(p => p.UsuarioId == id)
                                .FirstOrDefault();
        }
        public void Borrar(Administrador obj)
        {
            unidadTrabajo.Usuarios.Borrar(obj); 
        }
        public void Actualizar(Administrador obj)
        {
            unidadTrabajo.Usuarios.Actualizar(obj); 
        }
        public void Anyadir(Administrador obj)
        {
            unidadTrabajo.Usuarios.Anyadir(obj); 
        }
        public void GuardarCambios()
        {
            unidadTrabajo.GrabarCambios();
        }
        /// <summary>
        /// Disposing this service also disposes the injected unit of work, so any other service
        /// sharing it can no longer use it.
        /// </summary>
        public void Dispose()
        {
            unidadTrabajo.Dispose();
        }

        public List<Empresa> ListarEmpresas(int? paginaActual,int? numeroResultados)
        {
            // AsEnumerable switches to LINQ to Objects, so every company row is loaded before Skip
            // and Take run in memory.
            var query = unidadTrabajo.Usuarios.Query().OfType<Empresa>().AsEnumerable();
            // Paging applies only when both values are given; if either is null, the whole list is
            // returned.
            if (paginaActual != null && numeroResultados != null)
            {
                // Pages are zero-based: page 2 with 10 results skips 20 rows and takes rows 21 to
                // 30, and page 0 starts at the first row.
                int offset = paginaActual.Value * numeroResultados.Value;
                query = query.Skip(offset).Take(numeroResultados.Value);    
            }
            return query.ToList();
        }

        /// <summary>
        /// Same zero-based, in-memory paging as ListarEmpresas, applied to candidates.
        /// </summary>
        public List<Candidato> ListarCandidatos(int? paginaActual, int? numeroResultados)
        {
            var query = unidadTrabajo.Usuarios.Query().OfType<Candidato>().AsEnumerable();
            if (paginaActual != null && numeroResultados != null)
            {
                int offset = paginaActual.Value * numeroResultados.Value;
                query = query.Skip(offset).Take(numeroResultados.Value);
            }
            return query.ToList();
        }

        public void CrearNuevoPais(Pais pais)
        {
            unidadTrabajo.Paises.Anyadir(pais);
        }
        public void BorrarPais(Pais pais)
        {
            unidadTrabajo.Paises.Borrar(pais);
        }
        public void ActualizarPais(Pais pais)
        {
            unidadTrabajo.Paises.Actualizar(pais);
        }

        public List<Pais> ListarPaises()
        {
            return unidadTrabajo.Paises.Query().ToList();
        }

        public void CrearNuevaProvincia(Provincia provincia)
        {
            unidadTrabajo.Provincias.Anyadir(provincia);
        }
        public void BorrarProvincia(Provincia provincia)
        {
            unidadTrabajo.Provincias.Borrar(provincia);
        }
        public void ActualizaProvincia(Provincia provincia)
        {
            unidadTrabajo.Provincias.Actualizar(provincia);
        }

        public List<Provincia> ListarProvincias(int idPais)
        {
            // Returns only the provinces whose PaisId matches, so an unknown country gives an
            // empty list.
            return unidadTrabajo.Provincias.Query().Where(p => p.PaisId == idPais).ToList();
        }

        public void CrearNuevaCategoriaOferta(CategoriaOferta categoria)
        {
            unidadTrabajo.CategoriasOfertas.Anyadir(categoria);
        }
        public void BorrarCategoriaOferta(CategoriaOferta categoria)
        {
            unidadTrabajo.CategoriasOfertas.Borrar(categoria);
        }
        public void ActualizarCategoriaOferta(CategoriaOferta categoria)
        {
            unidadTrabajo.CategoriasOfertas.Actualizar(categoria);
        }

        public void CrearNuevaSubcategoriaOferta(SubcategoriaOferta subcategoria)
        {
            unidadTrabajo.SubcategoriasOfertas.Anyadir(subcategoria);
        }
        public void BorrarSubcategoriaOferta(SubcategoriaOferta subcategoria)
        {
            unidadTrabajo.SubcategoriasOfertas.Borrar(subcategoria);
        }
        public void ActualizarSubcategoriaOferta(SubcategoriaOferta subcategoria)
        {
            unidadTrabajo.SubcategoriasOfertas.Actualizar(subcategoria);
        }
    }
}
