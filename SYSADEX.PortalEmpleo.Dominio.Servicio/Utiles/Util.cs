using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace SYSADEX.PortalEmpleo.Dominio.Servicio.Utiles
{
	public class Util
	{
		private const string letras = "abcdefghijklmnopqrstwxyz";
		private const string numeros = "123456789";
		private const string simbolos = "@#$()=?";
		private const int bytesSalClave = 16;
		private const int iteracionesClave = 10000;

		private static readonly RandomNumberGenerator generadorAleatorio = RandomNumberGenerator.Create();

		/// <summary>
		/// Returns a number in [minimo, maximo], both ends included. If maximo is not above minimo
		/// it returns minimo without using the generator.
		/// </summary>
		private static int NumeroAleatorio(int minimo, int maximo)
		{
			byte[] bytes = new byte[4];
			uint valor;

			if (maximo <= minimo)
				return minimo;

			// The generator is one static instance shared by every caller, so each read of random
			// bytes goes through this lock.
			lock (generadorAleatorio)
			{
				generadorAleatorio.GetBytes(bytes);
			}

			valor = BitConverter.ToUInt32(bytes, 0);

			// The span is maximo - minimo + 1. For example, minimo 0 and maximo 8 give valor % 9,
			// which is 0..8.
			return minimo + (int)(valor % (uint)(maximo - minimo + 1));
		}

		/// <summary>
		/// The result is always 9 characters in a fixed pattern: three lowercase letters, a symbol,
		/// two digits, a symbol and two uppercase letters.
		/// </summary>
		public static string GeneraStringAleatorio()
		{
			StringBuilder stringAleatorio = new StringBuilder();

			stringAleatorio.Append(letras[NumeroAleatorio(0, (letras.Count() - 1))]); //Aleatorio entre "abcdefghijklmnopqrstwxyz"
			stringAleatorio.Append(letras[NumeroAleatorio(0, (letras.Count() - 1))]); //Aleatorio entre "abcdefghijklmnopqrstwxyz"
			stringAleatorio.Append(letras[NumeroAleatorio(0, (letras.Count() - 1))]); //Aleatorio entre "abcdefghijklmnopqrstwxyz"
			stringAleatorio.Append(simbolos[NumeroAleatorio(0, (simbolos.Count() - 1))]); //Aleatorio entre "@#$()=?"
			stringAleatorio.Append(numeros[NumeroAleatorio(0, (numeros.Count() - 1))]); //Aleatorio entre "123456789"
			stringAleatorio.Append(numeros[NumeroAleatorio(0, (numeros.Count() - 1))]); //Aleatorio entre "123456789"
			stringAleatorio.Append(simbolos[NumeroAleatorio(0, (simbolos.Count() - 1))]); //Aleatorio entre "@#$()=?"
			stringAleatorio.Append((letras[NumeroAleatorio(0, (letras.Count() - 1))].ToString().ToUpper())); //Aleatorio entre "ABCDEFGHIJKLMNOPQRSTWXYZ"
			stringAleatorio.Append((letras[NumeroAleatorio(0, (letras.Count() - 1))].ToString().ToUpper())); //Aleatorio entre "ABCDEFGHIJKLMNOPQRSTWXYZ"

			return stringAleatorio.ToString();
		}

		/// <summary>
		/// Hash con sal (PBKDF2 con SHA-256) de una contraseña: es lo que se guarda en lugar de la contraseña.
		/// Sal y hash de 16 bytes cada uno, en base64: 44 caracteres, caben en USU_CLAVE
		/// </summary>
		public static string CalculaHashClave(string clave)
		{
			byte[] sal = new byte[bytesSalClave];

			lock (generadorAleatorio)
			{
				generadorAleatorio.GetBytes(sal);
			}

			return CalculaHashClave(clave, sal);
		}

		/// <summary>
		/// Comprueba una contraseña contra el hash guardado por CalculaHashClave
		/// </summary>
		public static bool CompruebaClave(string clave, string hashGuardado)
		{
			if (clave == null || String.IsNullOrEmpty(hashGuardado))
				return false;

			// The first 16 decoded bytes are the salt, so the same hash is rebuilt and compared as
			// text. hashGuardado must be valid base64, or Convert throws.
			return CalculaHashClave(clave, Convert.FromBase64String(hashGuardado).Take(bytesSalClave).ToArray()) == hashGuardado;
		}

		private static string CalculaHashClave(string clave, byte[] sal)
		{
			using (Rfc2898DeriveBytes pbkdf2 = new Rfc2898DeriveBytes(clave, sal, iteracionesClave, HashAlgorithmName.SHA256))
			{
				// The salt (16 bytes) plus the key (16 bytes) gives 32 bytes. In base64 that is 11
				// groups of four characters, so 44 characters.
				return Convert.ToBase64String(sal.Concat(pbkdf2.GetBytes(16)).ToArray());
			}
		}

		public static string QuitaCaracteresSospechosos(string cadena)
		{
			return cadena;
		}
	}
}
