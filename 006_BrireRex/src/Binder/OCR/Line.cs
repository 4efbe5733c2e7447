/*
 * Models one recognised text line: its index, its bounding Location and an ordered list of Word
 * objects, with XML import and export. Besides the plain words it builds joined candidates, each a
 * Word spanning a run of neighbouring words. Strict mode tries every index range, while non-strict
 * mode takes one run from each start word onward. Alternative caches each mode's list on first
 * use, GetAlternative produces that list through Parse, and All adds the single words after the
 * candidates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using BrireRex.Basic;
using BrireRex.Util.Pad;

namespace BrireRex.Binder.OCR
{
    public class Line : IDisposable
    {
        private int index;
        private Location position;
        private List<Word> words;
        private List<Word> alternativesNonStrict;
        private List<Word> alternativesStrict;
        public List<Word> all;
        /// <summary>
        /// Joins the word texts with single spaces, ignoring the gaps stored in their locations.
        /// </summary>
        public string Text
        {
            get { 
                return string.Join(" ", words.Select(word => word.Text).ToArray());
            }
        }
        public void Dispose()
        {
            if(words != null)
                foreach (Word word in words)
                    word.Dispose();
            GC.SuppressFinalize(this);
        }
        public int Index
        {
            get { return index; }
            set { index = value; }
        }
        public Location Location
        {
            get { return position; }
            set { position = value; }
        }
        public List<Word> Words
        {
            get { return words; }
            set { words = value; }
        }
        public Line(int _Index, Location _Posision,List<Word> _Word )
        {
            index = _Index;
            position = _Posision;
            words = _Word;
        }
        /// <summary>
        /// Reads the index and location attributes and every descendant "word" element. A location
        /// that cannot be read becomes all zeros, while a bad index throws.
        /// </summary>
        public Line(XmlElement node)
        {
            words = new List<Word>();
            index = int.Parse(node.GetAttribute("index"));
            position = new Location(node.GetAttribute("location"));
            foreach (XmlElement element in node.GetElementsByTagName("word"))
                words.Add(new Word(element));
        }

        /// <summary>
        /// Each mode's list is computed on the first call and then kept, so later changes to Words
        /// do not show in it. All copies this list before extending it.
        /// </summary>
        public List<Word> Alternative(bool strict = false)
        {
            if (strict)
            {
                if (alternativesStrict == null)
                    alternativesStrict = GetAlternative(true);
                return alternativesStrict;
            }
            else
            { 
                if (alternativesNonStrict == null)
                    alternativesNonStrict = GetAlternative(false);
                return alternativesNonStrict;
            }
        }
        /// <summary>
        /// For every start index i, strict mode calls Parse(i, j) for each end j from i up to
        /// Count. Non-strict mode calls Parse(i, Count - 1) and stops that start after its first
        /// new candidate. A candidate whose text and location string equal an earlier one is
        /// skipped, and collection stops at 10. Example with words A, B, C at indexes 0 to 2 and
        /// small gaps: strict mode gives A, A B, A B C, B, B C, C, and non-strict mode gives A B C,
        /// B C, C.
        /// </summary>
        private List<Word> GetAlternative(bool strict = false)
        {
            List<Word> alternatives = new List<Word>();
            bool jump = false;
            for (int i=0; i < words.Count; i++)
            {
                jump = false;
                // j can reach words.Count, one past the last index. Parse then selects the same
                // words as for Count - 1, so that result is dropped as a duplicate.
                for (int j=i; j<= words.Count; j++) 
                {
                    if (jump)
                        break;
                    if (alternatives.Count() == 10)
                        break;
                    Word parsed;
                    if (strict)
                        parsed = Parse(i, j);
                    else
                        parsed = Parse(i, words.Count - 1);
                    if (parsed != null)
                        if (alternatives.Where(alternative=> alternative.Text == parsed.Text && alternative.Location.ToString() == parsed.Location.ToString()).Count() == 0)
                        {
                            alternatives.Add(parsed);
                            if (!strict)
                                jump = true;
                        }
                }
                if (alternatives.Count() == 10)
                    break;
            }
            return alternatives;
        }
        /// <summary>
        /// Returns the candidates first, then each original word whose text is not blank and that
        /// is not already present with the same text and location.
        /// </summary>
        public List<Word> All(bool strict = false)
        {
            // A copy, so the words added below do not reach the cached candidates.
            List<Word> alternatives = Alternative(strict).ToList();
            if (alternatives == null)
                alternatives = new List<Word>();
            foreach (Word word in words)
                if (alternatives.Where(alternative => alternative.Text == word.Text && alternative.Location.ToString() == word.Location.ToString()).Count() == 0)
                    if(word.Text.Trim()!=string.Empty)
                        alternatives.Add(word);
            return alternatives;
        }
        /// <summary>
        /// Selects words by their Index value, not by list position, and returns null when none
        /// fall within [begin, end]. The gap limit is twice the letter width of the widest word,
        /// that is, its width divided by its letter count and truncated. Words are taken in list
        /// order until one starts more than that limit to the right of the previous word's right
        /// edge. Example: a widest word HELLO that is 50 wide gives 10 per letter, so a gap over 20
        /// ends the run.
        /// </summary>
        private Word Parse(int begin, int end)
        {
            List<Word> wors = words.Where(word => word.Index >= begin && word.Index <= end).ToList();
            if (wors.Count == 0)
                return null;

            Word word_max = wors.OrderByDescending(x => x.Location.Width).First();
            int letterWidth = (int)((word_max.Location.Right - word_max.Location.Left) / word_max.Text.Length);

            List<Word> run = new List<Word>();
            for (int i = 0; i < wors.Count; i++)
            {
                if (run.Count != 0 && wors[i].Location.Left - run.Last().Location.Right > letterWidth * 2)
                    break;
                run.Add(wors[i]);
            }
            // The joined word has index -1 and the average quality rounded by Convert.ToInt32: 90
            // and 85 give 87.5, which rounds to 88. It takes the outer bounds of the run and the
            // texts joined by spaces.
            Word enlazada = new Word(
                -1,
                System.Convert.ToInt32(run.Select(word => word.Quality).Average()),
                new Location(
                run.Select(word => word.Location.Top).Min(),
                run.Select(word => word.Location.Right).Max(),
                run.Select(word => word.Location.Bottom).Max(),
                run.Where(word => word.Index >= begin && word.Index <= end).Select(word => word.Location.Left).Min()),
                string.Join(" ", run.Select(word => word.Text).ToArray())
                );
            // Top and bottom are then replaced by the line's own, so every candidate has the
            // line's height.
            enlazada.Location.Top = position.Top;
            enlazada.Location.Bottom = position.Bottom;
            return enlazada;
        }
        /// <summary>
        /// Writes a "line" element with index and location attributes and one child per word, the
        /// same shape the XmlElement constructor reads back.
        /// </summary>
        public XmlNode Export(XmlDocument context)
        {
            XmlElement line = context.CreateElement("line");
            line.SetAttribute("index", index.ToString());
            line.SetAttribute("location", position.ToString());
            foreach (Word word in words)
            {
                line.AppendChild(word.Export(context));
            }
            return line;
        }
    }
}
