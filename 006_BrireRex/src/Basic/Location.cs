/*
 * Holds a rectangle as four double edges (top, right, bottom, left) and converts it to other
 * forms: integer Rectangle values clamped at zero, a percentage-scaled Rectangle, a
 * semicolon-separated string, and XML elements with Top, Right, Bottom and Left attributes. The
 * string written by ToString is the form the string constructor reads back. The attributes written
 * by Export and AppendTo are the ones the XmlNode constructor reads. Height and Width are worked
 * out from the edges on each read and are never stored.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Xml;
using BrireRex.Util.Pad;

namespace BrireRex.Basic
{
    public class Location : IDisposable
    {
        private double top;
        private double right;
        private double bottom;
        private double left;
        public double Top
        {
            get { return top; }
            set
            {
                top = value;
            }
        }
        public double Right 
        {
            get { return right; }
            set
            {
                right = value;
            }
        }
        public double Bottom
        {
            get { return bottom; }
            set
            {
                bottom = value;
            }
        }
        public double Left
        {
            get
            {
                return left;
            }
            set
            {
                left = value;
            }
        }
        /// <summary>
        /// Negative when Bottom lies above Top, since nothing keeps the edges in order.
        /// </summary>
        public double Height
        {
            get { return Bottom - Top; }
        }
        public double Width
        {
            get { return Right - Left; }
        }
        /// <summary>
        /// Each negative edge is clamped to 0, and the int cast then truncates toward zero. A pair
        /// of edges in inverted order gives -1 for that size. Example: Left 2.7, Right 8.2, Top -5,
        /// Bottom 10 gives left 2.7, top 0, width 5.5 and height 10, so the result is Rectangle(2,
        /// 0, 5, 10).
        /// </summary>
        public Rectangle Rectangle
        {
            get
            {
                double left = this.Left < 0 ? 0 : this.Left;
                double top = this.Top < 0 ? 0 : this.Top;
                double right = this.Right < 0 ? 0 : this.Right;
                double bottom = this.Bottom < 0 ? 0 : this.Bottom;
                double width = right - left < 0 ? -1 : right - left;
                double height = bottom - top < 0 ? -1 : bottom - top;
                return new Rectangle((int)left, (int)top, (int)width, (int)height);
            }
        }
        /// <summary>
        /// Holds no resources, so disposing only suppresses finalization.
        /// </summary>
        public void Dispose() =>
          GC.SuppressFinalize(this);

        public Rectangle Rect
        {
            get {
                int left = this.left < 0 ? 0 : int.Parse(this.left.ToString());
                int top = this.top < 0 ? 0 : int.Parse(this.top.ToString());
                int right = this.right < 0 ? 0 : int.Parse(this.right.ToString());
                int bottom = this.bottom < 0 ? 0 : int.Parse(this.bottom.ToString());
                int width = right - left < 0 ? -1 : right - left;
                int height = bottom - top < 0 ? -1 : bottom - top;
                return new Rectangle(left, top, width, height);
            } 
        }
        public Location(int top, int right, int bottom, int left)
        {
            this.top = top;
            this.right = right;
            this.bottom = bottom;
            this.left = left;
        }
        public Location(double top, double right, double bottom, double left)
        {
            this.top = top;
            this.right = right;
            this.bottom = bottom;
            this.left = left;
        }
        /// <summary>
        /// All four attributes must be present and numeric. A missing one makes the attribute
        /// lookup null and the read throws, and double.Parse throws on text that is not a number.
        /// </summary>
        public Location(XmlNode element)
        {
            top = double.Parse(element.Attributes["Top"].Value);
            right = double.Parse(element.Attributes["Right"].Value);
            bottom = double.Parse(element.Attributes["Bottom"].Value);
            left = double.Parse(element.Attributes["Left"].Value);
        }
        /// <summary>
        /// Reads the "top;right;bottom;left" text that ToString writes, parsed with the current
        /// culture, which is also the culture ToString formats with. Any failure, such as null
        /// input, fewer than four parts or a number that cannot be parsed, leaves all four edges at
        /// 0 instead of throwing. Parts after the fourth are ignored.
        /// </summary>
        public Location(string value)
        {
            try
            {
                string[] parts = value.Split(';');
                this.top = double.Parse(parts[0]);
                this.right = double.Parse(parts[1]);
                this.bottom = double.Parse(parts[2]);
                this.left = double.Parse(parts[3]);
            }
            catch {
                this.top = 0;
                this.right = 0;
                this.bottom = 0;
                this.left = 0;
            }
        }

        /// <summary>
        /// Treats the edges as percentages of the given size, clamping them at 0 and truncating
        /// them to int before scaling. Example: Left 10, Top 20, Right 60, Bottom 70 with width 800
        /// and height 600 gives x 80, y 120, width 400 and height 300.
        /// </summary>
        public Rectangle Proportion(int width, int height)
        { 
            int left = (int)(this.Left < 0 ? 0 : this.Left);
            int top = (int)(this.Top < 0 ? 0 : this.Top);
            int right = (int)(this.Right < 0 ? 0 : this.Right);
            int bottom = (int)(this.Bottom < 0 ? 0 : this.Bottom);
            int _width = right - left < 0 ? -1 : (int)((right - left)/100.00*width);
            int _height = bottom - top < 0 ? -1 : (int)((bottom - top)/100.00*height);
            return new Rectangle((int)(left/100.00*width), (int)(top/100.00*height), _width, _height);
        }
        public override string ToString()
        {
            return string.Format("{0};{1};{2};{3}", this.top, this.right, this.bottom, this.left);
        }
        /// <summary>
        /// Compares the four edges exactly and also the derived Rectangle. GetHashCode mixes the
        /// same members, so equal locations hash alike.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is Location location &&
                   Bottom == location.Bottom &&
                   Left == location.Left &&
                   Right == location.Right &&
                   Top == location.Top &&
                   EqualityComparer<Rectangle>.Default.Equals(Rectangle, location.Rectangle);
        }
        /// <summary>
        /// Combines the same members that Equals compares. Each step multiplies by a constant and
        /// adds the member's hash, and int overflow wraps in the default unchecked context.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 11155026;
            hashCode = hashCode * -1521134295 + Bottom.GetHashCode();
            hashCode = hashCode * -1521134295 + Left.GetHashCode();
            hashCode = hashCode * -1521134295 + Right.GetHashCode();
            hashCode = hashCode * -1521134295 + Top.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<Rectangle>.Default.GetHashCode(Rectangle);
            return hashCode;
        }
        /// <summary>
        /// Builds an "area" element carrying the four edge attributes and leaves attaching it to
        /// the caller. AppendTo instead writes an "Area" element and appends it to the given parent
        /// itself.
        /// </summary>
        public XmlElement Export(XmlDocument document) {
            XmlElement area = document.CreateElement("area");
            area.SetAttribute("Top", Top.ToString());
            area.SetAttribute("Right", Right.ToString());
            area.SetAttribute("Bottom", Bottom.ToString());
            area.SetAttribute("Left", Left.ToString());
            return area;
        }
        public void AppendTo(XmlDocument doc, XmlNode parent)
        {
            XmlElement area = doc.CreateElement("Area");
            area.SetAttribute("Top", this.Top.ToString());
            area.SetAttribute("Right", this.Right.ToString());
            area.SetAttribute("Bottom", this.Bottom.ToString());
            area.SetAttribute("Left", this.Left.ToString());
            parent.AppendChild(area);
        }
    }

}
