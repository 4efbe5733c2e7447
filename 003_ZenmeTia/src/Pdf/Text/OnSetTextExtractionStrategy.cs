/*
 * Collects positioned text from iTextSharp's content parser and rebuilds it as one Page with a
 * single area holding one paragraph of lines and words. The parser calls RenderText for each text
 * run, which adds pieces to the shared data list, so Content should be read only after extraction
 * has finished. Constructing the strategy switches the calling thread's culture and UI culture to
 * pt-BR. StringAndRect and LineContent offer a separate way to order located words by their left
 * edge.
 */
using iTextSharp.text.pdf.parser;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using Rectangle = System.Drawing.Rectangle;
using BrireRex.Basic;
using BrireRex.Binder.OCR;
using System;

namespace ZenmeTia.Pdf.Text
{
    using Line = BrireRex.Binder.OCR.Line;

    /// <summary>
    /// Pairs a piece of text with its Location so LineContent can sort pieces by their left edge.
    /// </summary>
    internal class StringAndRect
    {
        public StringAndRect(string value, Location location)
        {
            this.Value = value;
            this.Location = location;
        }

        public string Value { get; set; }
        public Location Location { get; set; }
    }

    internal class LineContent
    {
        public StringBuilder stringBuilder = new StringBuilder();

        public LineContent()
        {
            stringBuilder = new StringBuilder();
            strings = new List<StringAndRect>();
        }

        private List<StringAndRect> strings;

        public void Add(StringAndRect word)
        {
            strings.Add(word);
        }

        /// <summary>
        /// Builds a new list on each read, sorted left to right, numbering the words from 1 and
        /// passing 100 as the second Word argument.
        /// </summary>
        public List<Word> Words
        {
            get
            {
                List<Word> result = new List<Word>();
                int index = 1;
                strings.OrderBy(x => x.Location.Left).ToList().ForEach(str =>
                {
                    result.Add(new Word(index, 100, str.Location, str.Value));
                    index++;
                });

                return result;
            }
        }
    }

    public class OnSetTextExtractionStrategy : LocationTextExtractionStrategy
    {
        /// <summary>
        /// Flips PDF y values, which grow upward, into top-down values: a stored Top is PageHeight
        /// minus the integer part of the run's top.
        /// </summary>
        public int PageHeight;

        public List<RectAndText> data = new List<RectAndText>();

        public OnSetTextExtractionStrategy(int pageHeight)
        {
            CultureInfo cul = new CultureInfo("pt-BR");
            Thread.CurrentThread.CurrentCulture = cul;
            Thread.CurrentThread.CurrentUICulture = cul;
            this.PageHeight = pageHeight;
        }

        public string FullText { get; set; }

        /// <summary>
        /// Retornar uma página pronta para o processamento de artigos.
        /// </summary>
        public Page Content
        {
            get
            {
                if (data == null || data.Count < 1) return null;

                try
                {
                    // Each distinct flipped Top becomes one line, in order of first appearance, so
                    // pieces a pixel apart in height land on separate lines.
                    var lineIndex = data.Select(content => content.Rect.Top).Distinct();
                    var rs = new List<Line>();
                    int lin = 0;

                    foreach (var line in lineIndex)
                    {
                        var words = new List<Word>();
                        var toConvert = data.Where(item => item.Rect.Top == line).ToList();

                        int wOrder = 0;
                        foreach (var item in toConvert)
                        {
                            var last = words.Count() > 0 ? words.Last() : null;
                            if (last == null || last.Location.Top != item.Rect.Top)
                            {
                                words.Add(new Word(wOrder, 100, new Location(item.Rect.Top,
                                                                item.Rect.Right,
                                                                item.Rect.Bottom,
                                                                item.Rect.Left), item.Text.Trim()));

                                wOrder++;
                            }
                            else
                            {
                                // Pieces join the previous word when the gap is under that word's
                                // average character width. Example: a word spanning 100 to 140
                                // with text "Hell" averages 10, so a piece starting at 145 (gap 5)
                                // joins it.
                                if ((item.Rect.Left - last.Location.Right) < ((last.Text.Length > 0) ? (last.Location.Rect.Width / last.Text.Length) : 1))
                                {
                                    last.Text += item.Text;
                                    // Moves Right past the gap and then by the joined piece's
                                    // width, so the word's span covers both pieces.
                                    last.Location.Right += (item.Rect.Left - last.Location.Right) + item.Rect.Width;
                                }
                                else
                                {
                                    words.Add(new Word(wOrder, 100, new Location(item.Rect.Top,
                                                                    item.Rect.Right,
                                                                    item.Rect.Bottom,
                                                                    item.Rect.Left), item.Text.Trim()));

                                    wOrder++;
                                }
                            }
                        }

                        if (words.Count > 0)
                        {
                            // The line's box takes top, bottom and left from its first word and
                            // its right edge from its last word.
                            rs.Add(
                                new Line(lin, new Location(words.First().Location.Top, 
                                                            words.Last().Location.Right, 
                                                            words.First().Location.Bottom, 
                                                            words.First().Location.Left), words));
                        }
                        
                        lin++;
                    }

                    // All lines go into one paragraph and one area, each boxed from its first and
                    // last child, and the page gets index 0 and an empty text.
                    var parags = new List<Paragraph>();
                    parags.Add(new Paragraph(0, new Location(rs.First().Location.Top,
                                                             rs.Last().Location.Right,
                                                             rs.First().Location.Bottom,
                                                             rs.First().Location.Left), rs));

                    var areas = new List<Area>();
                    areas.Add(new Area(0, new Location(parags.First().Location.Top,
                                                       parags.Last().Location.Right,
                                                       parags.First().Location.Bottom,
                                                       parags.First().Location.Left), parags));

                    return new Page(0, "", areas, new List<Barcode>());
                }
                catch (Exception e)
                {
                    throw new Exception(e.Message);
                }
            }
        }

