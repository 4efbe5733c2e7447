/*
 * Reads a delimited text file into rows of strings and selects the rows whose value in one column
 * matches a filter. The first line can be taken as upper-cased headers, so columns can be
 * addressed by name without regard to case, or by number. Filters compare cell and value after
 * trimming both and removing whatever a given regular expression matches. The list form of find
 * runs each filter in turn and concatenates the matches.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BrireRex.Importers.Param;

namespace BrireRex.Importers {
    public class Csv {
        private List<string> headers;
        public List<string> Headers { get => headers ?? new List<string>(); }
        private List<List<string>> content;
        private List<List<string>> all;
        /// <summary>
        /// Built once, on first access, as a copy of the parsed rows and cached in all, so later
        /// changes to the returned list persist across calls.
        /// </summary>
        public List<List<string>> Content { 
            get {
                if (all != null) return all;
                all = new List<List<string>>();
                content.ForEach(line => {
                    var l = new List<string>();
                    line.ForEach(word => l.Add(word));
                    all.Add(l);
                });
                return all;
            }
        }
        public Csv(string path, char separator, bool haveheaders = false) {
            int i = 0; 
            var lines = File.ReadLines(path);
            content = new List<List<string>>();
            foreach (var line in lines) {
                i++; 
                if(i==1 & haveheaders) {
                    headers = line.ToUpperInvariant().Split(separator).ToList();
                } else content.Add(line.Split(separator).ToList());
            }
        }
        /// <summary>
        /// A numeric string is used directly as the column index. Otherwise the name is looked up
        /// upper-cased among the headers, which gives -1 when absent and requires the headers to
        /// have been read.
        /// </summary>
        public int GetHeaderIndex(string value) {
            int i;
            if(int.TryParse(value, out i)) return i;
            else {
                return headers.IndexOf(value.ToUpperInvariant());
            }
        }
        public List<List<string>> filter(Param.Csv param, string removeChars) {
            var index = GetHeaderIndex(param.Header);
            removeChars = removeChars != null ? removeChars : "";
            // Example: with removeChars "[.-]", the cell "123.456-7" matches the value "1234567".
            // An empty pattern leaves both strings unchanged.
            return Content.Where(item => Regex.Replace(item[index].Trim(), removeChars, string.Empty) == Regex.Replace(param.Value.Trim(), removeChars, string.Empty)).ToList();
        }
        /// <summary>
        /// Representa o método de busca de resultados
        /// </summary>
        /// <param name="param">Parâmetros do filtro</param>
        /// <param name="removeChars">Expressão regular usada para remover caracteres indesejados</param>
        public List<List<string>> find(Param.Csv param, string removeChars = "") {
            return filter(param, removeChars);
        }
        /// <summary>
        /// Retorna a lista combinada de resultados de um conjunto de filtros
        /// </summary>
        /// <param name="ListOfParams">Coleção de filtros</param>
        /// <param name="removeChars">Expressão regular usada para remover caracteres indesejados</param>
        /// <returns>Resultado da seleção</returns>
        public List<List<string>> find(List<Param.Csv> ListOfParams, string removeChars = "") {
            // A row that matches several filters appears once per filter in the result.
            var results = new List<List<string>>();
            ListOfParams.ForEach(param => {
                filter(param, removeChars).ForEach(f => { results.Add(f); });
            });
            return results;
        }
    }
}
