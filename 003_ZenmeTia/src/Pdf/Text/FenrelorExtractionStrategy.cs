/*
 * Turns iTextSharp text render events into lines and word boxes for one page. RenderText files
 * each chunk under an integer baseline key, using the previous chunk's baseline Y when the chunk
 * lies on nearly the same line. It appends the chunk's text to that line and splits it into words,
 * with boxes estimated from equal character widths and Y flipped against the page height given to
 * the constructor. GetResultantText prints the lines top to bottom, and Content builds a Page
 * holding at most one Area with one Paragraph of Line objects.
 */
using System.Collections.Generic;
using System.Linq;
using iTextSharp.text.pdf.parser;
using System.Text;
using System;
using BrireRex;
using BrireRex.Basic;
using BrireRex.Binder.OCR;

namespace ZenmeTia.Pdf.Text
{
    using Line = BrireRex.Binder.OCR.Line;

    public class FenrelorExtractionStrategy : ITextExtractionStrategy, IRenderListener
    {
        private Vector lastStart;
        private Vector lastEnd;
        /// <summary>
        /// Keys are negated baseline Y values, so ascending order runs from the top of the page
        /// down.
        /// </summary>
        private SortedDictionary<int, LineContent> results = new SortedDictionary<int, LineContent>();
        private float PageHeight { get; }

        public FenrelorExtractionStrategy(float height)
        {
            this.PageHeight = height;
        }

        public virtual void BeginTextBlock()
        {

        }

        public virtual void EndTextBlock()
        {

        }

        public virtual void RenderImage(ImageRenderInfo renderInfo)
        {

        }

        public virtual string GetResultantText()
        {
            StringBuilder sb = new StringBuilder();
            foreach (KeyValuePair<int, LineContent> content in results)
            {
                sb.AppendLine(content.Value.stringBuilder.ToString());
            }
            return sb.ToString();
        }

        public Page Content
        {
            get
            {
                int index = 1;
                List<Line> lines = new List<Line>();

                foreach (KeyValuePair<int, LineContent> linha in results)
                {
                    // Entries without any words are skipped.
                    var queryOrder = linha.Value.Words.Where(w => w.Text != string.Empty).OrderBy(x => x.Location.Left);

                    if (queryOrder != null && queryOrder.Count() > 0)
                    {
                        // Words in one entry can sit on different bottoms, since chunks within one
                        // unit share a key; each distinct bottom becomes its own Line, in
                        // first-seen order.
                        var baseLines = linha.Value.Words.Select(w => w.Location.Bottom).Distinct().ToList();

                        for (int i = 0; i < baseLines.Count(); i++)
                        {
                            var palavras = linha.Value.Words.Where(w => w.Location.Bottom == baseLines[i]).ToList();

                            var content = new Line(index, new Location((int)palavras.Min(w => w.Location.Top), (int)palavras.Max(w => w.Location.Right), (int)palavras.Max(w => w.Location.Bottom), (int)palavras.Min(w => w.Location.Left)), palavras);

                            // A Line whose top and bottom both equal an earlier one's is merged
                            // into it: the box widens, and the words are sorted by Left and
                            // renumbered from 1.
                            var duplicado = lines.Where(l => l.Location.Top == content.Location.Top && l.Location.Bottom == content.Location.Bottom).FirstOrDefault();

                            if (duplicado == null)
                            {
                                lines.Add(content);
                            }
                            else
                            {
                                double min = content.Words.Min(w => w.Location.Left);
                                double max = content.Words.Max(w => w.Location.Right);

                                if (duplicado.Location.Left > min)
                                    duplicado.Location.Left = (int)min;

                                if (duplicado.Location.Right < max)
                                    duplicado.Location.Right = (int)max;

                                duplicado.Words.AddRange(content.Words);

                                duplicado.Words = duplicado.Words.OrderBy(w => w.Location.Left).ToList();

                                int newIndex = 1;
                                duplicado.Words.ForEach(w => w.Index = newIndex++);
                            }

                            // The index advances even for merged lines, so Line indexes can skip
                            // numbers.
                            index++;
                        }

                    }
                }

                List<Paragraph> paragraphs = new List<Paragraph>();

                // A single Paragraph covers every line; with no lines there is none, and the Page
                // returned has no Area.
                if (lines.Count > 0)
                    paragraphs.Add(new Paragraph(1, new Location(lines.Min(l => l.Location.Top), lines.Max(l => l.Location.Right), lines.Max(l => l.Location.Bottom), lines.Min(l => l.Location.Left)), lines.OrderBy(l => l.Index).ToList()));

                List<Area> areas = new List<Area>();

                if (paragraphs.Count > 0)
                    areas.Add(new Area(1, new Location(paragraphs.First().Location.Top, paragraphs.Last().Location.Right, paragraphs.First().Location.Bottom, paragraphs.First().Location.Left), paragraphs));

                return new Page(0, "", areas, new List<Barcode>());
            }
        }

