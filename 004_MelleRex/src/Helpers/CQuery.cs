/*
 * Finds elements in MSHTML element collections with a small selector language, and compares
 * elements by their HTML or text. Find splits a selector at '>' and reads each step as tokens: a
 * tag with an optional index, or a bracketed attribute filter at the end of the step. A tag token
 * fills the working list from the given collections when the list is empty, and otherwise replaces
 * it with matching descendants. Bracket tokens filter the list, using searchByClass and
 * searchByInnerText for class and innerText. A tag step, or a filter on a non-empty list, that
 * leaves nothing stops the search and returns an empty list.
 */
using mshtml;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace MelleRex.Helpers
{
	/// <summary>
	/// Holds no state: every member is static, and the only field is the regex pattern.
	/// </summary>
	class CQuery
	{
        /// <summary>
        /// Uses C# string equality, so the match is exact and case-sensitive; the other three
        /// comparers work the same way on innerHTML or innerText.
        /// </summary>
        public static bool CompareInnerHtmlByValue(IHTMLElement element, string value)
        {
            return element.innerHTML == value;
        }

        public static bool CompareInnerHtmlByElements(IHTMLElement element1, IHTMLElement element2)
        {

			return element1.innerHTML == element2.innerHTML;
        }

        public static bool CompareInnerTextByValue(IHTMLElement element, string value)
        {
            return element.innerText == value;
        }

        public static bool CompareInnerTextByElements(IHTMLElement element1, IHTMLElement element2)
        {
            return element1.innerText == element2.innerText;
        }

        /// <summary>
        /// Splits one selector step into tokens. The first alternative takes a bracketed filter
        /// that runs to the end of the step. Because {0} repeats its bracket class zero times, the
        /// second alternative takes only a run of letters, digits and semicolons. For example,
        /// "TABLE;1[class=grid]" yields "TABLE;1" and "[class=grid]".
        /// </summary>
        private static string pattern = @"\[.*\]$|([:=\[\(]{0}[a-zA-Z0-9;]{1,})";
        /// <summary>
        /// The working list carries results from one token to the next and across '&gt;' steps, so
        /// each token refines what the previous ones found. When the list is empty, the next token
        /// starts again from listElements.
        /// </summary>
        public static List<IHTMLElement> Find(string selector, List<IHTMLElementCollection> listElements)
        {
            List<IHTMLElement> elements = new List<IHTMLElement>();
            // Set when a token empties the list; it ends both loops.
            var valid = true;
            foreach (var matchPart in selector.Split('>').ToList())
            {
                var matchs = Regex.Matches(matchPart, pattern);

                var actualMatch = 0;

                foreach (Match match in matchs)
                {
                    actualMatch += 1;

                    // A token starting with '[' is an attribute filter; any other token is read as
                    // a tag.
                    switch (match.Value[0])
                    {
                        case '[':
                            {
                                // Splits at the first '=' only, so "[href=a=b]" gives the name
                                // "href" and the value "a=b".
                                var parts = match.Value.TrimStart('[').TrimEnd(']').Split("=".ToCharArray(), 2);

                                // With nothing found yet, the filter fills the list by scanning
                                // every element of every collection; an empty result here does not
                                // stop the search.
                                if (elements.Count == 0)
                                {
                                    foreach (IHTMLElementCollection collection in listElements)
                                    {
                                        foreach (IHTMLElement element in collection)
                                        {
                                            var attribute = element.getAttribute(parts[0]);
                                            // Missing values are screened out as both null and
                                            // DBNull before the value is compared.
                                            if (attribute != null && !DBNull.Value.Equals(attribute) && attribute == parts[1])
                                                elements.Add(element);
                                        }
                                    }
                                }
                                else
                                {
                                    // The names CLASS and INNERTEXT are matched case-insensitively
                                    // and sent to their own matchers. Elements without a class are
                                    // dropped first because searchByClass runs a regex on
                                    // className.
                                    if (parts[0].ToUpper() == "CLASS")
                                    {
                                        elements = searchByClass(elements.Where(i => i.className != null && i.className != string.Empty).ToList(), parts[1]);
                                        if (elements.Count == 0)
                                            valid = false;
                                    }
                                    else if (parts[0].ToUpper() == "INNERTEXT")
                                    {
                                        elements = searchByInnerText(elements, parts[1]);
                                        if (elements.Count == 0)
                                            valid = false;
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // A token with no '=' leaves the list as it is; this
                                            // break leaves the switch, not the loop.
                                            if (parts.Count() == 1)
                                            {
                                                break;
                                            }

                                            // Keeps an element whose attribute compares equal to
                                            // the value. When the value contains ".*", it also
                                            // keeps an element whose attribute text contains the
                                            // value with every ".*" removed, so "[href=.*login]"
                                            // keeps an href of "/user/login?x=1".
                                            elements = elements
												.Where(element => element.getAttribute(parts[0]) == parts[1] ||
												(Regex.IsMatch(parts[1], @"\.\*") &&
												element.getAttribute(parts[0]) != null &&
												((string)element.getAttribute(parts[0])).Contains(parts[1].Replace(".*", ""))))
												.ToList();
                                            if (elements.Count == 0)
                                                valid = false;
                                        }
                                        catch (Exception)
                                        {
                                            throw;
                                        }
                                    }
                                }
                            }
                            break;
                        case ':':
                                  // specific selector
                            break;
                        default:
                            {
                                // The token is "tag" or "tag;index", e.g. "DIV;2" for the DIV at
                                // index 2. Only parts is upper-cased; the tag lookups below use the
                                // original text.
                                var parts = match.Value.ToUpper().Split(";".ToCharArray(), 2);
                                // Because getChildren is called with a dynamic argument, its
                                // result is dynamic and has to be cast to a List before Skip and
                                // Take, which are extension methods and cannot bind on dynamic.
                                // With an index, Skip(n).Take(1) keeps at most the zero-based n-th
                                // match for each collection. int.Parse throws when the text after
                                // ';' is not a number.
                                if (elements.Count == 0)
                                {
                                    foreach (IHTMLElementCollection collection in listElements)
                                    {
                                        if (parts.Count() == 1)
                                        {
                                            elements.AddRange(getChildren(collection.tags(match.Value)));
                                        }
                                        else
                                            elements.AddRange(((List<IHTMLElement>)getChildren(collection.tags(match.Value.Split(';')[0]))).Skip(int.Parse(parts[1])).Take(1));
                                    }
                                }
                                else
                                {
                                    // Descendants found under every current element are gathered
                                    // and replace the list, so the step moves down the tree. An
                                    // element nested inside two current elements is added once for
                                    // each of them.
                                    var elementsTemp = new List<IHTMLElement>();
                                    foreach (IHTMLElement element in elements)
                                    {
                                        if (parts.Count() == 1)
                                        {
                                            elementsTemp.AddRange(getChildren((element.all as IHTMLElementCollection).tags(match.Value)));
                                        }
                                        else
                                        {
                                            // Keeps the descendant at that index among the
                                            // element's descendants with that tag.
                                            elementsTemp.AddRange(((List<IHTMLElement>)getChildren((element.all as IHTMLElementCollection).tags(match.Value.Split(';')[0]))).Skip(int.Parse(parts[1])).Take(1));
                                        }
                                    }
                                    elements = elementsTemp;
                                }

                                // This check runs whether the list was filled or narrowed, so a
                                // tag that matches nothing ends the search.
                                if (elements.Count == 0)
                                    valid = false;
                            }
                            break;
                    }
                    // A failed token skips the rest of its step, and the check below skips the
                    // remaining steps.
                    if (!valid) break;
                }
                if (!valid) break;
            }
            // When the search stopped early this list is empty, because valid is set only right
            // after the list is found empty.
            return elements;
        }

        /// <summary>
        /// Treats value as '|'-separated regular expressions, unanchored and tested against the
        /// whole className string. An element is added once, on its first matching pattern, so
        /// "btn|link" keeps the className "nav btn-primary".
        /// </summary>
        private static List<IHTMLElement> searchByClass(List<IHTMLElement> elements, string value)
        {
            var result = new List<IHTMLElement>();
            var parts = value.Split('|').ToList();

            foreach (var element in elements)
            {
                foreach (var part in parts)
                {
                    if (Regex.IsMatch(element.className, part))
                    {
                        result.Add(element);
                        break;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Matches text while ignoring punctuation and spaces. Each '|' alternative is reduced to
        /// its word characters and searched for in each element's innerText with non-word
        /// characters removed. Only the first matching element is added for each alternative, so
        /// the result can repeat an element that several alternatives match.
        /// </summary>
        private static List<IHTMLElement> searchByInnerText(List<IHTMLElement> elements, string value)
        {
            // result vai receber uma lista de ELEMENTOS HTML
            var result = new List<IHTMLElement>();

            // value vai ser a partir de regex >> ^Formulário\b

            // parts vai receber uma lista de cada PALAVRA do regex previamente passado
            var parts = value.Split('|').ToList();
            // Escapes such as \b and then non-word characters are stripped before escaping. So
            // these replacements only matter for characters that \W keeps.
            var replaceList = new List<string> { "\\", "$", "^", "*", "(", ")", "+", "{", "}", "[", "]", "|", "?", "-", ".", "/" };

            //passamos por cada EXPRESSÃO contida no REGEX
            foreach (var part in parts)
            {
                //removemos TODOS os caracteres não permitidos por ALFANUMERICO

                var partTemp = Regex.Replace(part, @"\\\w|\W", string.Empty);
                //E na EXPRESSÃO dizemos que seus caracteres para 'ALFANUMERICO' devem ser 'nada'

                //efetuamos a substituição e geramos um array ciclico para substituição 
                //da EXPRESSÃO com a lista de 'replaces'
                replaceList.ForEach(c => partTemp = partTemp.Replace(c, @"\" + c));


                // For "^Formulário\b", the stripping drops "\b" and "^" and leaves "Formulário",
                // since \w in .NET covers accented letters. An innerText of "Formulário de
                // cadastro" becomes "Formuláriodecadastro", which contains it.
                foreach (var element in elements)
                {

                    // innerText é o conteúdo do elemento HTML EX: <p>Algum texto bem aqui</p> 
                    // o innerText seria o -> Algum texto bem aqui
                    var innerText = element.innerText;


                    // Elements whose innerText is null are skipped.
                    if (innerText != null)
                    {
                        // caso haja um inner text, agora vamos fazer do mesmo modo que o de cima
                        // removemos os caractéres não aceitos
                        var partInnerText = Regex.Replace(innerText, @"\W", string.Empty);

                        // An alternative stripped down to an empty string matches any text, so it
                        // adds the first element that has text.
                        if (Regex.IsMatch(partInnerText, partTemp))
                        {
                            result.Add(element);
                            // Leaves the element loop and moves on to the next alternative.
                            break;
                        }
                    }
                }
            }

            return result;
        }



        /// <summary>
        /// The parameter is dynamic, so foreach binds to whatever collection object is passed at
        /// run time and casts each item to IHTMLElement.
        /// </summary>
        private static List<IHTMLElement> getChildren(dynamic elements)
        {
            var result = new List<IHTMLElement>();

            foreach (IHTMLElement element in elements)
            {
                result.Add(element);
            }

            return result;
        }

        /// <summary>
        /// Walks parent.children depth-first and adds each child whose tagName equals tagName
        /// upper-cased, ahead of that child's own matches; parent itself is never tested.
        /// </summary>
        private static List<IHTMLElement> getChild(IHTMLElement parent, string tagName)
        {
            var result = new List<IHTMLElement>();

            foreach (IHTMLElement children in parent.children)
            {
                if (children.tagName == tagName.ToUpper())
                    result.Add(children);

                result.AddRange(getChild(children, tagName));
            }
            return result;
        }
    }
}