        public object Words { get; internal set; }

        public override void RenderText(TextRenderInfo renderInfo)
        {
            base.RenderText(renderInfo);

            // The run's box spans from the start of its descent line to the end of its ascent
            // line.
            var xD = renderInfo.GetDescentLine().GetStartPoint();
            var xA = renderInfo.GetAscentLine().GetEndPoint();

            iTextSharp.text.Rectangle current = new iTextSharp.text.Rectangle(xD[Vector.I1], xD[Vector.I2], xA[Vector.I1], xA[Vector.I2]);

            //Exporta toda a informação junto com a localização de blocos de texto
            string fontFamily = "Verdana";

            //Calcula o tamanho da fonte.
            double height = ((current.Height == 0) ? 1 : current.Height * 0.65); // Espaço entre linha.

            // Spaces count toward the run length, so each space-separated piece gets its length
            // times this whole-pixel average. Example: width 50.7 for "Hello world" gives 50 / 11,
            // floored to 4, so "Hello" is 20 wide.
            var content = renderInfo.GetText();
            //Calcular a média de espaço para cada caracter.
            int average = (int)Math.Floor(Math.Floor((double)current.Width) / content.Length);

            bool isBold = fontFamily.ToLower().Contains("bold");

            foreach (var item in renderInfo.GetText().Split(' '))
            {
                if (item.Length > 0)
                {
                    int left = (int)current.Left;
                    // A piece on a line that already has entries starts one average width after
                    // the last entry's right edge, if that is further right. Continuing the
                    // example, "world" starts 24 past the run's left.
                    if (data.Where(rec => rec.Rect.Top == (PageHeight - (int)current.Top)).Count() > 0)
                    {
                        int newLeft = data.Where(rec => rec.Rect.Top == (PageHeight - (int)current.Top)).Last().Rect.Right + average;
                        if (newLeft > left)
                            left = newLeft;
                    }

                    // The font size is at least 1: a negative height is flipped, and one still
                    // below 1 becomes 10.
                    if (height < 0) height *= -1;
                    if (height < 1) height = 10;
                    data.Add(new RectAndText(new Rectangle(left, PageHeight - (int)current.Top, item.Length * average, (int)current.Height), item, new System.Drawing.Font(fontFamily, (int)height, isBold ? System.Drawing.FontStyle.Bold : System.Drawing.FontStyle.Regular), renderInfo.GetSingleSpaceWidth()));
                }
            }
        }
    }

    /// <summary>
    /// One positioned text piece with the font built for it and the space width the parser reported
    /// for its run.
    /// </summary>
    public class RectAndText
    {
        public Rectangle Rect;
        public string Text;
        public System.Drawing.Font Font;
        public float SpaceWidth;

        public RectAndText(Rectangle rect, string text, System.Drawing.Font font, float space)
        {
            Rect = rect;
            Text = text;
            Font = font;
            SpaceWidth = space;
        }
    }
}
