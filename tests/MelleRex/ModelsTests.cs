/*
 * Tests for the MelleRex models and helpers. They cover Source Actions read from XML steps and
 * their dictionary and date substitution, cleaning of Search Element values, saving and loading of
 * search Results, and CQuery selectors run over a small in-memory fake of the mshtml element
 * interfaces. They also cover the Intimacao parameter summaries, the Search log file, Shift's date
 * helpers, and Naming's numbered file paths. Node parses an XML string and hands back its root
 * element, which is how the Action and Element tests construct their subjects.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using mshtml;
using Xunit;
using global::MelleRex.Helpers;
using Action = global::MelleRex.Models.Source.Action;
using Element = global::MelleRex.Models.Search.Element;
using Intimacao = global::MelleRex.Models.AASP.Intimacao;
using Jornal = global::MelleRex.Models.AASP.Jornal;
using Result = global::MelleRex.Models.Search.Result;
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
            // The Tipo entry is chosen from the XML. The disponibilização input with Tipo
            // "Publicação" moves the Monday back one business day to the Friday, and the other
            // input moves the Friday forward to the Monday.
            var dictionary = new Dictionary<string, string>
            {
                ["Nr"] = "1234567-12.2024", ["Cliente"] = "ACME",
                ["Segunda"] = "2024-02-05", ["Sexta"] = "2024-02-02",
                ["SearchElements.Fields.Tipo"] = xml.Contains("disponibiliz") ? "Publicação" : "Disponibilização",
            };
            // The Replace attribute holds pattern,replacement pairs separated by ';'. Here it
            // removes the dots and dashes from the expanded values, so "1234567-12.2024" becomes
            // "1234567122024". MaxLength cuts "ACME e ..." to five characters, and an unknown key
            // stays as written.
            Assert.Equal(expected, new Action(Node(xml)).ReplaceWithDictionary(value, dictionary));
        }

        [Fact]
        public void ActionReadsNestedStepsFromTheSourceXml()
        {
            // The escaped "&lt;3" reads back as "<3". Index defaults to -1. Plain child Actions go
            // to InnerActions, ResultTrue children go to ResultTrue, and ResultFalse is an empty
            // list rather than null.
            var action = new Action(Node("<Action Type='LOOP' Value='&lt;3' Wait='false'><Action Type='GOBACK'/><ResultTrue><Action Type='BLOCK' Value='Login'/></ResultTrue></Action>"));
            Assert.Equal(new object[] { "<3", -1, false, "GOBACK", "Login", 0 },
                new object[] { action.Value, action.Index, action.Wait, action.InnerActions.Single().Type, action.ResultTrue.Single().Value, action.ResultFalse.Count });

            // A step built in code and a saved tree write out, and the saved tree reads back whole.
            action.InnerActions.Add(new Action { Type = "CLICK", Where = "a[id=salvar]" });
            // AppendTo writes the tree into a fresh XmlDocument and returns a node the Action
            // constructor accepts, so the CLICK step added in code survives the round-trip.
            var reloaded = new Action(action.AppendTo(new XmlDocument()));
            Assert.Equal(new[] { "GOBACK", "CLICK" }, reloaded.InnerActions.Select(a => a.Type));
            Assert.Equal("Login", reloaded.ResultTrue.Single().Value);
        }

        [Fact]
        public void ActionMovesNowByTheGivenNumberOfWeekdays()
        {
            DateTime today = DateTime.Today;
            // {$_Now.10} yields a dd/MM/yyyy date. The assertions below require it to fall on a
            // weekday and to lie exactly 10 weekdays after today, counting from tomorrow.
            DateTime date = DateTime.ParseExact(new Action().ReplaceValue("{$_Now.10}", new Dictionary<string, string>()), "dd/MM/yyyy", null);
            Assert.True(Shift.isDuringTheWeek(date));
            Assert.Equal(10, Enumerable.Range(1, (date - today).Days).Count(d => Shift.isDuringTheWeek(today.AddDays(d))));
        }

        [Fact]
        public void ElementCleansItsValueWithRemoveCharsThenReplaces()
        {
            // RemoveChars lists ';'-separated patterns; Replaces lists pattern,replacement pairs.
            // "0001234-56.2024" loses its dots and dashes to become "0001234562024", then its
            // leading zeros to become "1234562024", and finally gets the last four digits split
            // off, giving "123456/2024".
            var element = new Element(Node("<SearchElement Name='Processo' Where='NumeroUnicoProcesso' GoTo='SearchLog' RemoveChars='\\.;-' Replaces='^0+,;(\\d{4})$,/$1'>0001234-56.2024</SearchElement>"));
            Assert.Equal(("123456/2024", "SearchLog", false), (element.Value, element.GoTo, element.IsHtml));
            // Assigning Value runs the same cleaning, so "9.9" is stored as "99".
            element.Value = "9.9";
            Assert.Equal("99", element.Value);
        }

        [Fact]
        public void SearchResultSavesItsElementsAndLoadsThemBack()
        {
            string path = Path.GetTempFileName();
            try
            {
                var result = new Result();
                result.Elements.Add(new Element(Node("<SearchElement Name='Processo' Where='NumeroUnicoProcesso' GoTo='SearchLog' RemoveChars='\\.;-' Replaces='^0+,;(\\d{4})$,/$1'>0001234-56.2024</SearchElement>")));
                // Saving twice, and re-saving a loaded Result, must still leave exactly one
                // element in the file, so Save overwrites instead of appending.
                result.Save(path);
                result.Save(path);
                new Result(path).Save(path);
                var element = new Result(path).Elements.Single();
                Assert.Equal(("Processo", "NumeroUnicoProcesso", "SearchLog", "123456/2024"), (element.Name, element.Where, element.GoTo, element.Value));
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// A minimal IHTMLElement fake. getAttribute answers only "id", all lists every descendant
        /// except the element itself, children lists only direct kids, and document is null.
        /// </summary>
        private class Dom : IHTMLElement
        {
            public readonly List<Dom> Kids = new List<Dom>();
            public string Id;
            public Dom(string tag, string id, string text, params Dom[] kids) { tagName = tag; Id = id; innerText = text; Kids.AddRange(kids); }
            public IEnumerable<Dom> Tree() => new[] { this }.Concat(Kids.SelectMany(k => k.Tree()));
            public string innerHTML { get; set; }
            public string innerText { get; set; }
            public string className { get; set; }
            public string tagName { get; }
            public dynamic document => null;
            public dynamic all => new Doms(Tree().Skip(1));
            public dynamic children => new Doms(Kids);
            public dynamic getAttribute(string strAttributeName, int lFlags = 0) => strAttributeName == "id" ? Id : null;
            public void setAttribute(string strAttributeName, object AttributeValue, int lFlags = 1) { }
            public void click() { }
        }

        private class Doms : List<Dom>, IHTMLElementCollection
        {
            public Doms(IEnumerable<Dom> doms) : base(doms) { }
            /// <summary>
            /// tags filters by tag name ignoring case. item takes either an int index or an id
            /// string.
            /// </summary>
            public dynamic tags(object tagName) => new Doms(this.Where(d => string.Equals(d.tagName, (string)tagName, StringComparison.OrdinalIgnoreCase)));
            public dynamic item(object name, object index) => name is int i ? this[i] : this.FirstOrDefault(d => d.Id == (string)name);
        }

        [Theory]
        [InlineData("div;1", "B")]
        [InlineData("div[id=b]>p;1", "Outro")]
        [InlineData("p[innertext=^Formulário\\b]", "Formulário de Cadastro")]
        public void CQueryFindsTagsByIndexAndInnerText(string selector, string expected)
        {
            var body = new Dom("BODY", null, "", new Dom("DIV", "a", "A", new Dom("P", null, "Primeiro")),
                new Dom("DIV", "b", "B", new Dom("P", null, "Formulário de Cadastro"), new Dom("P", null, "Outro")));
            // The single collection holds BODY and every element beneath it. The selectors use
            // ";n" for a zero-based pick, ">" for child steps, and [innertext=...] for a regex on
            // the text.
            var found = CQuery.Find(selector, new List<IHTMLElementCollection> { new Doms(body.Tree()) });
            Assert.Equal(expected, string.Join("|", found.Select(e => e.innerText)));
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

            // Dotted names reach into Jornal. An unset property, such as DataTratamento, reads as
            // "" rather than null.
            Assert.Equal(new[] { "DJE", "2", "", "1234567-12.2024.8.26.0100" },
                new[] { "Jornal.NomeJornal", "NumeroPublicacao", "Jornal.DataTratamento", "NumeroUnicoProcesso" }.Select(intimacao.GetParamValue));
            // GetAllParam puts one "Name: value" per line, flattening the two-line Cabecalho into
            // a single line joined with a space.
            Assert.Contains("NumeroArquivo: 1\r\nCabecalho: 1ª Vara Cível\r\nRodape: ", intimacao.GetAllParam());
            string summary = intimacao.GetParamAASP();
            // The date is written as a pt-BR long date with the weekday. Doubled spaces and
            // newlines in the text collapse to single spaces.
            Assert.StartsWith("DJE - Disponibilização - quarta-feira, 31 de janeiro de 2024 - NumeroArquivo: 1 - NumeroPublicacao: 2 - Titulo: Intimação", summary);
            Assert.EndsWith("TextoPublicacao: Fica intimado o autor. - Rodape: ", summary);
            // A second call returns the same string, so building the summary does not change the
            // object.
            Assert.Equal(summary, intimacao.GetParamAASP());
        }

        [Fact]
        public async Task SearchLogSavesOneLinePerResultAndReadsThemBack()
        {
            string path = Path.GetTempFileName();
            try
            {
                // The .txt path does not exist yet, so a new log starts with an empty result list.
                var log = new Search(path + ".txt");
                Assert.Empty(log.SearchResults);
                log.SearchResults.AddRange(new[] { "31/01/2024||AASP||a.ocr||1 2", "31/01/2024||AASP||b.ocr||3 4" });
                log.Save();
                // Each result is stored as one line, and a fresh Search reads the lines back in
                // order.
                Assert.Equal(log.SearchResults, new Search(path + ".txt").SearchResults);

                // While the file stays locked, Save gives up with the IO error instead of retrying forever.
                using (new FileStream(path + ".txt", FileMode.Open, FileAccess.Read, FileShare.None))
                {
                    var save = Task.Run(() => log.Save());
                    // WhenAny returns save only if it finished within the 30-second limit. The
                    // next line requires that it ended with an IOException.
                    Assert.Same(save, await Task.WhenAny(save, Task.Delay(TimeSpan.FromSeconds(30))));
                    await Assert.ThrowsAnyAsync<IOException>(() => save);
                }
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
            // The input is read as pt-BR day-first text. Without arguments, the output format is
            // dd/MM/yyyy HH:mm:ss.
            Assert.Equal("2024-01-31 14:05:00", Shift.formatDate("31/01/2024 14:05", "yyyy-MM-dd HH:mm:ss", "pt-BR"));
            Assert.Equal("31/01/2024 14:05:00", Shift.formatDate("31/01/2024 14:05"));
            // Starting from the Friday, a span of 3 days covers Friday through Monday. By default
            // only the weekdays, days 2 and 5, are kept; passing false keeps all four days.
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
                // With P.ocr and P_1.ocr taken, the first free name is P_2.ocr, so numbering goes
                // up until a name is unused.
                Assert.Equal(Path.Combine(dir, "P_2.ocr"), Naming.GetFileFullPath(dir, "P", ".ocr"));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