        public virtual void RenderText(TextRenderInfo renderInfo)
        {

            LineSegment segment = renderInfo.GetBaseline();
            Vector start = segment.GetStartPoint();
            Vector end = renderInfo.GetAscentLine().GetEndPoint();
            // A baseline at Y 700.6 gives key 700, stored as -700, so it sorts before a line at Y
            // 500 (key -500).
            int chave = (int)start[Vector.I2];


            // The first chunk has no previous one to compare against, so it skips this test.
            if (this.results.Count != 0)
            {
                //Descobre se o baseline bate com a da anterior
                Vector p1 = start;
                Vector p0 = this.lastStart;
                Vector p11 = this.lastEnd;
                // This is the squared distance from the new baseline start to the line through the
                // previous baseline start and the previous ascent-line end.
                float dist = (p11.Subtract(p0)).Cross(p0.Subtract(p1)).LengthSquared /
                  p11.Subtract(p0).LengthSquared;
                float distEpsilon = 1f; //1 pontos
                if (dist <= distEpsilon)
                {
                    //copia a chave da anterior
                    chave = (int)this.lastStart[Vector.I2];
                }
            }


            //inverte o pontilhado para garantir a ordem correta de insercao no dicionario
            chave *= -1;


            if (!results.ContainsKey(chave))
            {
                results.Add(chave, new LineContent());
            }


            string texto = renderInfo.GetText();
            IList<TextRenderInfo> infoText = renderInfo.GetCharacterRenderInfos();

            // Chunks that share a key are appended with no separator, so GetResultantText shows
            // them joined.
            results[chave].stringBuilder.Append(texto);

            this.lastStart = start;
            this.lastEnd = end;

            // This estimates the width per character from the chunk's start to its ascent-line
            // end; an empty chunk adds no words but still opens its line entry.
            float singleWidth = (end[Vector.I1] - start[Vector.I1]) / (float)texto.Length;

            var lastChar = string.Empty;

            var currentXfinal = start[Vector.I1];
            // Flips to a top-down origin: with page height 792, ascent at 708 and baseline at 700,
            // top is 84 and bottom is 92; a zero-height box gets its bottom moved one unit lower.
            var lastTop = PageHeight - end[Vector.I2];
            var lastBottom = PageHeight - start[Vector.I2];

            if (lastTop == lastBottom)
                lastBottom++;

            // Non-blank runs become words; every blank advances X by one character, and a blank
            // after a run also closes that word.
            foreach (char c in texto)
            {
                if (ShouldAdd(c.ToString()))
                    lastChar += c.ToString();
                else if (lastChar == string.Empty && !ShouldAdd(c.ToString()))
                    currentXfinal += singleWidth;
                else
                {
                    // For "ab cd" from X 100 to 150, the character width is 10: "ab" spans 100 to
                    // 120, X jumps to 130, and "cd" is added after the loop at 130 to 150.
                    results[chave].Add(new StringAndRect(lastChar, new Location(lastTop, (currentXfinal + lastChar.Length * singleWidth), lastBottom, currentXfinal)));
                    currentXfinal += (singleWidth * (lastChar.Length + 1));
                    lastChar = string.Empty;
                }
            }

            if (lastChar != string.Empty)
            {
                results[chave].Add(new StringAndRect(lastChar, new Location(lastTop, (currentXfinal + lastChar.Length * singleWidth), lastBottom, currentXfinal)));
            }
        }

        private bool ShouldAdd(string txt)
        {
            // Plain spaces, no-break spaces and any other character that Trim removes all count as
            // separators.
            return txt != " " && !(txt == "\u00A0") && txt.Trim() != string.Empty;
        }
    }
}
