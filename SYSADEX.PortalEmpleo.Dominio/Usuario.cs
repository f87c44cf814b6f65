/*
 * Base account type for Candidato, Empresa and Administrador, holding a user name, email, Clave,
 * an optional province and country, and an active flag.
 */
using System;

namespace SYSADEX.PortalEmpleo.Dominio
{
    public class Usuario
    {
        public int UsuarioId { get; set; }
        public string NombreUsuario { get; set; }
        public string Email { get; set; }
        public string Clave { get; set; }
        public DateTime FechaAlta { get; set; }
        public bool EstaActivo { get; set; }
        public int? ProvinciaId { get; set; }
        public virtual Provincia Provincia { get; set; }
        public int? PaisId { get; set; }
        public virtual Pais Pais { get; set; }

        /// <summary>
        /// Runs before every derived constructor, so each new user of any kind starts active with
        /// FechaAlta set to local time (DateTime.Now, not UTC).
        /// </summary>
        public Usuario()
        {
            FechaAlta = DateTime.Now;
            EstaActivo = true;
        }
    }
}
