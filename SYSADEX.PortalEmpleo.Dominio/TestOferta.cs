/*
 * Test defined by an Empresa that can be attached to several job offers and holds its questions;
 * FechaAlta defaults to the local creation time and both lists start empty.
 */
using System;
using System.Collections.Generic;

namespace SYSADEX.PortalEmpleo.Dominio
{
    public class TestOferta
    {
        public int TestOfertaId { get; set; }
        public string Descripcion { get; set; }
        public DateTime FechaAlta { get; set; }
        /// <summary>
        /// Matches the UsuarioId that Empresa inherits from Usuario.
        /// </summary>
        public int UsuarioId { get; set; }
        public virtual Empresa Empresa { get; set; }
        public virtual ICollection<OfertaTrabajo> OfertasTrabajo { get; set; }
        public virtual ICollection<PreguntaTestOferta> PreguntasTestOferta { get; set; }

        public TestOferta()
        {
            FechaAlta = DateTime.Now;
            PreguntasTestOferta = new List<PreguntaTestOferta>();
            OfertasTrabajo = new List<OfertaTrabajo>();
        }
    }
}
