/*
 * xUnit tests that pin down the BrireRex helpers: expanding %...% variables and dates, filling
 * path placeholders, building names from verified fields, reading currency, padding and trimming
 * by name, looking up CSV rows, and the Switch case chain. Each test builds its input inline, and
 * the tests that need files work in a BrireRexTemp folder that the using block disposes. The
 * currency test also sets the thread culture for its run and restores it in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using BrireRex.Environment;
using BrireRex.Importers;
using BrireRex.Util;
using BrireRex.Util.Pad;
using BrireRex.Util.Trim;
using Oracle.Util;
using Xunit;
using Verified = BrireRex.Binder.Verified;

namespace Tests
{
    public class BrireRexUtilTests
    {
        [Fact]
        public void StringFormatExpandsEnvironmentVariables()
        {
            // %CurrentYear% expands to the current year, while a %...% token that is not a known
            // variable is returned unchanged.
            Assert.Equal(DateTime.Now.Year.ToString(), StringFormat.Apply("%CurrentYear%", null));
            Assert.Equal("%NotAVariable%", StringFormat.Apply("%NotAVariable%", null));
            // With only a target format, the test expects day-first reading, so 01/02 becomes the
            // first of February. Passing "MM/dd/yyyy" as the fourth argument makes the same text
            // read month-first, giving the second of January.
            Assert.Equal("2024-02-01", StringFormat.Apply("01/02/2024", "yyyy-MM-dd"));
            Assert.Equal("2024-01-02", StringFormat.Apply("01/02/2024", "yyyy-MM-dd", null, "MM/dd/yyyy"));
        }

        [Fact]
        public void VariableFactoryFillsPathPlaceholders()
        {
            // The indexer t["name"] yields a path inside the temp folder, and disposal at the end
            // of the using block cleans the folder up.
            using (var t = new BrireRexTemp())
            {
                string file = t["in.pdf"];
                File.WriteAllText(file, "");
                // isVariable is case-sensitive, and construct produces the upper-case %NAME% token
                // form.
                Assert.True(VariableFactory.isVariable("InputFileName"));
                Assert.False(VariableFactory.isVariable("inputfilename"));
                Assert.Equal("%INPUTFILENAME%", VariableFactory.construct("InputFileName").Value());
                // Given a file path, the %INPUTFILENAME% token resolves to the bare file name.
                // OUTPUTFOLDER also works without percent signs and, given a folder, yields its
                // last path segment.
                Assert.Equal("in.pdf", VariableFactory.Get("%INPUTFILENAME%", file));
                Assert.Equal(Path.GetFileName(t.Dir), VariableFactory.Get("OUTPUTFOLDER", t.Dir));
                // Asking for the input file name of a folder path yields null, not an empty
                // string.
                Assert.Null(VariableFactory.Get("INPUTFILENAME", t.Dir));
                // With a list of paths, each one is resolved and the results are joined with "|".
                Assert.Equal("in.pdf|in.pdf", VariableFactory.Get("%OUTPUTFILENAME%", new List<string> { file, file }));
            }
        }

        /// <summary>
        /// Builds verified fields that use the same text for both name arguments, type "STR", three
        /// true flags, and the given value and quality.
        /// </summary>
        static List<Verified.Field> Fields(params (string name, string value, int quality)[] f) =>
            f.Select(x => new Verified.Field(x.name, x.name, "STR", true, true, true, x.value, x.quality)).ToList();

        [Fact]
        public void NamingBuildsPathsAndCountedFileNames()
        {
            using (var t = new BrireRexTemp())
            {
                // Cpf holds only a space and Nome appears twice, with qualities 50 and 80, so
                // placeholder selection between blank and duplicate values can be checked.
                var fields = Fields(("Processo", "123", 90), ("Cpf", " ", 99), ("Nome", "Ana", 50), ("Nome", "Bia", 80));
                // {Nome do arquivo} becomes the input file name without its extension ("doc"), and
                // {Processo} becomes the field value "123".
                Assert.Equal("doc_123", Naming.GeneratePath("{Nome do arquivo}_{Processo}", Path.Combine(t.Dir, "doc.pdf"), fields));
                // The (a|b) group skips the blank Cpf and falls back to Nome. The test expects
                // "Bia", which is the later of the two Nome values and also the one with higher
                // quality, and {Ano} becomes the four-digit year.
                Assert.Equal("Bia-" + DateTime.Now.ToString("yyyy"), Naming.GeneratePath("({Cpf}|{Nome})-{Ano}", "", fields));
                Assert.Equal("fixo", Naming.GeneratePath("fixo"));
                // The current date makes one name, not folders; an option pair without fields stays as written.
                Assert.Equal(DateTime.Now.ToString("dd_MM_yyyy"), Naming.GeneratePath("{Data atual}"));
                Assert.Equal("({Cpf}|{Nome})-x", Naming.GeneratePath("({Cpf}|{Nome})-x"));

                File.WriteAllText(t["Bia.pdf"], "");
                // Even though Bia.pdf already exists, the default call returns the plain name.
                // Passing false on the next line gives the counted form "Bia (1).pdf".
                Assert.Equal("Bia.pdf", Naming.GenerateFileName("{Nome}", "", t.Dir, ".pdf", Fields(("Nome", "Bia", 1))));
                Assert.Equal("Bia (1).pdf", Naming.GenerateFileName("{Nome}", "", t.Dir, ".pdf", Fields(("Nome", "Bia", 1)), false));
            }
        }

        [Theory]
        [InlineData("R$ 1.234,56", "pt-BR", "1.234,56")]
        [InlineData("$1,234.56", "en-US", "1,234.56")]
        [InlineData("1234", null, "1.234,00")]
        public void CurrencyTakesTheLastMarkAsDecimal(string value, string culture, string expected)
        {
            // The machine's own culture must not change how the amount is read.
            var old = Thread.CurrentThread.CurrentCulture;
            // Pinning en-US shows that a null culture still produces pt-BR style output ("1234"
            // becomes "1.234,00"). In every case, the last mark is read as the decimal separator.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
            try { Assert.Equal(expected, StringFormat.ApplyCurrency(value, culture)); }
            finally { Thread.CurrentThread.CurrentCulture = old; }
        }

        [Theory]
        [InlineData("left", "007")]
        [InlineData("RIGHT", "700")]
        public void PadByName(string name, string expected)
        {
            // Pad names are matched case-insensitively. Each call pads "7" to width 3 with '0' on
            // the named side.
            Assert.Equal(expected, PadFactory.construct(name).Apply("7", 3, '0'));
        }

        [Theory]
        [InlineData("full", "x")]
        [InlineData("Left", "x  ")]
        [InlineData("right", "  x")]
        public void TrimByName(string name, string expected)
        {
            // Trim names are matched case-insensitively. "Left" removes leading characters and
            // "right" removes trailing ones.
            var trim = TrimFactory.construct(name);
            Assert.Equal(expected, trim.Apply("  x  "));
            // Setting TrimChars replaces the set of characters removed, so '*' is trimmed just
            // like the space was.
            trim.TrimChars = new[] { ' ', '*' };
            Assert.Equal(expected.Replace(' ', '*'), trim.Apply("**x**"));
            // An unknown trim name yields null instead of throwing.
            Assert.Null(TrimFactory.construct("middle"));
        }

        [Fact]
        public void CsvFindsRowsByHeaderOrIndex()
        {
            using (var t = new BrireRexTemp())
            {
                // The file has a header row and three data rows, two of which are Ana.
                File.WriteAllLines(t["c.csv"], new[] { "Nome;Cpf", "Ana;123.456-7", "Bia;999", "Ana;1" });
                // With the third argument true, the first line becomes Headers and is stored
                // upper-cased.
                var csv = new Csv(t["c.csv"], ';', true);
                Assert.Equal(new[] { "NOME", "CPF" }, csv.Headers);
                // The header lookup is case-insensitive. Matches of the "[.-]" pattern are removed
                // before comparing, and the leading space in the search value does not matter, so
                // " 1234567" finds "123.456-7".
                Assert.Equal("Ana", csv.find(new global::BrireRex.Importers.Param.Csv("cpf", " 1234567"), "[.-]").Single()[0]);
                // The two Ana rows plus the one 999 row make 3, so the test expects rows matching
                // either condition.
                Assert.Equal(3, csv.find(new List<global::BrireRex.Importers.Param.Csv> {
                    new global::BrireRex.Importers.Param.Csv(0, "Ana"), new global::BrireRex.Importers.Param.Csv("CPF", "999") }).Count);
                Assert.Equal(-1, csv.GetHeaderIndex("Idade"));
                // Without the header flag, the header line stays in Content: four rows, three of
                // which are not Bia.
                Assert.Equal(3, new Csv(t["c.csv"], ';').Content.Count(r => r[0] != "Bia"));
            }
        }

        [Fact]
        public void SwitchRunsFirstMatchingCase()
        {
            var hits = new List<string>();
            // "abc" is not a Uri and is too short for the predicate. The Case<string> marked true
            // runs and lets matching continue into Case<object>, after which no later case runs.
            new Switch("abc")
                .Case<Uri>(u => hits.Add("uri"))
                .Case<string>(s => s.Length > 5, s => hits.Add("long"))
                .Case<string>(s => hits.Add("string"), true)
                .Case<object>(o => hits.Add("object"))
                .Case<string>(s => hits.Add("late"));
            Assert.Equal(new[] { "string", "object" }, hits);
            // A null subject runs no Case<object>, but Case still returns a non-null value so the
            // chain can continue, and hits stays at two.
            Assert.NotNull(new Switch(null).Case<object>(o => hits.Add("null")));
            Assert.Equal(2, hits.Count);
        }
    }
}
