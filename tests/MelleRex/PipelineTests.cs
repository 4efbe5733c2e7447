/*
 * Runs the publication pipeline on disk without a browser. Each test writes .ocr files into a
 * fresh temporary folder and runs Extractor over some of them, which writes .ztd sidecars. It then
 * checks how a Workflow built from a RoadMap sorts those files into its queues. Ocr writes a
 * single-page OCR document per file. EmptyWorkflow writes a bare road map beside the folder and
 * records the workflow, so Dispose can clear its folders before the folder is deleted. The queues
 * fill while the test runs, so tests that read them poll through WaitFor first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using global::MelleRex.Models.Items;
using global::MelleRex.Models.Process;
using global::MelleRex.Models.Workflow;
using global::MelleRex.Persistence;
using global::MelleRex.Tasks;
using File = global::MelleRex.Models.Items.File;

namespace Tests.MelleRex
{
    /// <summary>The Publications pipeline without the browser: RoadMap, Workflow, Folder/Queue, Extractor.</summary>
    public class PipelineTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder; the road
        /// map from EmptyWorkflow is written next to it as dir + ".wflow", not inside it.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "mellerex-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Every workflow made by EmptyWorkflow, kept so Dispose can empty its Folders before the
        /// directory under them is removed.
        /// </summary>
        private readonly List<Workflow> workflows = new List<Workflow>();

        public PipelineTests()
        {
            // The shipped configuration is copied to the output under "Automation Labs\Robot".
            Environment.SetEnvironmentVariable("ProgramData", AppDomain.CurrentDomain.BaseDirectory);
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // Folders are emptied first, so no workflow still lists the folder that is about to be
            // deleted.
            workflows.ForEach(w => w.Folders.Clear());
            Directory.Delete(dir, true);
            // File.Delete does nothing when the file is absent, so tests that never call
            // EmptyWorkflow still dispose without error.
            System.IO.File.Delete(dir + ".wflow");
        }

        /// <summary>
        /// A new Schematics is loaded from the blueprint file on every read, so tests never share
        /// one instance.
        /// </summary>
        private static SelreFen.Schematics Blueprint => new SelreFen.Schematics(Path.Combine(Basic.BlueprintsFolder, "Publicacao.bprt"));

        // As Browser.SaveData writes a publication: the "Meta" values one per line, one page.
        private File Ocr(string name, params string[] lines)
        {
            // name may hold a subfolder, as in "sub/e", so the parent directory is created before
            // saving.
            string path = Path.Combine(dir, name + ".ocr");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            var ocr = new global::BrireRex.Binder.OCR.Document();
            // All lines go into one page, joined by the platform newline.
            ocr.Pages.Add(new global::BrireRex.Binder.OCR.Page(string.Join(Environment.NewLine, lines)));
            ocr.Save(path);
            return new File(path);
        }

        private Workflow EmptyWorkflow()
        {
            string path = dir + ".wflow";
            // The same path is rewritten on each call, with three empty settings sections.
            System.IO.File.WriteAllText(path, "<workflow-settings><InputSettings/><OutputSettings/><SyncSettings/></workflow-settings>");
            var workflow = new Workflow(new RoadMap(path));
            workflows.Add(workflow);
            return workflow;
        }

        private static void WaitFor(Func<bool> condition)
        {
            // Polls at most 200 times with 50 ms pauses, about 10 seconds, and stops as soon as
            // the condition holds.
            for (int i = 0; i < 200 && !condition(); i++) Thread.Sleep(50);
            // Checked once more after the loop, so a timeout fails the test instead of passing
            // silently.
            Assert.True(condition());
        }

        [Fact]
        public void ShippedRoadMapGivesTheSourcesAndTheBlueprintOfTheWorkflow()
        {
            // Reads the shipped road map rather than an EmptyWorkflow, so these checks follow the
            // configuration copied to the output.
            var workflow = new Workflow(new RoadMap(Basic.WorkflowFullPath));

            var input = workflow.InputConfigurations.Single();
            Assert.Equal(new[] { "AASP", "READJSON" }, new[] { input.OutputFolder, input.ActionsElements[0].Actions[0].Type });
            Assert.Equal(new[] { "Meta", "Meta", "Meta", "SearchLog", "SearchLog" }, input.SearchElements.Select(e => e.GoTo));
            Assert.Equal("DataJuri", workflow.OutputConfigurations.Single().Title);
            // Assert.Subset takes the superset first: the shipped sync configuration may hold more
            // blocks, but it must hold each of these twelve.
            Assert.Subset(new HashSet<string>(workflow.SyncConfigurations.Single().BlockElements.Select(b => b.Name)),
                new HashSet<string> { "CreateActivity", "UpdateActivity", "UpdateActivityConsulta", "FinalizeActivity", "CreateCase", "CloseCase", "CreateLawsuit", "UpdateLawsuit",
                    "CreateLawsuitPhase", "CreateLawsuitPhaseProgress", "CreateLawsuitDemand", "CreateLawsuitPhaseProgressLocal" });
            Assert.Equal("Publicacao", workflow.Blueprints.Single().Title);
        }

        [Fact]
        public void QueueTakesTheFolderTreeWithStatusesFromTheSidecars()
        {
            // a and sub/e are never extracted, so they have no .ztd sidecar.
            Ocr("a", "sem metadados");
            Ocr(Path.Combine("sub", "e"), "em subpasta");
            var extractor = new Extractor();
            // Each extractor run writes a .ztd for a file whose number the blueprint matches.
            foreach (var name in new[] { "b", "c", "d" }) extractor.Execute(Ocr(name, "1234567-12.2024.8.26.0100"), new List<SelreFen.Schematics> { Blueprint });
            // c and d then get other statuses, written straight into their sidecars.
            foreach (var (name, status) in new[] { ("c", "INTEGRATED"), ("d", "GROUPED") })
            {
                var file = new File(Path.Combine(dir, name + ".ocr"));
                file.METAObject.Status = status;
                file.METAObject.Save(file.META);
            }
            // This file is not an .ocr; the count of 5 below shows it is not taken as a queue
            // file.
            System.IO.File.WriteAllText(Path.Combine(dir, "notes.xml"), "<x/>");

            var workflow = EmptyWorkflow();
            workflow.Folders.Add(new Folder(dir, false));
            // Queue is read before polling, and WaitFor then waits until all five .ocr files (a,
            // b, c, d and sub/e) are listed.
            var queue = workflow.Queue;
            WaitFor(() => workflow.Queues.Files.Count == 5);

            // Files without a sidecar go to extraction, including e, which is found under sub.
            Assert.Equal(new[] { "e", "a" }, workflow.Queues.Extraction.Select(f => f.Name));
            Assert.Equal(new[] { "b" }, workflow.Queues.Integration.Select(f => f.Name));
            // c (INTEGRATED) and d (GROUPED) both come out with the Basic.INTEGRATED status, and
            // neither is in the two work queues above.
            Assert.Equal(new[] { "c", "d" }, workflow.Queues.Files.Where(f => f.Status == Basic.INTEGRATED).Select(f => f.Name));
        }

        [Fact]
        public void ExtractorWritesTheBlueprintFieldsOrUnkwonToTheZtd()
        {
            var matched = Ocr("a", "1234567-12.2024.8.26.0100", "31/01/2024", "DJE - NumeroPublicacao: 2 - TextoPublicacao: Fica intimado o autor.");
            var unmatched = Ocr("b", "texto qualquer");
            // A second page numbered 1, the number the first one is given in the .ztd.
            using (var ocr = new global::BrireRex.Binder.OCR.Document(unmatched.OCR))
            {
                ocr.Pages.Add(new global::BrireRex.Binder.OCR.Page("outra página") { Index = 1 });
                ocr.Save(unmatched.OCR);
            }
            // An .ocr cut short.
            var broken = new File(Path.Combine(dir, "c.ocr"));
            // Text that isn't XML, so reading it raises XmlException.
            System.IO.File.WriteAllText(broken.FullPath, "cortado");

            new Extractor().Execute(matched, new List<SelreFen.Schematics> { Blueprint });
            // An empty blueprint list matches nothing, so every page of b is written as UNKWON.
            new Extractor().Execute(unmatched, new List<SelreFen.Schematics>());
            // Kept in a variable so that its Running flag can be read after Execute throws.
            var extractor = new Extractor();
            Assert.ThrowsAny<System.Xml.XmlException>(() => extractor.Execute(broken, new List<SelreFen.Schematics> { Blueprint }));
            // After the failure the extractor isn't left running, and the file is marked ERROR.
            Assert.Equal((false, "ERROR"), (extractor.Running, broken.Status));

            var meta = new global::BrireRex.Binder.Output.Document(matched.META, false);
            Assert.Equal(new[] { "INTEGRATION", "Publicacao", "INTEGRATION" }, new[] { meta.Status, meta.Pages.Single().Type, matched.Status });
            // From the third line only the part from "TextoPublicacao:" onward is kept as
            // Conteudo, and the date is stored under its own label.
            Assert.Equal(new Dictionary<string, string> {
                    ["SearchElements.Fields.NrProcesso"] = "1234567-12.2024.8.26.0100",
                    ["Data da publicação"] = "31/01/2024",
                    ["SearchElements.Fields.Conteudo"] = "TextoPublicacao: Fica intimado o autor." },
                meta.AllFields.ToDictionary(f => f.FullName, f => f.Value));
            var unknown = new global::BrireRex.Binder.Output.Document(unmatched.META, false).Pages;
            // The duplicate page index set above still ends up as pages 1 and 2.
            Assert.Equal(new[] { ("UNKWON", 1), ("UNKWON", 2) }, unknown.Select(p => (p.Type, p.Index)));
        }

        [Fact]
        public void FiledFileMovesWithItsZtdAndLeavesTheQueue()
        {
            new Extractor().Execute(Ocr("a", "1234567-12.2024.8.26.0100"), new List<SelreFen.Schematics> { Blueprint });
            var workflow = EmptyWorkflow();
            workflow.Folders.Add(new Folder(dir, false));
            // Queue is read before the wait, as in the queue test.
            var queue = workflow.Queue;
            WaitFor(() => workflow.Queues.Integration.Count == 1);
            // The destination is outside dir, so after the move the watched folder no longer holds
            // the file.
            string done = Path.Combine(dir + "-done", "AASP");
            Directory.CreateDirectory(done);
            try
            {
                // As Browser.ExecuteAndMove ends a filing.
                var file = workflow.Queues.Integration.Single();
                file.METAObject.Status = "INTEGRATED";
                file.METAObject.Save(file.META);
                // Move takes the .ztd along with the .ocr.
                file.Move(done);

                Assert.Equal(new[] { "a.ocr", "a.ztd" }, Directory.GetFiles(done).Select(Path.GetFileName).OrderBy(n => n));
                Assert.Equal("INTEGRATED", new File(Path.Combine(done, "a.ocr")).Status);
                // Once the file has left the watched folder, it is gone from the queue's file
                // list.
                Assert.Empty(workflow.Queues.Files);
            }
            finally
            {
                // Deleted here because Dispose removes only dir and the .wflow, not this sibling
                // folder.
                Directory.Delete(dir + "-done", true);
            }
        }
    }
}
