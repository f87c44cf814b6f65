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

		private static readonly RandomNumberGenerator generadorAleatorio = RandomNumberGenerator.Create();

		private static int NumeroAleatorio(int minimo, int maximo)
		{
			byte[] bytes = new byte[4];
			uint valor;

			if (maximo <= minimo)
				return minimo;

			lock (generadorAleatorio)
			{
				generadorAleatorio.GetBytes(bytes);
			}

			valor = BitConverter.ToUInt32(bytes, 0);

			return minimo + (int)(valor % (uint)(maximo - minimo));
		}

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

		public static string QuitaCaracteresSospechosos(string cadena)
		{
			return cadena;
		}
	}
}
