using System;
using System.Linq;

// Extract <blueprint.bprt> <page.ocr> <out.ztd>: classifies each OCR page with one blueprint and
// saves the fields found, the way MelleRex's Extractor does with its list of blueprints.
class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 3)
        {
            Console.Error.WriteLine("usage: Extract <blueprint.bprt> <page.ocr> <out.ztd>");
            return 2;
        }
        var blueprint = new SelreFen.Schematics(args[0]);
        var analyzer = new EvvaVio.Analyzer();
        using (var ocr = new BrireRex.Binder.OCR.Document(args[1]))
        using (var metadata = new BrireRex.Binder.Output.Document())
        {
            int index = 1;
            foreach (var page in ocr.Pages)
            {
                var subitem = analyzer.Apply(blueprint, page) ?? new BrireRex.Binder.Output.Page { Index = page.Index, Type = "UNKWON" };
                subitem.Index = index++;
                metadata.Pages.Add(subitem);
                foreach (var field in subitem.SearchElements.OrderBy(f => f.FullName))
                    Console.WriteLine($"page {subitem.Index} {subitem.Type} {field.FullName} = {field.Value} ({field.Quality})");
            }
            metadata.Status = "INTEGRATION";
            metadata.Save(args[2]);
        }
        return 0;
    }
}
