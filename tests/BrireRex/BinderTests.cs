using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using BrireRex.Basic;
using Xunit;
using OCR = BrireRex.Binder.OCR;
using Output = BrireRex.Binder.Output;
using Verified = BrireRex.Binder.Verified;

namespace Tests
{
    public class BrireRexBinderTests
    {
        const string Hocr = @"<html><body><div class='ocr_page' title='bbox 0 0 200 100; ppageno 0'>
<div class='ocr_carea' title='bbox 10 20 190 40'><p class='ocr_par' title='bbox 10 20 190 40'>
<span class='ocr_line' title='bbox 10 20 190 40; baseline 0 0'>
<span class='ocrx_word' title='bbox 10 20 50 40; x_wconf 91'>Ol&aacute;</span>
<span class='ocrx_word' title='bbox 60 20 190 40; x_wconf 88'>mundo</span>
</span></p></div></div></body></html>";

        [Fact]
        public void OcrFromHocrSavesAndLoadsFromOcrXml()
        {
            using (var t = new BrireRexTemp())
            {
                var doc = new OCR.Document(Hocr, "Olá mundo", new List<OCR.Barcode>());
                var area = doc.Pages.Single().Areas.Single();
                Assert.Equal(new Location(20, 190, 40, 10), area.Location);
                doc.Save(t["a.ocr"]);

                var back = new OCR.Document(t["a.ocr"]);
                var page = back.PageAt(0);
                Assert.Equal("Olá mundo", page.Text);
                Assert.Equal("Olá mundo", page.TagsAsText());
                var word = page.Areas[0].Paragraphes[0].Lines[0].Words[1];
                Assert.Equal(88, word.Quality);
                Assert.Equal(new Location(20, 190, 40, 60), word.Location);
                Assert.Null(back.PageAt(1));

                // Save() writes back to the file the document was loaded from; a failed save throws.
                back.PageAt(0).Index = 7;
                back.Save(false, false);
                Assert.Equal(7, new OCR.Document(t["a.ocr"]).PageAt(0).Index);
                Assert.ThrowsAny<System.Exception>(() => doc.Save(Path.Combine(t.Dir, "none", "b.ocr")));
                // A missing file fails at once instead of being waited for.
                var missing = Task.Run(() => new OCR.Document(t["none.ocr"]));
                Assert.True(((System.IAsyncResult)missing).AsyncWaitHandle.WaitOne(5000));
                Assert.IsType<FileNotFoundException>(missing.Exception.InnerException);
            }
        }

        [Fact]
        public void OcrPlainTextPagePlacesWordsByOffset()
        {
            using (var t = new BrireRexTemp())
            {
                // As 004's Browser does: a text page in a new document, saved as .ocr and read back unencrypted.
                var doc = new OCR.Document();
                doc.Pages.Add(new OCR.Page(string.Join(System.Environment.NewLine, "ab cd", "", "   ", "ef")));
                doc.Save(t["p.ocr"]);
                var page = new OCR.Document(t["p.ocr"], false).Pages.Single();
                var lines = page.Areas.Single().Paragraphes.Single().Lines;
                Assert.Equal(new[] { "ab cd", "ef" }, lines.Select(l => l.Text));
                Assert.Equal(new Location(0, 5, 0, 3), lines[0].Words[1].Location);
                Assert.Equal(1, lines[1].Index);
                // All adds the single words to a copy; the cached candidates stay as they were.
                Assert.Equal(new[] { "ab cd", "cd", "ab" }, lines[0].All().Select(w => w.Text));
                Assert.Equal(new[] { "ab cd", "cd" }, lines[0].Alternative().Select(w => w.Text));
            }
        }

        static Output.Field OutField(string name, bool export) =>
            new Output.Field(name, "SearchElements.Fields." + name, "STR", export, true, true, "v-" + name, 90, new Location(1, 2, 3, 4));

