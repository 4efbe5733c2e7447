using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;
using global::MelleRex.Helpers;
using Action = global::MelleRex.Models.Source.Action;
using Element = global::MelleRex.Models.Search.Element;
using Intimacao = global::MelleRex.Models.AASP.Intimacao;
using Jornal = global::MelleRex.Models.AASP.Jornal;
using Search = global::MelleRex.Models.Logs.Search;

namespace Tests.MelleRex
{
    /// <summary>The models and helpers the Browser's steps rest on.</summary>
    public class ModelsTests
    {
        private static XmlElement Node(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            return doc.DocumentElement;
        }

        // 2024-02-02 is a Friday, 2024-02-05 the Monday after it.
        [Theory]
        [InlineData("<Action Type='FILL' Value='{Nr} / {Cliente}' Replace='\\.,;-,' />", "{Nr} / {Cliente}", "1234567122024 / ACME")]
        [InlineData("<Action Type='FILL' Value='x' MaxLength='5' />", "{Cliente} e {Nr}", "ACME ")]
        [InlineData("<Action Type='FILL' Value='x' />", "{Falta}", "{Falta}")]
        [InlineData("<Action Type='FILL' Where='input[id=data_da_disponibilizStr]' Value='x' />", "{Segunda}", "02/02/2024")]
        [InlineData("<Action Type='FILL' Where='input[id=data_de_publicacaoStr]' Value='x' />", "{Sexta}", "05/02/2024")]
        public void ActionExpandsDictionaryKeysAndShiftsDateInputsByBusinessDays(string xml, string value, string expected)
        {
            var dictionary = new Dictionary<string, string>
            {
                ["Nr"] = "1234567-12.2024", ["Cliente"] = "ACME",
                ["Segunda"] = "2024-02-05", ["Sexta"] = "2024-02-02",
                ["SearchElements.Fields.Tipo"] = xml.Contains("disponibiliz") ? "Publicação" : "Disponibilização",
            };
            Assert.Equal(expected, new Action(Node(xml)).ReplaceWithDictionary(value, dictionary));
        }

        [Fact]
        public void ActionReadsNestedStepsFromTheSourceXml()
        {
            var action = new Action(Node("<Action Type='LOOP' Value='&lt;3' Wait='false'><Action Type='GOBACK'/><ResultTrue><Action Type='BLOCK' Value='Login'/></ResultTrue></Action>"));
            Assert.Equal(new object[] { "<3", -1, false, "GOBACK", "Login", 0 },
                new object[] { action.Value, action.Index, action.Wait, action.InnerActions.Single().Type, action.ResultTrue.Single().Value, action.ResultFalse.Count });
        }

        [Fact]
        public void ElementCleansItsValueWithRemoveCharsThenReplaces()
        {
            var element = new Element(Node("<SearchElement Name='Processo' Where='NumeroUnicoProcesso' GoTo='SearchLog' RemoveChars='\\.;-' Replaces='^0+,;(\\d{4})$,/$1'>0001234-56.2024</SearchElement>"));
            Assert.Equal(("123456/2024", "SearchLog", false), (element.Value, element.GoTo, element.IsHtml));
            element.Value = "9.9";
            Assert.Equal("99", element.Value);
        }

        [Fact]
        public void IntimacaoGivesOneLineSummariesAndDottedParameters()
        {
            var intimacao = new Intimacao
            {
                Jornal = new Jornal { NomeJornal = "DJE", DataDisponibilizacao_Publicacao = "2024-01-31", TermoReferenciaData = "Disponibilização" },
                Titulo = "Intimação", Cabecalho = "1ª Vara\r\nCível", TextoPublicacao = "Fica  intimado\no autor.",
                NumeroPublicacao = 2, NumeroArquivo = 1, NumeroUnicoProcesso = "1234567-12.2024.8.26.0100",
            };

            Assert.Equal(new[] { "DJE", "2", "", "1234567-12.2024.8.26.0100" },
                new[] { "Jornal.NomeJornal", "NumeroPublicacao", "Jornal.DataTratamento", "NumeroUnicoProcesso" }.Select(intimacao.GetParamValue));
            Assert.Contains("NumeroArquivo: 1\r\nCabecalho: 1ª Vara Cível\r\nRodape: ", intimacao.GetAllParam());
            string summary = intimacao.GetParamAASP();
            Assert.StartsWith("DJE - Disponibilização - quarta-feira, 31 de janeiro de 2024 - NumeroArquivo: 1 - NumeroPublicacao: 2 - Titulo: Intimação", summary);
            Assert.EndsWith("TextoPublicacao: Fica intimado o autor. - Rodape: ", summary);
        }

        [Fact]
        public void SearchLogSavesOneLinePerResultAndReadsThemBack()
        {
            string path = Path.GetTempFileName();
            try
            {
                var log = new Search(path + ".txt");
                Assert.Empty(log.SearchResults);
                log.SearchResults.AddRange(new[] { "31/01/2024||AASP||a.ocr||1 2", "31/01/2024||AASP||b.ocr||3 4" });
                log.Save();
                Assert.Equal(log.SearchResults, new Search(path + ".txt").SearchResults);
            }
            finally
            {
                File.Delete(path);
                File.Delete(path + ".txt");
            }
        }

        [Fact]
        public void ShiftFormatsPtBrDatesAndCountsBusinessDays()
        {
            Assert.Equal("2024-01-31 14:05:00", Shift.formatDate("31/01/2024 14:05", "yyyy-MM-dd HH:mm:ss", "pt-BR"));
            Assert.Equal(new[] { 2, 5 }, Shift.getDaysWithInterval(new DateTime(2024, 2, 2), 3).Select(d => d.Day));
            Assert.Equal(4, Shift.getDaysWithInterval(new DateTime(2024, 2, 2), 3, false).Count);
        }

        [Fact]
        public void NamingNumbersTheNameUntilItIsFree()
        {
            string dir = Path.Combine(Path.GetTempPath(), "naming-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                Assert.Equal(Path.Combine(dir, "P.ocr"), Naming.GetFileFullPath(dir, "P", ".ocr"));
                File.WriteAllText(Path.Combine(dir, "P.ocr"), "");
                File.WriteAllText(Path.Combine(dir, "P_1.ocr"), "");
                Assert.Equal(Path.Combine(dir, "P_2.ocr"), Naming.GetFileFullPath(dir, "P", ".ocr"));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
