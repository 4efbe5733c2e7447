/*
 * Holds one filter: a column, named either by header or by index, and the value that cell must
 * equal.
 */
namespace BrireRex.Importers.Param {
    public class Csv {
        private string header;
        private int index;
        private string value;
        public Csv(string header, string value) {
            this.header = header; this.value = value;
        }
        public Csv(int index, string value) {
            this.index = index; this.value = value; this.header = string.Empty;
        }
        /// <summary>
        /// An index filter stores an empty header, so Header returns the index as text, such as
        /// "3", which GetHeaderIndex parses back into a number.
        /// </summary>
        public string Header { get { return header != string.Empty ? header : index.ToString(); } }
        public string Value { get => value; }
    }
}
