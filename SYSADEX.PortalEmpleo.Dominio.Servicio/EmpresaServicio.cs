/*
 * Company-side domain service over one UnidadTrabajo: it handles company accounts, their job
 * offers, the applications to those offers, offer tests, and read-only candidate profiles. Every
 * method reads or writes through repositories on that single unit of work. GuardarCambios is the
 * only method that calls GrabarCambios, so callers run it after the other calls if the changes are
 * to be written. Company lookups reuse the Empresa query built in the constructor, and disposing
 * the service disposes the unit of work it was given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYSADEX.PortalEmpleo.Dominio.Interfaces;
using SYSADEX.PortalEmpleo.Infraestructura.Datos;
using System.Data.Entity;
using SYSADEX.PortalEmpleo.Dominio.Servicio.Ofertas;

namespace SYSADEX.PortalEmpleo.Dominio.Servicio
{
	public class EmpresaServicio : IServicio<Empresa>, IDisposable
	{
		/// <summary>
		/// Supplied by the caller but disposed by this class, so the unit of work must not be used
		/// after Dispose.
		/// </summary>
		UnidadTrabajo unidadTrabajo = null;
		IQueryable<Empresa> query = null;

		public EmpresaServicio(UnidadTrabajo unidadTrabajo)
		{
			this.unidadTrabajo = unidadTrabajo;
			// Deferred query of users narrowed to the Empresa subtype. Obtener, the login check
			// and GeneraPasswordAleatorio each run it anew.
			this.query = this.unidadTrabajo.Usuarios.Query().OfType<Empresa>();
		}

		public Empresa Obtener(int id)
		{
			return query.Where(p => p.UsuarioId == id).FirstOrDefault();
		}

		public void Borrar(Empresa obj)
		{
			unidadTrabajo.Usuarios.Borrar(obj);
		}

		public void Actualizar(Empresa obj)
		{
			unidadTrabajo.Usuarios.Actualizar(obj);
		}

		public void Anyadir(Empresa obj)
		{
			unidadTrabajo.Usuarios.Anyadir(obj);
		}

		public void GuardarCambios()
		{
			unidadTrabajo.GrabarCambios();
		}

		public void Dispose()
		{
			this.unidadTrabajo.Dispose();
		}

		public bool CompruebaLoginCandidato(string email, string contrasenya)
		{
			// The email filter runs in the database. AsEnumerable moves the hash check into
			// memory, since CompruebaClave cannot be translated to SQL. The result is false when
			// no company has that email or when CompruebaClave rejects every stored hash (for
			// example a null password or an empty hash).
			return query.Where(p => p.Email == email).AsEnumerable().Any(p => Utiles.Util.CompruebaClave(contrasenya, p.Clave));
		}

		public string GeneraPasswordAleatorio(int idEmpresa)
		{
			string password;
			Empresa empresa;

			// The plain password is returned to the caller, and only its salted hash is stored on
			// the entity. This method does not call GuardarCambios.
			password = Utiles.Util.GeneraStringAleatorio();
			empresa = query.Where(p => p.UsuarioId == idEmpresa).FirstOrDefault();

			empresa.Clave = Utiles.Util.CalculaHashClave(password);

			return password;
		}

		public void PublicarNuevaOferta(OfertaTrabajo oferta)
		{
			oferta.FechaAlta = DateTime.Now;

			// An id of 0 stands for "not chosen", so these foreign keys become null and no
			// reference to row 0 is stored. For example, PaisId 0 with ProvinciaId 5 keeps only
			// the province.
			if (oferta.CategoriaOfertaId == 0)
				oferta.CategoriaOfertaId = null;

			if (oferta.SubcategoriaOfertaId == 0)
				oferta.SubcategoriaOfertaId = null;

			if (oferta.PaisId == 0)
				oferta.PaisId = null;

			if (oferta.ProvinciaId == 0)
				oferta.ProvinciaId = null;

			unidadTrabajo.OfertasTrabajo.Anyadir(oferta);
		}

		public void EliminarOfertaPublicada(OfertaTrabajo oferta)
		{
			unidadTrabajo.OfertasTrabajo.Borrar(oferta);
		}

		public void ActualizarOfertaPublicada(OfertaTrabajo oferta)
		{
			// FechaBaja is stamped whenever the offer is saved as inactive. Reactivating the offer
			// leaves the old date in place.
			if (oferta.EstaActiva == false)
			{
				oferta.FechaBaja = DateTime.Now;
			}

			unidadTrabajo.OfertasTrabajo.Actualizar(oferta);
		}

		public OfertaTrabajo ObtenerDatosOfertaPublicada(int idOferta)
		{
			// Include eagerly loads province, country, company and applications, so callers can
			// read them without further queries.
			return unidadTrabajo.OfertasTrabajo.Query().Include(p => p.Provincia).Include(p => p.Pais).Include(p => p.Empresa).Include(p => p.InscripcionesCandidatos).Where(o => o.OfertaTrabajoId == idOferta).FirstOrDefault();
		}

		public List<OfertaTrabajo> ListarOfertasPublicadas(int idEmpresa, int? inicioPagina, int? NumeroResultados)
		{
			IQueryable<OfertaTrabajo> lista;
			int inicio;

			lista = unidadTrabajo.OfertasTrabajo.Query().Include(p => p.Provincia).Include(p => p.Pais).Include(p => p.Empresa).Include(p => p.InscripcionesCandidatos).Where(o => o.EmpresaId == idEmpresa);
			
			if (inicioPagina != null && NumeroResultados != null)
			{
				// Pages here start at 1. For example, inicioPagina 2 with 10 results skips 10 and
				// takes 10. Newest-first ordering is applied only when paging; unpaged results
				// have no explicit order.
				inicio = (((int)inicioPagina - 1) * (int)NumeroResultados);
				lista = lista.OrderByDescending(p => p.FechaAlta).Skip(inicio).Take((int)NumeroResultados);
			}

			return lista.ToList<OfertaTrabajo>();
		}

		public int TotalOfertasPublicadas(int idEmpresa)
		{
			return unidadTrabajo.OfertasTrabajo.Query().Where(p => p.EmpresaId == idEmpresa).Count();
		}

		public List<InscripcionCandidato> ListarCandidatosInscritos(int idOferta, int? inicioPagina, int? NumeroResultados)
		{
			IQueryable<InscripcionCandidato> lista;
			int inicio;

			lista = unidadTrabajo.InscripcionesCandidato.Buscar(p => p.OfertaTrabajoId == idOferta).AsQueryable().Include(p => p.Candidato);

			if (inicioPagina != null && NumeroResultados != null)
			{
				// Pages here start at 0, unlike ListarOfertasPublicadas. For example, inicioPagina
				// 2 with 10 results skips 20. No ordering is applied before Skip.
				inicio = ((int)inicioPagina * (int)NumeroResultados);
				lista = lista.Skip(inicio).Take((int)NumeroResultados);
			}

			return lista.ToList<InscripcionCandidato>();
		}

		public void CambiarEstadoInscripcionCandidato(int idOferta, int idCandidato, EstadoInscripcionOfertaEnum estado)
		{
			InscripcionCandidato inscripcionCandidato;

			inscripcionCandidato = unidadTrabajo.InscripcionesCandidato.Primer(p => p.OfertaTrabajoId == idOferta && p.UsuarioId == idCandidato);
			// The enum is stored as its int value on the tracked application. Nothing is saved
			// until GuardarCambios.
			inscripcionCandidato.EstadoInscripcionOferta = (int)estado;
		}

		public void CambiarEstadoInscripcionCandidato(int idInscripcion, EstadoInscripcionOfertaEnum estado)
		{
			InscripcionCandidato inscripcionCandidato;

			inscripcionCandidato = unidadTrabajo.InscripcionesCandidato.Primer(p => p.InscripcionId == idInscripcion);
			inscripcionCandidato.EstadoInscripcionOferta = (int)estado;
		}

		public List<TestOferta> ListarTest(int idEmpresa, int? inicioPagina, int? NumeroResultados)
		{
			IEnumerable<TestOferta> lista;
			int inicio;

			lista = unidadTrabajo.TestsOfertas.Buscar(p => p.UsuarioId == idEmpresa);

			if (inicioPagina != null && NumeroResultados != null)
			{
				// Also 0-based. Paging happens over the IEnumerable returned by Buscar.
				inicio = ((int)inicioPagina * (int)NumeroResultados);
				lista = lista.Skip(inicio).Take((int)NumeroResultados);
			}

			return lista.ToList<TestOferta>();
		}

		public TestOferta ObtenerTest(int idTest)
		{
			return unidadTrabajo.TestsOfertas.Query().Include(p => p.PreguntasTestOferta).Where(t => t.TestOfertaId == idTest).FirstOrDefault();
		}

		/// <summary>
		/// Unpaged overload that returns all tests owned by the company.
		/// </summary>
		public List<TestOferta> ListarTest(int idEmpresa)
		{
			return unidadTrabajo.TestsOfertas.Buscar(p => p.UsuarioId == idEmpresa).ToList<TestOferta>();
        }

        public int NumeroTotalTest(int idEmpresa)
        {
            return unidadTrabajo.TestsOfertas.Query().Where(p => p.UsuarioId == idEmpresa).Count();
        }

        public void PublicarNuevoTest(TestOferta test)
		{
			unidadTrabajo.TestsOfertas.Anyadir(test);
		}

		public void ActualizaTestOferta(TestOferta test)
		{
			unidadTrabajo.TestsOfertas.Actualizar(test);
		}

		public void BorrarTestOferta(TestOferta test)
		{
			unidadTrabajo.TestsOfertas.Borrar(test);
		}

		public void AsociarTestAOferta(int idOferta, int idTest, int idUsuario)
		{
			OfertaTrabajo oferta;
			TestOferta test;

			oferta = unidadTrabajo.OfertasTrabajo.Primer(p => p.OfertaTrabajoId == idOferta);
			test = unidadTrabajo.TestsOfertas.Primer(p => p.TestOfertaId == idTest && p.UsuarioId == idUsuario);
			// The test must belong to idUsuario. When idTest is 0 or no matching test is found,
			// the offer is left with no test. Otherwise Clear followed by Add keeps exactly one
			// test on the offer.
			if (idTest != 0 && test != null)
			{
				oferta.TestOferta.Clear();
				oferta.TestOferta.Add(test);
			}
			else
			{
				oferta.TestOferta.Clear();
			}
		}

		public Candidato ObtenerDatosCandidato(int idCandidato)
		{
			// Reads the candidate from the same Usuarios set, eagerly loading their CV sections
			// and test answers.
			return unidadTrabajo.Usuarios.Query().OfType<Candidato>().Where(p => p.UsuarioId == idCandidato).Include(p => p.Certificados).Include(p => p.Conocimientos).Include(p => p.Estudios).Include(p => p.ExperienciasLaborales).Include(p=>p.RespuestasTestsOfertas).FirstOrDefault();
		}
	}
}
