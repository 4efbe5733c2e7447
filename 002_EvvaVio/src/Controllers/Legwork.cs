/*
 * Matches a template (Schematics) against OCR output, for a whole document or for one page, and
 * builds output pages of found fields. Both Match methods check page bounds and then call Search,
 * which walks the template fields in order. For each field, GetHypotheses collects candidate
 * values by the field's search mode, and GetFields turns those candidates into output fields.
 * Results found earlier feed later fields through limits, relations and merge modes, so the order
 * of elements in the template matters. A null return means the input did not fit the template.
 */
using System;
using System.Linq;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text.RegularExpressions;

using EvvaVio.Models;
using EvvaVio.Controllers.Validation;

using SelreFen;
using SelreFen.Models;

using BrireRex;
using BrireRex.Basic;
using OCR = BrireRex.Binder.OCR;
using Output = BrireRex.Binder.Output;

namespace EvvaVio.Controllers
{
    internal class Legwork
    {
        /// <summary>
        /// Searches each page with every template element in one pass, starting from an empty
        /// result list, so one page's results never feed another page's search.
        /// </summary>
        public Output.Document Match(Schematics schematics, OCR.Document document)
        {
            Output.Document result = new Output.Document();

            // The page count must lie within the template's bounds, and a maximum of 0 means no
            // upper limit. Example: minimum 1, maximum 0 and 5 pages passes, while minimum 2 with
            // 1 page returns null.
            if (document.Pages.Count >= schematics.MinimumNumberOfPages && (document.Pages.Count <= schematics.MaximumNumberOfPages || schematics.MaximumNumberOfPages == 0))
            {
                foreach (OCR.Page page in document.Pages)
                {
                    Output.Page search = new Output.Page(page.Text) { Index = page.Index, FullText = page.Text, Type = schematics.Title };

                    List<Output.Field> fields = Search(schematics.SearchElements.All, page);

                    // The catch surrounds the whole loop, so if an Add throws, the remaining
                    // fields of that page are not added and only the stack trace is written to the
                    // console.
                    try
                    {
                        foreach (Output.Field field in fields)
                            search.SearchElements.Add(field);
                    }
                    catch (Exception erro)
                    {
                        Console.Write(erro.StackTrace);
                    }

                    result.Pages.Add(search);
                }

                // Pairs every output field with its page and looks for one that is not found and
                // whose full name belongs to a template element of the RequiredElement control
                // type. A single such miss on any page discards the whole document, even if
                // another page found the same field.
                if (result.Pages.SelectMany(p => p.SearchElements, (p, f) => new { p, f }).Where(a => a.f.isFound == false && schematics.SearchElements.All.Where(arch => (arch.SearchControl.Type is SearchControlTypes.RequiredElement)).Select(arch => arch.FullName).ToList().Contains(a.f.FullName)).Select(a => a.f).Count() > 0)
                {
                    return null;
                }

            }
            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Matches one page on its own. Here page.Index, not a page count, is checked against the
        /// template's page bounds, and a maximum of 0 again means no upper limit.
        /// </summary>
        public Output.Page Match(Schematics schematics, OCR.Page page)
        {
            Output.Page result;

            if (page.Index >= schematics.MinimumNumberOfPages && (page.Index <= schematics.MaximumNumberOfPages || schematics.MaximumNumberOfPages == 0))
            {
                List<Output.Field> fields;

                // Every header element must be found, or the page is rejected. Example: 3 header
                // elements with 2 found returns null. Header results serve only this check and are
                // not added to the output page.
                if (schematics.SearchElements.Header.Elements.Count() > 0)
                {
                    List<Output.Field> fieldsHeader = Search(schematics.SearchElements.Header.Elements, page);
                    if (fieldsHeader.Where(h => h.isFound).Count() != schematics.SearchElements.Header.Elements.Count())
                        return null;
                }

                result = new Output.Page(page.Text)
                {
                    Type = schematics.Title,
                    Index = page.Index,
                    FullText = page.Text
                };

                // Footer elements are searched first and their results are passed into the field
                // search. Field relations and merge modes can therefore refer to footer results,
                // and the returned list holds footer and field results together.
                fields = Search(schematics.SearchElements.Footer.Elements, page);

                fields = Search(schematics.SearchElements.Fields.Elements, page, fields);
                try
                {
                    foreach (Output.Field field in fields)
                        result.SearchElements.Add(field);
                }
                catch (Exception erro)
                {
                    Console.Write(erro.StackTrace);
                }
            }
            else
            {
                result = null;
            }

            return result;
        }

        /// <summary>
        /// Fields are searched in template order. Each search sees the results found so far, so
        /// relations and merge modes can only refer to earlier fields or to the results passed
        /// in; the returned list holds both.
        /// </summary>
        private List<Output.Field> Search(List<Field> searchable, OCR.Page page, List<Output.Field> result = null)
        {
            result = result ?? new List<Output.Field>();

            foreach (Field field in searchable)
            {
                // The search region comes from the field's relations to results already in the
                // list. With no SearchRelations, null relations are passed.
                Location limit = LegworkFilters.Limit.Go(field.SearchRelations?.Relations, result);

                result.AddRange(GetFields(GetHypotheses(field, page, result, limit), result, field.SearchRelations?.Nearest, field));
            }
            return result;
        }

        private List<Hypothesis> GetHypotheses(Field field, OCR.Page page, List<Output.Field> found, Location limit)
        {
            List<Hypothesis> options = new List<Hypothesis>();

            // The mode is a string compared with the names of the SearchModeTypes members. An
            // unknown mode yields no candidates, and GetFields then reports a not-found field.
            switch (field.SearchOptions.SearchMode.Mode)
            {
                case nameof(SearchModeTypes.Barcode):
                    // Each barcode recognised on the page becomes a candidate.
                    options.AddRange(LegworkMethods.BarcodeSearch.Search(page.Barcodes, field.SearchOptions));
                    break;
                case nameof(SearchModeTypes.BestQuality):
                    // BestQuality, FirstFound and MergeFields work only on fields already found
                    // whose full names are listed in SearchValues. Those fields must therefore
                    // come earlier in the template or be in the passed-in results.
                    options.AddRange(LegworkMethods.BestQuality.Search(found.Where(f => field.SearchOptions.SearchValues.Contains(f.FullName)).ToList()));
                    break;
                case nameof(SearchModeTypes.BetweenText):
                    // Needs exactly two relations. The first names the field that starts the span
                    // and the second the field that ends it, and both are looked up among earlier
                    // results. If either one is missing, no candidate is added, and the loop stops
                    // once one candidate exists.
                    if (field.SearchRelations.Relations.Count == 2)
                    {
                        Output.Field first = LegworkFilters.Title.Go(found, field.SearchRelations.Relations[0].Reference, true);

                        Output.Field last = LegworkFilters.Title.Go(found, field.SearchRelations.Relations[1].Reference, true);

                        limit = new Location(-1, -1, -1, -1);

                        foreach (string pattern in field.SearchOptions.SearchValues)
                        {
                            if (first != null && last != null)
                                options.Add(LegworkMethods.BetweenText.Search(page, first.Position, last.Position, field.SearchOptions));
                            if (options.Count > 0)
                            {
                                break;
                            }
                        }
                    }
                    break;
                case nameof(SearchModeTypes.BetweenTextVertical):
                    // Follows the same rules as BetweenText, using the vertical variant between
                    // the two reference positions.
                    if (field.SearchRelations.Relations.Count == 2)
                    {
                        Output.Field first = LegworkFilters.Title.Go(found, field.SearchRelations.Relations[0].Reference, true);

                        Output.Field last = LegworkFilters.Title.Go(found, field.SearchRelations.Relations[1].Reference, true);

                        limit = new Location(-1, -1, -1, -1);

                        foreach (string pattern in field.SearchOptions.SearchValues)
                        {
                            if (first != null && last != null)
                                options.Add(LegworkMethods.BetweenTextVertical.Search(page, first.Position, last.Position, field.SearchOptions));
                            if (options.Count > 0)
                            {
                                break;
                            }
                        }
                    }
                    break;
                case nameof(SearchModeTypes.ConstantValue):
                    // ConstantValue and ValueVariable build candidates from SearchValues alone,
                    // without reading the page.
                    options.AddRange(LegworkMethods.ConstantValue.Search(field.SearchOptions.SearchValues));
                    break;
                case nameof(SearchModeTypes.FirstFound):
                    options.AddRange(LegworkMethods.FirstFound.Search(found.Where(f => field.SearchOptions.SearchValues.Contains(f.FullName)).ToList()));
                    break;
                case nameof(SearchModeTypes.MergeFields):
                    options.AddRange(LegworkMethods.MergeFields.Search(found.Where(f => field.SearchOptions.SearchValues.Contains(f.FullName)).ToList()));
                    break;
                case nameof(SearchModeTypes.Position):
                    // The template rectangle is passed as a Location in top, right, bottom, left
                    // order.
                    options.AddRange(LegworkMethods.Position.Search(page, new Location(field.SearchOptions.Rect.Top, field.SearchOptions.Rect.Right, field.SearchOptions.Rect.Bottom, field.SearchOptions.Rect.Left)));
                    break;
                case nameof(SearchModeTypes.RegularExpression):
                    // Each pattern is run inside the limit from the field's relations, and the
                    // matches of all patterns are pooled as candidates.
                    foreach (string pattern in field.SearchOptions.SearchValues)
                    {
                        options.AddRange(LegworkMethods.RegularExpression.Search(pattern, page, limit, field.SearchOptions).ToList());
                    }
                    break;
                case nameof(SearchModeTypes.ValueVariable):
                    options.AddRange(LegworkMethods.ValueVariable.Search(field.SearchOptions.SearchValues));
                    break;
                default:
                    break;
            }

            // An excluded element not searched yet, or with no text, is skipped. Its value is
            // matched literally and removed from each matching candidate.
            if (field.SearchOptions.ExcludedElements.Count() > 0 && options.Count() > 0)
            {
                field.SearchOptions.ExcludedElements.ForEach(element =>
                {
                    Output.Field exclude = found.Find(block => block.FullName == element);
                    if (string.IsNullOrEmpty(exclude?.Value)) return;
                    options.Where(x => Regex.IsMatch(x.Value, Regex.Escape(exclude.Value))).ToList().ForEach(o => o.Value = Regex.Replace(o.Value, Regex.Escape(exclude.Value), string.Empty).Trim());
                }
                    );
            }

            return options;
        }

        /// <summary>
        /// Turns candidates into output fields by one of four paths: repeating elements, a
        /// nearest-to-reference pick, a best-quality pick, or a single not-found field when there
        /// are no candidates.
        /// </summary>
        private List<Output.Field> GetFields(List<Hypothesis> hypothesis, List<Output.Field> found, SearchNearestTypes.INearest nearest, Field intent)
        {
            List<Output.Field> fields = new List<Output.Field>();

            // A repeating element yields one field per hypothesis, numbered from 1.
            if (intent.SearchControl.Type.Rule == new SearchControlTypes.RepeatingElement().Rule && hypothesis.Count > 0)
            {
                // Example: a field named "Item" with 3 candidates gives "Item 1", "Item 2" and
                // "Item 3", each marked found with its own value. No nearest or quality pick is
                // made.
                for (int i = 0; i < hypothesis.Count; i++)
                {
                    string name = string.Format("{0} {1}", intent.Name, i + 1);
                    string fullName = string.Format("{0} {1}", intent.FullName, i + 1);
                    fields.Add(new Output.Field(name, fullName, intent.SearchOptions.ContentType.Type, intent.Export, intent.Verification, true, hypothesis[i].Value, hypothesis[i].Quality, hypothesis[i].Location));
                }
            }
            else if (hypothesis.Count > 1 && nearest != null)
            {
                // With several candidates and a nearest rule, LegworkFilters.Immediate picks one
                // relative to earlier results. If it picks none, the field is emitted as not
                // found, with an empty value, quality 0 and no location.
                Hypothesis hip = LegworkFilters.Immediate.Go(nearest, found, hypothesis);

                fields.Add(new Output.Field(intent.Name, intent.FullName, intent.SearchOptions.ContentType.Type, intent.Export, intent.Verification, hip != null, hip != null ? hip.Value : string.Empty, hip != null ? hip.Quality : 0, hip != null ? hip.Location : null));
            }
            else if (hypothesis.Count > 0)
            {
                // A null first candidate is replaced by an empty value at (0,0,0,0) with quality
                // 0, so the script and the quality pick still get a value.
                if (hypothesis[0] == null)
                {
                    hypothesis[0] = new Hypothesis("", new Location(0, 0, 0, 0), 0);
                }

                hypothesis.ForEach(hip =>
                {
                    // With a validation script, each candidate's quality becomes 100 if the script
                    // passes and 0 otherwise, replacing the search quality. Without a script,
                    // qualities are kept.
                    hip.Quality = intent.ValidationScript != string.Empty ? CallScript.ExecuteValidationVBScript(intent.ValidationScript, hip.Value) ? 100 : 0 : hip.Quality;
                });
                
                // The candidate picked by LegworkFilters.Quality.Higher becomes the field, and a
                // null pick gives a not-found field.
                Hypothesis higher = LegworkFilters.Quality.Higher(hypothesis);

                fields.Add(new Output.Field(intent.Name, intent.FullName, intent.SearchOptions.ContentType.Type, intent.Export, intent.Verification, higher != null, higher != null ? higher.Value : string.Empty, higher != null ? higher.Quality : 0, higher != null ? higher.Location : null));
            }
            else
            {
                // With no candidates the field is still emitted, marked not found, so the
                // required-element check in Match can see the miss.
                fields.Add(new Output.Field(intent.Name, intent.FullName, intent.SearchOptions.ContentType.Type, intent.Export, intent.Verification, false, string.Empty, 0, null));
            }

            if (fields.Count() > 0){
                // Every field is validated, so on the single-candidate path the script runs twice
                // for the same value.
                fields.ForEach(f => f.Quality = intent.ValidationScript != string.Empty ? CallScript.ExecuteValidationVBScript(intent.ValidationScript, f.Value) ? 100 : 0 : f.Quality);
            }

            return fields;
        }
    }
}