        [Fact]
        public void OutputDocumentSavesAndLoadsAgain()
        {
            using (var t = new BrireRexTemp())
            {
                var doc = new Output.Document { Status = "OK" };
                var p1 = new Output.Page { Index = 2 }; p1.SearchElements.Add(OutField("B", true));
                var p0 = new Output.Page { Index = 1 }; p0.SearchElements.Add(OutField("A", true)); p0.SearchElements.Add(OutField("X", false));
                doc.Pages.Add(p1); doc.Pages.Add(p0);
                doc.Save(t["d.ztd"]);

                // A loaded document saved again keeps a single root with the new status.
                var back = new Output.Document(t["d.ztd"]);
                back.Status = "DONE";
                back.Save(t["d.ztd"]);
                back = new Output.Document(t["d.ztd"]);
                back.Save();
                back = new Output.Document(t["d.ztd"]);
                Assert.Equal("DONE", back.Status);
                Assert.Equal(new[] { 1, 2 }, back.Pages.Select(p => p.Index));
                var a = back.GetFieldsAtPage(0).Single();
                Assert.Equal("v-A", a.Value);
                Assert.Equal(new Location(1, 2, 3, 4), a.Position);
                Assert.Equal(new[] { "A", "B" }, back.AllFields.Select(f => f.Name).OrderBy(n => n));
                Assert.Single(back.Pages[0].Fields);
            }
        }

        [Fact]
        public void VerifiedDocumentSavesAndLoads()
        {
            using (var t = new BrireRexTemp())
            {
                Assert.Empty(new Verified.Document(t["none.ztd"]).Pages);
                var doc = new Verified.Document { FileName = "f", Type = "T", Option = "O", Status = "ST" };
                var page = new Verified.Page { Index = 1, Status = "S" };
                page.SearchElements.Add(new Verified.Field("Nome", "SearchElements.Header.Nome", "STR", true, false, true, "Ana", 100, new Location(5, 6, 7, 8)));
                doc.Pages.Add(page);
                doc.Save(t["v.ztd"], false, false);
                doc.Save(t["v.ztd"], false, false);

                var back = new Verified.Document(t["v.ztd"], false);
                var field = back.Pages.Single().Header.Single();
                Assert.Equal("Ana", field.Value);
                Assert.Equal("5;6;7;8", field.Location);
                Assert.Equal("S", back.Pages[0].Status);
                Assert.Equal(new[] { "f", "T", "O", "ST" }, new[] { back.FileName, back.Type, back.Option, back.Status });
            }
        }

        [Fact]
        public void LogDocumentAndXmlEncoderAppendGroups()
        {
            using (var t = new BrireRexTemp())
            {
                foreach (var v in new[] { "1", "2" })
                {
                    var log = new global::BrireRex.Binder.Log.Document("log");
                    var lg = new global::BrireRex.Binder.Log.ElementsGroup("run");
                    lg.Elements.Add(new global::BrireRex.Binder.Log.Element("n", v));
                    log.ElementsGroups.Add(lg);
                    log.Save(t["log.xml"]);

                    var enc = new global::BrireRex.Encoders.Xml.Document("export");
                    var eg = new global::BrireRex.Encoders.Xml.ElementsGroup("row");
                    eg.Elements.Add(new global::BrireRex.Encoders.Xml.Element("v", v + "<&>"));
                    enc.ElementsGroups.Add(eg);
                    enc.Save(t["enc.xml"]);
                }
                var x = new XmlDocument(); x.Load(t["log.xml"]);
                Assert.Equal("12", string.Concat(x.SelectNodes("/log/run/n").Cast<XmlNode>().Select(n => n.InnerText)));
                x.Load(t["enc.xml"]);
                Assert.Equal("1<&>2<&>", string.Concat(x.SelectNodes("/export/row/v").Cast<XmlNode>().Select(n => n.InnerText)));

                new global::BrireRex.Encoders.Xml.Document("export").Save(t["enc.xml"], append: false);
                x.Load(t["enc.xml"]);
                Assert.Empty(x.DocumentElement.ChildNodes);
            }
        }

        [Fact]
        public void SynonymDictionaryLoadsAndSaves()
        {
            using (var t = new BrireRexTemp())
            {
                string path = t["syn.xml"];
                File.WriteAllText(path, $@"<?xml version=""1.0""?><document description=""d"" path=""{path}"">
<area description=""Contrato""><word><synonym description=""Contrato""/><synonym description=""Acordo""/></word>
<search><word><synonym description=""valor""/></word></search></area></document>");
                var doc = new global::BrireRex.Synonym.Document(path);
                doc.Areas[0].Titles[0].Synonyms.Add("Pacto");
                doc.Save();

                var back = new global::BrireRex.Synonym.Document(path);
                var area = back.Areas.Single();
                Assert.Equal("Contrato", area.Description);
                Assert.Equal(new[] { "Contrato", "Acordo", "Pacto" }, area.Titles.Single().Synonyms);
                Assert.Equal("valor", area.Words.Single().Synonyms.Single());
            }
        }
    }
}
