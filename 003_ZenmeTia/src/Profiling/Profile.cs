using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using ZenmeTia.Filtering;
using BrireRex.Basic;
using BrireRex.Util;

namespace ZenmeTia.Profiling
{
    /// <summary>
    /// Apply returns the same instance it receives, without copying it.
    /// </summary>
    internal class Processor : IDisposable
    {
        private Profile profile;

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
        }

        public Processor(Profile profile)
        {
            this.profile = profile;
        }

        public Bitmap Apply(Bitmap bitmap)
        {
            return bitmap;
        }
    }


    public class Profile : BrireRex.Util.Xml, IDisposable
    {
        private const string MAINTAG = "Profile";
        private string path;

        public List<IFilter> Filters;
        public List<Location> Regions;
        public Bitmap LatestBitmap;

        public string Path
        {
            get
            {
                return path;
            }
        }

        public Profile()
        {
            this.Filters = new List<IFilter>();
            this.Regions = new List<Location>();
        }

        /// <summary>
        /// The lists are kept as given, so later changes made through the caller's references show
        /// up here.
        /// </summary>
        public Profile(List<IFilter> filters, List<Location> regions)
        {
            this.Filters = filters;
            this.Regions = regions;
        }

        public Profile(string path)
        {
            this.Filters = new List<IFilter>();
            this.Regions = new List<Location>();

            if (!File.Exists(path))
                throw new ArgumentException("File not found");

            this.path = path;

            // Filters are built in document order, and Apply runs them in that order.
            base.Load(this.path, MAINTAG, true, true);

            foreach (XmlNode item in SelectNodes("Profile/Filters/Filter"))
            {
                Filters.Add(IFilter.build(item));
            }

            foreach (XmlNode item in SelectNodes("Profile/Regions/Area"))
            {
                Regions.Add(new Location(item));
            }
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            this.Filters.Clear();
            this.Regions.Clear();

            GC.Collect();
        }

        /// <summary>
        /// Definir um estilo de parametros para o profile.
        /// </summary>
        /// <param name="step">Passo a ser criado/atualizado</param>
        public void Set(IFilter step)
        {
            // Only the last filter is replaced, and only when it has the same runtime type. An
            // earlier filter of that type stays, and the new one is appended.
            if (Filters.Count > 0 && step.GetType() == Filters.Last().GetType())
            {
                //Se for igual, substituir apenas o ultimo.
                Filters.Remove(Filters.Last());
            }

            Filters.Add(step);
        }

        /// <summary>
        /// Salva o profile da maneira informada.
        /// </summary>
        public void Save(string path, bool encripty = true)
        {
            try
            {
                // On repeated saves the declaration already exists, and appending it again throws.
                this.AppendChild(this.CreateXmlDeclaration("1.0", "UTF-8", "yes"));
            }
            catch { 
                //Quando tentar salvar multiplas vezes, irá ocorrer o erro:
                // "XmlDeclaration cannot be inserted at this location."
            }

            XmlNode main = GetElementsByTagName("Profile").Item(0) ?? CreateElement(MAINTAG);
            // RemoveAll clears both children and attributes, so repeated saves do not duplicate
            // Filters or Regions.
            main.RemoveAll();

            XmlElement filters = CreateElement("Filters");
            Filters.ForEach((filter) =>
            {
                filter.AppendTo(this, filters);
            });

            XmlElement regions = CreateElement("Regions");
            Regions.ForEach((region) =>
            {
                region.AppendTo(this, regions);
            });

            main.AppendChild(filters);
            main.AppendChild(regions);

            this.AppendChild(main);

            Save(path, MAINTAG, encripty, false);
        }

        public List<Bitmap> Apply(Bitmap bitmap)
        {
            List<Bitmap> bitmaps = new List<Bitmap>();

            // Filters run on a clone in list order, and each one receives the previous filter's
            // output.
            Bitmap current = (Bitmap)bitmap.Clone();

            Filters.ForEach((filter) =>
            {
                current = filter.Apply(current);
            });

            Regions.ForEach(region =>
            {
                // Region edges are scaled against the filtered bitmap's width and height, and the
                // crop uses the original pixel format.
                bitmaps.Add(current.Clone(new Rectangle(
                                (int)((region.Left / 100) * current.Width),
                                (int)((region.Top / 100) * current.Height),
                                (int)(((region.Right / 100) - (region.Left / 100)) * current.Width),
                                (int)(((region.Bottom / 100) - (region.Top / 100)) * current.Height)),
                          bitmap.PixelFormat));
            });

            // With no regions, the whole filtered bitmap is the only item returned; else only its
            // crops are, and it is released.
            if (bitmaps.Count == 0) bitmaps.Add(current);
            else current.Dispose();

            return bitmaps;
        }
    }
}
