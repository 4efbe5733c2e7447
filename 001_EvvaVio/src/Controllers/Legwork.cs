/*
 * Matches a template (Schematics) against OCR pages and builds output pages of fields. Match for a
 * document searches every template element on each page, then rejects the document if a required
 * element is missing. Match for a page requires all header elements to be found, then searches the
 * footer and then the field elements. Search walks the elements in template order and grows one
 * result list, which later elements read for their dependencies, limits and source values.
 * GetHypotheses produces candidate values for one element by its search mode, and GetFields
 * reduces them to output fields by the element's control type, optionally rescored by a validation
 * script.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelreFen;
using SelreFen.Models;
using BrireRex.Binder.OCR;
using BrireRex.Binder.Output;
using EvvaVio.Controllers.LegworkMethods;
using SelreFen.Models.SearchRelationTypes;
using SelreFen.Models.SearchNearestTypes;
using EvvaVio.Controllers.LegworkFilters;
using EvvaVio.Models;
using System.Text.RegularExpressions;
using EvvaVio.Controllers.Validation;
using BrireRex.Basic;
using Document = BrireRex.Binder.Output.Document;
using Page = BrireRex.Binder.OCR.Page;
using Field = BrireRex.Binder.Output.Field;

namespace EvvaVio.Controllers
{
    class Legwork
    {
        public Document Match(Schematics schematics, BrireRex.Binder.OCR.Document document)
        {
            
            var output = new Document();

            // A maximum of zero means there is no upper limit: with minimum 2 and maximum 0, a
            // 1-page document returns null and a 40-page one is processed.
            if (document.Pages.Count < schematics.MinimumNumberOfPages || (document.Pages.Count > schematics.MaximumNumberOfPages && schematics.MaximumNumberOfPages != 0))
                return null;
            

            foreach (Page page in document.Pages)
            {
                var chunk = new BrireRex.Binder.Output.Page(page.Text);
                chunk.Index = page.Index;
                chunk.FullText = page.Text;
                chunk.Type = schematics.Title;

                // Each page is searched with a fresh result list, so dependencies between elements
                // only work within one page.
                var found = Search(schematics.SearchElements.All, page);

                try
                {
                    foreach (var element in found)
                        chunk.SearchElements.Add(element);
                }
                catch (Exception e)
                {                    
                    Console.Write(e.StackTrace);
                }
                output.Pages.Add(chunk);
            }

            /*Verify Missing fields*/
            if (output.Pages.SelectMany(p => p.SearchElements,
                (p, f) => new { p, f }).Where(a => !a.f.isFound && schematics.SearchElements.All.Where(arch => arch.SearchControl.Type is SelreFen.Models.SearchControlTypes.RequiredElement).Select(arch => arch.FullName).ToList().Contains(a.f.FullName))
                .Select(a => a.f).Count() > 0)
            {
                // Any result on any page that is not found and whose full name belongs to an
                // element controlled as RequiredElement rejects the whole document, even if the
                // same element was found on another page.
                return null;
            }

            return output;
        }
        public BrireRex.Binder.Output.Page Match(Schematics schematics, Page page)
        {
            // The page index is checked against the same bounds as a page count, with zero as the
            // maximum again meaning no upper limit.
            if (page.Index < schematics.MinimumNumberOfPages || (page.Index > schematics.MaximumNumberOfPages && schematics.MaximumNumberOfPages != 0))
                return null;

            BrireRex.Binder.Output.Page chunk;
            List<Field> found;

            if (schematics.SearchElements.Header.Elements.Count() > 0)
            {
                var header = Search(schematics.SearchElements.Header.Elements, page);
                // Every header element must be found on the page, or the page does not match.
                // Header results are used only for this check: they are not added to the output or
                // passed to later searches.
                if (header.Where(h => h.isFound).Count() != schematics.SearchElements.Header.Elements.Count())
                    return null;
            }

            chunk = new BrireRex.Binder.Output.Page(page.Text);
            chunk.Type = schematics.Title;
            chunk.Index = page.Index;
            chunk.FullText = page.Text;

            // The footer is searched first, and its results are passed in when the fields are
            // searched, so fields can depend on footer results and the returned list holds both.
            found = Search(schematics.SearchElements.Footer.Elements, page);
            found = Search(schematics.SearchElements.Fields.Elements, page, found);

            try
            {
                foreach (var element in found)
                    chunk.SearchElements.Add(element);
            }
            catch (Exception e)
            {
                Console.Write(e.StackTrace);
            }

            return chunk;
        }
        /// <summary>
        /// Fields are searched in template order, and each one sees only the results passed in
        /// and those of the fields before it; the returned list holds both.
        /// </summary>
        List<Field> Search(List<SelreFen.Models.Field> searchable, Page page, List<Field> result = null)
        {
            result = result ?? new List<Field>();

            foreach (var fieldable in searchable)
            {
                // A required element blocks this one only when it is already in the result list
                // and marked not found; one that has not been searched yet does not block it.
                if (fieldable.SearchOptions.RequiredSearchElements.Count > 0)
                {
                    bool someNotFound = false;
                    foreach (var element in fieldable.SearchOptions.RequiredSearchElements)
                    {
                        bool notFound =
                            result.Where(f => f.FullName == element)
                                    .Where(f => f.isFound == false).FirstOrDefault() != null;

                        if(notFound)
                        {
                            someNotFound = true;
                        }
                    }

                    if(someNotFound)
                    {
                        // The not-found placeholder has an empty value, quality 0 and no location.
                        // Because it is added to the result list, any later element that requires
                        // this one is skipped in turn.
                        result.Add(new Field(fieldable.Name, fieldable.FullName, fieldable.SearchOptions.ContentType.Type, fieldable.Export, fieldable.Verification, false, string.Empty, 0,null));
                        continue;
                    }
                }

                // Limit.Go derives the search area from the element's relations and the earlier
                // results. GetHypotheses uses it for Position, RegularExpression and Table
                // searches.
                Location limit = EvvaVio.Controllers.LegworkFilters.Limit.Go(fieldable.SearchRelations?.Relations,result);

                result.AddRange(GetFields(GetHypotheses(fieldable, page, result, limit),result, fieldable.SearchRelations?.Nearest, fieldable));
            }
            return result;
        }
        private List<Hypothesis> GetHypotheses(SelreFen.Models.Field field, Page page, List<Field> found, Location limit)
        {
            var options = new List<Hypothesis>();
            // A mode that is not listed produces no candidates, so the element ends up as not
            // found.
            switch (field.SearchOptions.SearchMode.Mode)
            {

                case "Barcode":
                    options.AddRange(BarcodeSearch.Search(page.Barcodes, field.SearchOptions));
                    break;

                case "BestQuality":
                    // BestQuality, FirstFound and MergeFields read earlier results rather than the
                    // page; SearchValues names the full names of the results to use.
                    options.AddRange(BestQuality.Search(found.Where(f => field.SearchOptions.SearchValues.Contains(f.FullName)).ToList()));
                    break;

                case "BetweenText":
                case "BetweenTextVertical":
                    // Needs exactly two relations, taken as the start and end markers (above and
                    // below for BetweenTextVertical); otherwise no candidates are produced.
                    if (field.SearchRelations.Relations.Count == 2)
                    {
                        var initial = EvvaVio.Controllers.LegworkFilters.Title.Go(found, field.SearchRelations.Relations[0].Reference, true);
                        var final = EvvaVio.Controllers.LegworkFilters.Title.Go(found, field.SearchRelations.Relations[1].Reference, true);
                        // This reset only affects the local limit, which is not read again in this
                        // branch.
                        limit = new Location(-1,-1,-1,-1);

                        // At most one candidate is added: on the first pass it is added if both
                        // markers were found, and the loop then stops. If either marker is
                        // missing, no later pass can add one either.
                        foreach (string value in field.SearchOptions.SearchValues)
                        {
                            if (initial != null && final != null)
                                options.Add(field.SearchOptions.SearchMode.Mode == "BetweenText"
                                    ? BetweenText.Search(page, initial.Position, final.Position, field.SearchOptions)
                                    : BetweenTextVertical.Search(page, initial.Position, final.Position, field.SearchOptions));

                            if (options.Count > 0)
                                break;
                        }
                    }
                    break;
                case "ConstantValue":
                    options.AddRange(ConstantValue.Search(field.SearchOptions.SearchValues));
                    break;

                case "FirstFound":
                    options.AddRange(FirstFound.Search(found.Where(f => field.SearchOptions.SearchValues.Contains(f.FullName)).ToList()));
                    break;

                case "MergeFields":
                    options.AddRange(MergeFields.Search(found.Where(f => field.SearchOptions.SearchValues.Contains(f.FullName)).ToList()));
                    break;

                case "Position":
                    // A limit that prints as "-1;-1;-1;-1" counts as no limit, and the search
                    // falls back to the fixed rectangle from the element's options.
                    options.AddRange(EvvaVio.Controllers.LegworkMethods.Position.Search(page, (limit.ToString() != "-1;-1;-1;-1") ? limit : field.SearchOptions.Rect));
                    break;

                case "RegularExpression":
                    // Each search value is a separate pattern, and the candidates from all
                    // patterns are pooled for GetFields to choose from.
                    foreach(string value in field.SearchOptions.SearchValues)
                    {
                        options.AddRange(RegularExpression.Search(value, page, limit, field.SearchOptions).ToList());
                    }
                    
                    break;

                case "ValueVariable":
                    options.AddRange(ValueVariable.Search(field.SearchOptions.SearchValues));
                    break;

                case "Table":
                    options.AddRange(EvvaVio.Controllers.LegworkMethods.Table.Search(field.SearchRelations, page, found, limit));
                    break;


            }
            /*Extra filter*/
            if (field.SearchOptions.ExcludedElements.Count() > 0 && options.Count() > 0)
            {
                field.SearchOptions.ExcludedElements.ForEach(element =>
                {
                    // An element not searched yet, or with no text, has nothing to remove; the
                    // text is matched literally.
                    var key = found.Find(block => block.FullName == element);
                    if (string.IsNullOrEmpty(key?.Value)) return;
                    options.Where(x => Regex.IsMatch(x.Value, Regex.Escape(key.Value))).ToList()
                            .ForEach(o => { o.Value = Regex.Replace(o.Value, Regex.Escape(key.Value), string.Empty).Trim(); });
                });
            }
            return options;
        }
        private List<Field> GetFields(List<Hypothesis> hypothesis, List<Field> found, INearest nearest, SelreFen.Models.Field intent)
        {
            var fields = new List<Field>();

            /// Tables extractor ------------------
            if (intent.SearchControl.Type.Rule == new SelreFen.Models.SearchControlTypes.TableOfContents().Rule && hypothesis.Count > 0)
            {
                // The TableHeader relations define the columns. At least one is needed, since the
                // first candidate reads headers[0].
                var headers = intent.SearchRelations.Relations.Where(ele => ele.Type == "TableHeader").ToList<IRelation>();
                int line = 0, column = 0;

                // Candidates are laid out row by row. With headers A and B and five candidates,
                // the names come out as 0 A, 0 B, 1 A, 1 B, 2 A. Each column label is the part of
                // the header reference after its last dot.
                hypothesis.ForEach(hypt =>
                {
                    string name = $"{intent.Name} {line} {headers[column].Reference.Split('.').Last()}";
                    string fullname = $"{intent.FullName} {line} {headers[column].Reference.Split('.').Last()}";

                    fields.Add(new Field(name, fullname, intent.SearchOptions.ContentType.Type, intent.Export, intent.Verification, true, hypt.Value, hypt.Quality, hypt.Location));

                    if (++column == headers.Count)
                    {
                        column = 0;
                        line++;
                    }
                });
            }
            else
            /// Repeating Element Type
            if (intent.SearchControl.Type.Rule == new SelreFen.Models.SearchControlTypes.RepeatingElement().Rule && hypothesis.Count > 0)
            {

                // Only candidates with quality 100 are kept. The second OrderBy makes Top the sort
                // key, and because the sort is stable, candidates on the same Top stay longest
                // first.
                hypothesis = hypothesis.Where(h => h.Quality == 100).OrderByDescending(x => x.Value.Length).OrderBy(y => y.Location.Top).ToList();
                var output = new List<Hypothesis>();

                hypothesis.ForEach(o => {
                    // A candidate is kept only if no kept candidate has the same truncated Top. It
                    // must also differ from every kept candidate in Left, Right, Bottom or value.
                    // This leaves at most one entry per line: the longest one on that line.
                    var line = output.Where(r => (int)r.Location.Top == (int)o.Location.Top).ToList();
                    if (line.Count() == 0)
                    {
                        var actual = output.Where(r => (int)r.Location.Left == (int)o.Location.Left
                                                        && (int)r.Location.Right == (int)o.Location.Right
                                                        && (int)r.Location.Bottom == (int)o.Location.Bottom                                                        
                                                        && r.Value == o.Value)
                                                        .Select(l => l).ToList();
                        if (actual.Count() == 0)
                        {
                            output.Add(o);
                        }
                    }
                });

                // Names are numbered from 1 in top-to-bottom order, giving Name_1, Name_2 and so
                // on, while k indexes the kept list from 0.
                for (int k = 0, j = 1; j <= output.Count; j++)
                {
                    string name = $"{intent.Name}_{j}";
                    string fullname = $"{intent.FullName}_{j}";

                    fields.Add(new Field(name, fullname, intent.SearchOptions.ContentType.Type, intent.Export, intent.Verification, true, output[k].Value, output[k].Quality, output[k].Location));
                    k++;
                }
            }
            else
            if (hypothesis.Count > 1 && nearest != null)
            {
                // When there are several candidates and a nearest relation, Immediate.Go picks one
                // against the earlier results. If it returns null, the field is recorded as not
                // found.
                var target = Immediate.Go(nearest, found, hypothesis);
                fields.Add(new Field(intent.Name, intent.FullName, intent.SearchOptions.ContentType.Type, intent.Export, intent.Verification, target !=null , target != null ? target.Value : string.Empty, target != null ? target.Quality : 0, target != null ? target.Location : null));
            }
            else
            if (hypothesis.Count > 0)
            {
                // A null first candidate is replaced with an empty one of quality 0 at location
                // (0,0,0,0).
                if (hypothesis[0] == null)
                {
                    hypothesis[0] = new Hypothesis("", new Location(0, 0, 0, 0), 0);
                }

                hypothesis.ForEach(hip => {
                    // With a validation script, each candidate's quality becomes 100 if the script
                    // accepts its value and 0 otherwise, so the script decides the choice below.
                    hip.Quality = (intent.ValidationScript != string.Empty) ? (CallScript.ExecuteValidationVBScript(intent.ValidationScript, hip.Value) ? 100 : 0) : hip.Quality;
                });

                // Quality.Higher chooses among the candidates. The field counts as found only if
                // it returns a candidate.
                var target = Quality.Higher(hypothesis);
                fields.Add(new Field(intent.Name, intent.FullName, intent.SearchOptions.ContentType.Type, intent.Export, intent.Verification, target != null, target != null? target.Value : string.Empty, target != null? target.Quality : 0, target != null? target.Location : null));

            }
            else
            {
                // With no candidates at all, a single not-found field with an empty value, quality
                // 0 and no location is recorded.
                fields.Add(new Field(intent.Name, intent.FullName, intent.SearchOptions.ContentType.Type, intent.Export, intent.Verification, false, string.Empty, 0, null));
            
            }

            if (fields.Count() > 0)
            {
                // The script also runs on every field added, even when it is empty or not found.
                fields.ForEach(f => f.Quality = (intent.ValidationScript != string.Empty) ? (CallScript.ExecuteValidationVBScript(intent.ValidationScript, f.Value) ? 100 : 0) : f.Quality);
            }


            return fields;
        }
    }
}
