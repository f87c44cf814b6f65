/*
 * Plain data holder that groups an offer with its country, province, company, category,
 * subcategory and one candidate application. Each property reads and writes its own backing field
 * with no checks or derived values, so any field may be null.
 */
namespace SYSADEX.PortalEmpleo.Dominio.Servicio.Ofertas
{
	public class DatosOfertaTrabajo
	{
		private OfertaTrabajo oferta;
		private Pais pais;
		private Provincia provincia;
		private Empresa empresa;
		private InscripcionCandidato inscripcionCandidato;
		private CategoriaOferta categoriaOferta;
		private SubcategoriaOferta subcategoriaOferta;

		public OfertaTrabajo Oferta
		{
			get
			{
				return oferta;
			}
			set
			{
				oferta = value;
			}
		}

		public Pais Pais
		{
			get
			{
				return pais;
			}
			set
			{
				pais = value;
			}
		}

		public Provincia Provincia
		{
			get
			{
				return provincia;
			}
			set
			{
				provincia = value;
			}
		}

		public Empresa Empresa
		{
			get
			{
				return empresa;
			}
			set
			{
				empresa = value;
			}
		}

		/// <summary>
		/// A single application, not the offer's collection of applications.
		/// </summary>
		public InscripcionCandidato InscripcionCandidato
		{
			get
			{
				return inscripcionCandidato;
			}
			set
			{
				inscripcionCandidato = value;
			}
		}

		public CategoriaOferta CategoriaOferta
		{
			get
			{
				return categoriaOferta;
			}
			set
			{
				categoriaOferta = value;
			}
		}

		public SubcategoriaOferta SubcategoriaOferta
		{
			get
			{
				return subcategoriaOferta;
			}
			set
			{
				subcategoriaOferta = value;
			}
		}
	}
}
