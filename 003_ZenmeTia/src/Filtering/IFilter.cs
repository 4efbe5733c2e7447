/*
 * Base type of every image filter: it carries four integer settings, a default pass-through Apply,
 * a factory that maps type names to filter classes, and XML writing. A filter is made by build,
 * either from a name or from a Filter element, receives its settings there, and is later run
 * through Apply. AppendTo writes the same attributes that build(XmlNode) reads, so a filter
 * survives a round trip. SetPixelFormat is the shared helper subclasses use to change formats.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.Xml;

namespace ZenmeTia.Filtering
{
    public class IFilter 
    {
        /// <summary>
        /// Red, Green and Blue mean whatever each subclass makes of them: weights in
        /// ten-thousandths for Grayscale, channel upper bounds for ColorFiltering.
        /// </summary>
        public int Red { get; set; }
        public int Green { get; set; }
        public int Blue { get; set; }
        /// <summary>
        /// Strength, angle, level or target value, depending on the filter; build sets it, and
        /// Resolution rewrites a zero to 300.
        /// </summary>
        public int Intensity { get; set; }

        
        /// <summary>
        /// Returns a new bitmap in the requested format with img's content; img itself is neither
        /// changed nor disposed, so the caller still owns it.
        /// </summary>
        public Bitmap SetPixelFormat(Bitmap img, PixelFormat format) 
        {
            // Where Clone honours the requested format, the copy is returned at once.
            Bitmap copy = img.Clone(new Rectangle(0, 0, img.Width, img.Height), format);
            if (copy.PixelFormat == format)
                return copy;
            copy.Dispose();

            // libgdiplus's Clone keeps the source format, so there the copy is made anew: 8bpp
            // indexed as AForge's grayscale, other formats by drawing the image on a new bitmap.
            // It takes img's resolution; bitmaps made anew there have none, which SetResolution refuses.
            if (format == PixelFormat.Format8bppIndexed)
                copy = AForge.Imaging.Filters.Grayscale.CommonAlgorithms.BT709.Apply(img);
            else
            {
                copy = new Bitmap(img.Width, img.Height, format);
                using (Graphics g = Graphics.FromImage(copy))
                    g.DrawImage(img, 0, 0, img.Width, img.Height);
            }
            if (img.HorizontalResolution > 0)
                copy.SetResolution(img.HorizontalResolution, img.VerticalResolution);
            return copy;
        }

        /// <summary>
        /// The default returns the input unchanged; overrides may change the bitmap in place or
        /// return a new one, so callers must use the return value.
        /// </summary>
        public virtual Bitmap Apply(Bitmap bitmap) 
        {
            return bitmap;
        }

        /// <summary>
        /// Maps a type name to a new filter and copies the four settings onto it; names must match
        /// exactly, and the match is case-sensitive.
        /// </summary>
        public static IFilter build(string option, int intensity = 0, int red = 0, int green = 0, int blue = 0) 
        {
            IFilter filter = null;
              
            // Each case makes a fresh instance, so filters built from the same name share no
            // state.
            switch (option)
            {
                case "CarneBrirevel":
                    filter = new CarneBrirevel();
                    break;
                // The eight-variant stacking filter: AppendTo writes its class name; the older name still loads.
                case "MultiFiltro":
                case "MultiFiltro_OitoFiltros":
                    filter = new MultiFiltro();
                    break;
                case "MultiFiltro_DoisFiltros":
                    filter = new MultiFiltro_DoisFiltros();
                    break;
                case "MultiFiltro_TresFiltros":
                    filter = new MultiFiltro_TresFiltros();
                    break;
                case "MultiFiltro_SeisFiltros":
                    filter = new MultiFiltro_SeisFiltros();
                    break;
                case "AutoRotate":
                    filter = new AutoRotate();
                    break;
                case "GaussianSharpen":
                    filter = new GaussianSharpen();
                    break;
                case "Sharpen":
                    filter = new Sharpen();
                    break;
                case "BradleyLocalThresholding":
                    filter = new BradleyLocalThresholding();
                    break;
                case "ConservativeSmoothing":
                    filter = new ConservativeSmoothing();
                    break;
                case "HistogramEqualization":
                    filter = new HistogramEqualization();
                    break;
                case "Median":
                    filter = new Median();
                    break;
                case "RotateBicubic":
                    filter = new RotateBicubic();
                    break;
                case "BlackAndWhite":
                    filter = new BlackAndWhite();
                    break;
                case "Brightness":
                    filter = new Brightness();
                    break;
                case "ColorFiltering":
                    filter = new ColorFiltering();
                    break;
                case "Compression":
                    filter = new Compression();
                    break;
                case "Contrast":
                    filter = new Contrast();
                    break;
                case "Deskewing2_Grayscale":
                    filter = new Deskewing2_Grayscale();
                    break;
                case "Deskewing":
                    filter = new Deskewing();
                    break;
                case "Grayscale":
                    filter = new Grayscale();
                    break;
                case "Hue":
                    filter = new Hue();
                    break;
                case "InterativeThreshold":
                    filter = new InterativeThreshold();
                    break;
                case "InvertColors":
                    filter = new InvertColors();
                    break;
                case "Light":
                    filter = new Light();
                    break;
                case "Quality":
                    filter = new Quality();
                    break;
                case "Resolution":
                    filter = new Resolution();
                    break;
                case "Rotate":
                    filter = new Rotate();
                    break;
                case "Saturation":
                    filter = new Saturation();
                    break;
                case "Sepia":
                    filter = new Sepia();
                    break;
                case "Warmth":
                    filter = new Warmth();
                    break;
                case "Dilatation":
                    filter = new Dilatation();
                    break;
                case "SuperResolution":
                    filter = new SuperResolution();
                    break;

            }

            // Any unknown name, null included, yields AutoRotate, so a misspelt type silently
            // becomes orientation fixing.
            if (filter == null)
                filter = new AutoRotate();

            // The settings are set after construction, so they overwrite any constructor defaults,
            // with zero for every argument left out.
            filter.Intensity = intensity;
            filter.Red = red;
            filter.Green = green;
            filter.Blue = blue;
            return filter;
        }

        /// <summary>
        /// Reads one Filter element; every attribute must be present and each numeric one a valid
        /// integer, or the null from the indexer or int.Parse throws.
        /// </summary>
        public static IFilter build(XmlNode node) 
        {
            return build(
                node.Attributes["type"].Value, 
                int.Parse(node.Attributes["intensity"].Value),
                int.Parse(node.Attributes["red"].Value),
                int.Parse(node.Attributes["green"].Value),
                int.Parse(node.Attributes["blue"].Value));
        }

        /// <summary>
        /// Writes this filter as a Filter child of parent, in the form build(XmlNode) reads back.
        /// </summary>
        public void AppendTo(XmlDocument doc, XmlNode parent)
        {
            XmlElement node = doc.CreateElement("Filter");
            // This is the runtime class name, so the type read back matches this class whenever
            // build has a case for that name.
            node.SetAttribute("type", GetType().Name);
            node.SetAttribute("intensity", Intensity.ToString());
            node.SetAttribute("red", Red.ToString());
            node.SetAttribute("green", Green.ToString());
            node.SetAttribute("blue", Blue.ToString());
            parent.AppendChild(node);
        }
    }
}
