/*
 * Tests for the EvvaVio Analyzer driven by SelreFen Schematics blueprints. Helper methods emit
 * blueprint XML and synthetic OCR XML into a per-instance temp folder, which the constructor
 * creates and Dispose deletes, and then load them through Schematics and the OCR Document. Each
 * test applies the Analyzer to one page or a whole document and reads the output values by field
 * full name. Together they cover blueprint round-trips, header matching, page-count and
 * required-field checks, fetching text by box, each search mode, relations and nearest rules, and
 * validation scripts run through a stub cscript put first on PATH.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using System.Text;
using BrireRex.Basic;
using SelreFen;
using Xunit;
using Analyzer = EvvaVio.Analyzer;
using OcrDocument = BrireRex.Binder.OCR.Document;
using OutPage = BrireRex.Binder.Output.Page;

namespace Tests.EvvaVio
{
    public class EvvaVioTests : IDisposable
    {
        /// <summary>
        /// A GUID-named folder keeps the files apart, because xUnit creates a new class instance
        /// for every test.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "evvavio-" + Guid.NewGuid().ToString("N"));

        public EvvaVioTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        // One field of a blueprint; full is "Section.Name" (prefixed with SearchElements.).
        static string F(string full, string mode, string[] values = null, string rect = "", string rel = "", string near = "",
                        string control = "Optional", string extra = "", string script = "") =>
            $"<field><name>{full.Split('.').Last()}</name><full-name>SearchElements.{full}</full-name><script>{script}</script>" +
            $"<search-control><type>{control}</type><hypotheses>1</hypotheses></search-control><search-constraints/>" +
            $"<search-relations><relations>{rel}</relations><neighborhood>{near}</neighborhood></search-relations>" +
            $"<search-options><search-mode>{mode}</search-mode><rect>{rect}</rect><content-type>StaticText</content-type>" +
            $"<search-values>{string.Concat((values ?? new string[0]).Select(v => $"<value>{v}</value>"))}</search-values>{extra}</search-options></field>";

        /// <summary>
        /// Builds one relation whose reference is prefixed with SearchElements.; the offset
        /// defaults to 0.
        /// </summary>
        static string R(string type, string reference, string boundary, int offset = 0) =>
            $"<relation><type>{type}</type><reference>SearchElements.{reference}</reference><boundary>{boundary}</boundary><offset>{offset}</offset></relation>";

        /// <summary>
        /// Unlike R, the reference here is not prefixed, so callers pass the full SearchElements.
        /// name.
        /// </summary>
        static string Near(string type, string reference = "", string x = "", string y = "") =>
            $"<nearest><type>{type}</type><reference>{reference}</reference><x>{x}</x><y>{y}</y></nearest>";

        /// <summary>
        /// Always writes b.bprt, overwriting any earlier one, with the title "Invoice" and the
        /// given minimum and maximum page counts.
        /// </summary>
        Schematics Blueprint(string header, string fields, string footer = "", int min = 1, int max = 0) =>
            new Schematics(Write("b.bprt", $"<blueprint title=\"Invoice\" version=\"1\" minimum=\"{min}\" maximum=\"{max}\"><header><comment>c</comment></header>" +
                $"<search-elements><header>{header}</header><fields>{fields}</fields><footer>{footer}</footer></search-elements></blueprint>"));

        // OCR XML: line i has top 50*i and height 20; a character is 10 wide; every word has quality 100.
        OcrDocument Ocr(int pages, string barcodes, params string[] lines)
        {
            // Locations are written as top;right;bottom;left. Fetch and the Position rect later
            // use the same order.
            var sb = new StringBuilder("<Document>");
            // Every page gets the same lines and barcodes, so multi-page documents repeat the
            // invoice.
            for (int p = 1; p <= pages; p++)
            {
                sb.Append($"<page index=\"{p}\"><barcodes>{barcodes}</barcodes><areas><area index=\"0\" location=\"0;0;0;0\"><paragraph index=\"0\" location=\"0;0;0;0\">");
                for (int i = 0; i < lines.Length; i++)
                {
                    int top = 50 * i, col = 0, w = 0;
                    sb.Append($"<line index=\"{i}\" location=\"{top};{10 * lines[i].Length};{top + 20};0\">");
                    // Splitting on single spaces yields empty pieces for runs of spaces. Each
                    // empty piece still advances col by one, so word edges stay at character
                    // position times 10. For example, "Street" gets left 50 and right 110.
                    foreach (var word in lines[i].Split(' '))
                    {
                        if (word != "") sb.Append($"<word index=\"{w++}\" quality=\"100\" location=\"{top};{10 * (col + word.Length)};{top + 20};{10 * col}\">{SecurityElement.Escape(word)}</word>");
                        col += word.Length + 1;
                    }
                    sb.Append("</line>");
                }
                // Word text and the page text are XML-escaped so that characters like "(" or "&"
                // cannot break the document. The page text joins the lines with "\n".
                sb.Append($"</paragraph></area></areas><text>{SecurityElement.Escape(string.Join("\n", lines))}</text></page>");
            }
            return new OcrDocument(Write("p.ocr", sb + "</Document>"));
        }

        string Write(string name, string content)
        {
            var path = Path.Combine(dir, name);
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// Returns null when the page has no element with that full name.
        /// </summary>
        static string Value(OutPage page, string full) =>
            page.SearchElements.FirstOrDefault(f => f.FullName == "SearchElements." + full)?.Value;

        /// <summary>
        /// Line tops run from 0 to 450 in steps of 50: the title, Number/Date, Ship to, the street,
        /// Total, two phones, the table header, and two table rows.
        /// </summary>
        static readonly string[] Invoice =
        {
            "INVOICE",
            "Number:   123456   Date:   01/02/2024",
            "Ship to",
            "Main Street 10",
            "Total:   99,90",
            "(81) 3333-4444",
            "(81) 5555-6666",
            "Item   Qty",
            "Pen    2",
            "Ink    5",
        };

        /// <summary>
        /// Required header element; the pages tests match or reject a page by it.
        /// </summary>
        static readonly string Title = F("Header.Title", "RegularExpression", new[] { "INVOICE" }, control: "Required");

        [Fact]
        public void Blueprint_loads_saves_and_reloads()
        {
            // Adds a Last-type area to the label's constraints so that its serialization can be
            // checked below.
            var fields = F("Fields.Label", "RegularExpression", new[] { "Number:" })
                             .Replace("<search-constraints/>", "<search-constraints><areas><area><type>Last</type><ranges/><regions>r</regions></area></areas></search-constraints>") +
                         F("Fields.Cells", "Table", rel: R("TableHeader", "Fields.Label", "Left", 40), near: Near("Points", "", "5", "7"), control: "TableOfContents",
                           extra: "<max-number-of-lines>3</max-number-of-lines><max-space-length>7</max-space-length><required-search-elements><element>SearchElements.Fields.Label</element></required-search-elements>");
            var bp = Blueprint(Title, fields);
            // Saves under a new name with the false flag and reloads it, so every assertion below
            // checks the round-trip, not the in-memory blueprint.
            bp.Save(dir, "saved.bprt", false);
            var again = new Schematics(Path.Combine(dir, "saved.bprt"));

            Assert.Equal("Invoice", again.Title);
            // Elements come back in header-then-fields order, each with the SearchElements.
            // prefix.
            Assert.Equal(new[] { "SearchElements.Header.Title", "SearchElements.Fields.Label", "SearchElements.Fields.Cells" }, again.SearchElements.All.Select(f => f.FullName));
            var cells = again.SearchElements.Fields.Elements[1];
            Assert.Equal("TableOfContents", cells.SearchControl.Type.Rule);
            Assert.Equal("Table", cells.SearchOptions.SearchMode.Mode);
            Assert.Equal("TableHeader", cells.SearchRelations.Relations[0].Type);
            Assert.Equal(40, cells.SearchRelations.Relations[0].Offset);
            Assert.Equal("Points", cells.SearchRelations.Nearest.Type);
            Assert.Equal(7, cells.SearchRelations.Nearest.Y);
            Assert.Equal(3, cells.SearchOptions.MaxNumberOfLines);
            Assert.Equal(7, cells.SearchOptions.MaxSpaceLength);
            Assert.Equal(new[] { "SearchElements.Fields.Label" }, cells.SearchOptions.RequiredSearchElements);
            // Constraints holding a Last area serialize like the other constraint types.
            var stream = new MemoryStream();
            // Pushing the constraints through BinaryFormatter and back checks that they, including
            // the Last area, can be binary-serialized.
            new BinaryFormatter().Serialize(stream, again.SearchElements.Fields.Elements[0].SearchConstraints);
            stream.Position = 0;
            Assert.Equal("Last", ((SelreFen.Models.SearchConstraints)new BinaryFormatter().Deserialize(stream)).SearchAreas.Single().Type);
        }

        [Theory]
        [InlineData("INVOICE", true)]
        [InlineData("RECEIPT", false)]
        public void Apply_page_only_when_header_matches(string marker, bool matches)
        {
            // The header element is Required, so when its marker is absent from the page, Apply
            // returns null for the whole page.
            var bp = Blueprint(F("Header.Title", "RegularExpression", new[] { marker }, control: "Required"), F("Fields.Currency", "ConstantValue", new[] { "BRL" }));
            var page = new Analyzer().Apply(bp, Ocr(1, "", Invoice).Pages[0]);
            if (!matches) { Assert.Null(page); return; }
            // A matched page takes the blueprint title as its Type.
            Assert.Equal("Invoice", page.Type);
            Assert.Equal("BRL", Value(page, "Fields.Currency"));
        }

        [Theory]
        [InlineData(1, 0, "INVOICE", true)]
        [InlineData(2, 2, "INVOICE", true)]
        [InlineData(3, 0, "INVOICE", false)]
        [InlineData(1, 1, "INVOICE", false)]
        [InlineData(1, 0, "RECEIPT", false)]
        public void Apply_document_checks_page_count_and_required_fields(int min, int max, string required, bool matches)
        {
            // The document has two pages. In these cases, max 0 accepts them and so sets no upper
            // limit. A minimum of 3, a maximum of 1, or a required value that no page holds all
            // make Apply return null.
            var bp = Blueprint("", F("Fields.Must", "RegularExpression", new[] { required }, control: "Required"), min: min, max: max);
            var doc = new Analyzer().Apply(bp, Ocr(2, "", Invoice));
            if (!matches) { Assert.Null(doc); return; }
            Assert.Equal(2, doc.Pages.Count);
            Assert.All(doc.Pages, p => Assert.Equal("INVOICE", Value(p, "Fields.Must")));
        }

        [Fact]
        public void Fetch_joins_words_in_box()
        {
            var page = Ocr(1, "", Invoice).Pages[0];
            Assert.Equal("Main Street 10", new Analyzer().Fetch(page, new Location(150, 500, 170, 0)));
        }

        [Theory]
        [InlineData("Fields.Code", "ABC-123")]
        [InlineData("Fields.Number", "123456")]
        [InlineData("Fields.Position", "Total: 99,90")]
        [InlineData("Fields.Between", "123456")]
        [InlineData("Fields.Vertical", "Main Street 10")]
        [InlineData("Fields.Currency", "BRL")]
        [InlineData("Fields.Year", "{year}")]
        [InlineData("Fields.First", "123456")]
        [InlineData("Fields.Best", "123456")]
        [InlineData("Fields.Merge", "Number: 123456", true, 100)]
        [InlineData("Fields.Excluded", "123456")]
        [InlineData("Footer.Phone_2", "(81) 5555-6666")]
        [InlineData("Fields.Cells 1 Qty", "5")]
        [InlineData("Fields.BlankBetween", "")]
        [InlineData("Fields.BlankVertical", "")]
        [InlineData("Fields.NoHeader", "", false)]
        [InlineData("Fields.NoBound", "", false)]
        [InlineData("Fields.NoRows", "", false)]
        [InlineData("Fields.Local", "3333-4444")]
        [InlineData("Fields.SecondPhone", "(81) 5555-6666")]
        [InlineData("Fields.NoFaxNote", "", false)]
        public void Search_modes_find_values(string field, string expected, bool found = true, int quality = -1)
        {
            // All fields share one page. The Code field reads the QR barcode, and fields such as
            // Number, Between and Vertical are placed by relations to the label fields. Position's
            // rect spans top 200 to 220, which is the Total line. FirstFound and BestQuality fall
            // past the Missing field to Number. MergeFields joins the Label and Number values with
            // a space at quality 100. The Cells table is read as row 1 (Ink) in column Qty.
            var fields =
                F("Fields.Code", "Barcode") +
                F("Fields.Label", "RegularExpression", new[] { "Number:" }) +
                F("Fields.DateLabel", "RegularExpression", new[] { "Date:" }) +
                F("Fields.Ship", "RegularExpression", new[] { "Ship" }) +
                F("Fields.TotalLabel", "RegularExpression", new[] { "Total:" }) +
                F("Fields.Missing", "RegularExpression", new[] { "XYZ" }) +
                F("Fields.Number", "RegularExpression", new[] { @"\d{6}" }, rel: R("RightOf", "Fields.Label", "Right")) +
                F("Fields.Position", "Position", rect: "200;1000;220;0") +
                F("Fields.Between", "BetweenText", new[] { "any" }, rel: R("RightOf", "Fields.Label", "Right") + R("LeftOf", "Fields.DateLabel", "Left")) +
                F("Fields.Vertical", "BetweenTextVertical", new[] { "any" }, rect: "0;1000;0;-1", rel: R("Below", "Fields.Ship", "Bottom") + R("Above", "Fields.TotalLabel", "Top")) +
                F("Fields.Currency", "ConstantValue", new[] { "BRL" }) +
                F("Fields.Year", "ValueVariable", new[] { "CurrentYear" }) +
                F("Fields.First", "FirstFound", new[] { "SearchElements.Fields.Missing", "SearchElements.Fields.Number" }) +
                F("Fields.Best", "BestQuality", new[] { "SearchElements.Fields.Missing", "SearchElements.Fields.Number" }) +
                F("Fields.Merge", "MergeFields", new[] { "SearchElements.Fields.Label", "SearchElements.Fields.Number" }) +
                // A later field among the excluded elements has nothing to remove yet.
                F("Fields.Excluded", "MergeFields", new[] { "SearchElements.Fields.Label", "SearchElements.Fields.Number" },
                  extra: "<excluded-elements><element>SearchElements.Fields.Label</element><element>SearchElements.Fields.Item</element></excluded-elements>") +
                // The excluded text "(81)" is removed as it reads, not as a pattern.
                F("Fields.Area", "RegularExpression", new[] { @"^\(81\)$" }) +
                F("Fields.Local", "RegularExpression", new[] { @"\(\d{2}\)\s\d{4}-\d{4}" },
                  extra: "<excluded-elements><element>SearchElements.Fields.Area</element></excluded-elements>") +
                // Fields see the footer's results: its relations and prerequisites.
                F("Fields.SecondPhone", "RegularExpression", new[] { @"\(\d{2}\)\s\d{4}-\d{4}" }, rel: R("Below", "Footer.Phone_1", "Bottom")) +
                F("Fields.NoFaxNote", "ConstantValue", new[] { "BRL" }, extra: "<required-search-elements><element>SearchElements.Footer.Fax</element></required-search-elements>") +
                F("Fields.Item", "RegularExpression", new[] { "^Item$" }) +
                F("Fields.Qty", "RegularExpression", new[] { "^Qty$" }) +
                F("Fields.Cells", "Table", rel: R("TableHeader", "Fields.Item", "Left", 50) + R("TableHeader", "Fields.Qty", "Left", 50), control: "TableOfContents") +
                // Nothing lies between these labels; the tables lack a header or their Above bound.
                F("Fields.BlankBetween", "BetweenText", new[] { "any" }, rel: R("RightOf", "Fields.Label", "Right") + R("LeftOf", "Fields.Number", "Left")) +
                F("Fields.BlankVertical", "BetweenTextVertical", new[] { "any" }, rect: "0;1000;0;-1", rel: R("Below", "Fields.Label", "Bottom") + R("Above", "Fields.Ship", "Top")) +
                F("Fields.NoHeader", "Table", rel: R("TableHeader", "Fields.Missing", "Left", 50) + R("TableHeader", "Fields.Qty", "Left", 50), control: "TableOfContents") +
                F("Fields.NoBound", "Table", rel: R("TableHeader", "Fields.Item", "Left", 50) + R("TableHeader", "Fields.Qty", "Left", 50) + R("Above", "Fields.Missing", "Top"), control: "TableOfContents") +
                // These headers sit on the last line, so no rows lie below them.
                F("Fields.Ink", "RegularExpression", new[] { "^Ink$" }) +
                F("Fields.Five", "RegularExpression", new[] { "^5$" }) +
                F("Fields.NoRows", "Table", rel: R("TableHeader", "Fields.Ink", "Left", 50) + R("TableHeader", "Fields.Five", "Left", 50), control: "TableOfContents");
            // The Repeating footer field yields one element per match, numbered Phone_1 and
            // Phone_2. The Fax field finds nothing, which leaves NoFaxNote unfound.
            var footer = F("Footer.Phone", "RegularExpression", new[] { @"\(\d{2}\)\s\d{4}-\d{4}" }, control: "Repeating") +
                         F("Footer.Fax", "RegularExpression", new[] { "^FAX$" }, control: "Repeating");
            var bp = Blueprint(Title, fields, footer);
            // One QR barcode on page 1 supplies the Code field's value.
            var page = new Analyzer().Apply(bp, Ocr(1, "<barcode type=\"QRCODE\" confidence=\"1\" location=\"10;60;60;10\">ABC-123</barcode>", Invoice).Pages[0]);

            var hit = page.SearchElements.Single(f => f.FullName == "SearchElements." + field);
            // The value and the found flag are compared together. Blank results also have their
            // quality checked, and it must be 0; so must explicit qualities such as Merge's 100.
            Assert.Equal((expected.Replace("{year}", DateTime.Now.Year.ToString()), found), (hit.Value, hit.isFound));
            if (expected == "" || quality >= 0) Assert.Equal(Math.Max(quality, 0), hit.Quality);
        }

        /// <summary>
        /// A 3×3 grid whose cells start at columns 0, 5 and 10, so lefts are 0, 50 and 100 and tops
        /// are 0, 50 and 100. The reference cell 22 sits in the middle.
        /// </summary>
        static readonly string[] Grid = { "11   12   13", "21   22   23", "31   32   33" };

        /// <summary>
        /// With a relation, the cell nearest to 22 in that direction is picked. Without one, the
        /// nearest rule is applied around the point (115, 115), which lies inside cell 33.
        /// </summary>
        [Theory]
        [InlineData("Above", "Top", "", "12")]
        [InlineData("Below", "Bottom", "", "32")]
        [InlineData("LeftOf", "Left", "", "21")]
        [InlineData("RightOf", "Right", "", "23")]
        [InlineData("", "", "PageBottomEdge", "31")]
        [InlineData("", "", "PageRightEdge", "13")]
        [InlineData("", "", "XCoordinate", "13")]
        [InlineData("", "", "YCoordinate", "31")]
        [InlineData("", "", "Points", "33")]
        [InlineData("LeftOf", "Left", "", "21", "23")]
        [InlineData("RightOf", "Right", "", "23", "21")]
        public void Relations_and_nearest_pick_the_cell(string relation, string boundary, string nearest, string expected, string second = "")
        {
            // A second reference of the same relation narrows the area to the nearer one.
            var target = relation != ""
                ? F("Fields.Cell", "RegularExpression", new[] { @"^\d\d$" }, rel: R(relation, "Fields.Ref", boundary) + (second != "" ? R(relation, "Fields.Ref2", boundary) : ""), near: Near("Element", "SearchElements.Fields.Ref"))
                : F("Fields.Cell", "RegularExpression", new[] { @"^\d\d$" }, near: Near(nearest, "", "115", "115"));
            var bp = Blueprint("", F("Fields.Ref", "RegularExpression", new[] { "^22$" }) + F("Fields.Ref2", "RegularExpression", new[] { $"^{second}$" }) + target);
            var page = new Analyzer().Apply(bp, Ocr(1, "", Grid).Pages[0]);
            Assert.Equal(expected, Value(page, "Fields.Cell"));
        }

        [Theory]
        [InlineData("WScript.Quit 1", 100)]
        [InlineData("WScript.Quit 0", 0)]
        public void Validation_script_sets_quality(string script, int quality)
        {
            // The stub cscript directory sits four levels above the test binaries. Putting it
            // first on PATH makes it the one that runs.
            var stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs", "cscript"));
            var path = Environment.GetEnvironmentVariable("PATH");
            var temp = Environment.GetEnvironmentVariable("TEMP");
            Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + path);
            // TEMP points at the test folder so that any script files written there can be checked
            // and are removed with the folder.
            Environment.SetEnvironmentVariable("TEMP", dir);
            try
            {
                // Each repeated footer field is validated, not only the last.
                var bp = Blueprint("", F("Fields.Checked", "ConstantValue", new[] { "BRL" }, script: script),
                                   F("Footer.Phone", "RegularExpression", new[] { @"\(\d{2}\)\s\d{4}-\d{4}" }, control: "Repeating", script: script));
                var page = new Analyzer().Apply(bp, Ocr(1, "", Invoice).Pages[0]);
                // The count of three is Checked plus the footer's Phone_1 and Phone_2.
                Assert.Equal(3, page.SearchElements.Count);
                Assert.All(page.SearchElements, f => Assert.Equal(quality, f.Quality));
                // No .vbs file may remain in TEMP after the analysis.
                Assert.Empty(Directory.GetFiles(dir, "*.vbs"));
            }
            finally
            {
                // Restoring PATH and TEMP keeps the stub from leaking into other tests.
                Environment.SetEnvironmentVariable("PATH", path);
                Environment.SetEnvironmentVariable("TEMP", temp);
            }
        }
    }
}
