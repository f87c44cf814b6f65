/*
 * Plain holder for a person's name, Nif, birth date, address, phone numbers, email and photo path;
 * unlike the other records here, it carries no Id or UsuarioId.
 */
using System;

namespace SYSADEX.PortalEmpleo.Dominio
{
    public class DatosPersonales
    {
        public string Nombre { get; set; }
        public string Apellidos { get; set; }
        public string Nif { get; set; }
        public DateTime? FechaNacimiento { get; set; }
        public string Direccion { get; set; }
        public string CodigoPostal { get; set; }
        public string Poblacion { get; set; }
        public string TelefonoFijo { get; set; }
        public string TelefonoMovil { get; set; }
        public string Email { get; set; }
        public string RutaImagenFoto { get; set; }

    }
}
