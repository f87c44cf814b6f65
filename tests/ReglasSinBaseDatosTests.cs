/*
 * Checks helpers that touch no database: the random password generator, the select-list builder
 * and the level dictionaries filled by CandidatoController. None of them uses Entorno, which is
 * why the class stays outside the Portal collection.
 */
using System.Collections.Generic;
using System.Linq;
using SYSADEX.PortalEmpleo.Dominio.Servicio.Utiles;
using SYSADEX.PortalEmpleo.UI.Web.Controllers;
using SYSADEX.PortalEmpleo.UI.Web.Models.Utiles;
using Xunit;

namespace SYSADEX.PortalEmpleo.Tests
{
    public class ReglasSinBaseDatosTests
    {
        [Fact]
        public void GeneraStringAleatorio_SacaCadaPosicionDeSuConjunto()
        {
            const string letras = "abcdefghijklmnopqrstwxyz", numeros = "123456789", simbolos = "@#$()=?";
            // Position i of each key must come from conjuntos[i]: three lower-case letters, a
            // symbol, two digits, a symbol and two upper-case letters, nine characters in all.
            var conjuntos = new[] { letras, letras, letras, simbolos, numeros, numeros, simbolos, letras.ToUpper(), letras.ToUpper() };
            // Because the output is random, fifty draws give each position many chances to leave
            // its set.
            for (var vez = 0; vez < 50; vez++)
            {
                var clave = Util.GeneraStringAleatorio();
                Assert.Equal(conjuntos.Length, clave.Length);
                for (var i = 0; i < clave.Length; i++)
                {
                    Assert.Contains(clave[i], conjuntos[i]);
                }
            }
        }

        [Fact]
        public void GetSelectListItem_SeleccionaElIndiceYNingunoSiPasaDelFinal()
        {
            var niveles = new Dictionary<int, string> { { 0, "Básico" }, { 1, "Medio" }, { 2, "Alto" } };

            var lista = SelectListItemExtension.GetSelectListItem(niveles, 2).ToList();
            Assert.Equal(new[] { "0", "1", "2" }, lista.Select(i => i.Value));
            Assert.Equal("Alto", lista.Single(i => i.Selected).Text);

            // Index 3 matches none of the three keys, so nothing is selected.
            Assert.DoesNotContain(SelectListItemExtension.GetSelectListItem(niveles, 3), i => i.Selected);
        }

        [Fact]
        public void CargaDiccionarios_LlenaLosNivelesDeConocimientoYExperiencia()
        {
            var conocimiento = new Dictionary<int, string> { { 9, "viejo" } };
            var experiencia = new Dictionary<int, string>();

            CandidatoController.CargaDiccionarios(conocimiento, experiencia);

            Assert.Equal(new[] { "Básico", "Medio", "Alto", "Nativo" }, Enumerable.Range(0, 4).Select(n => conocimiento[n]));
            // Entry 9 is gone, since keeping it would make five entries, so CargaDiccionarios
            // replaces what the dictionary held.
            Assert.Equal(4, conocimiento.Count);
            Assert.Equal("Menos de 1 año", experiencia[0]);
            Assert.Equal("Más de 5 años", experiencia[3]);
            Assert.Equal(4, experiencia.Count);
        }
    }
}
