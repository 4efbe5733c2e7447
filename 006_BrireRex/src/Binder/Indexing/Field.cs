/*
 * Holds one indexed field: reference, type, value and status strings, plus a Basic.Location that
 * can only be set through the constructor. The parameterless constructor leaves the strings null
 * and the position at all-zero edges, while the full constructor stores the location it is given.
 */
using System;

namespace BrireRex.Binder.Indexing
{
    public class Field
    {
        private string reference = null;
        private string type = null;
        private string value = null;
        private string status = null;
        private Basic.Location position = new Basic.Location(0,0,0,0);
        public Field() { }
        public Field(string reference, string type, string value, string status, Basic.Location location)
        {
            Reference = reference;
            Type = type;
            Value = value;
            Status = status;
            this.position = location;
        }
        public string Reference { 
            get {
                return reference;
            }
            set {
                this.reference = value;
            }
        }
        public string Type {
            get {
                return type; 
            }
            set {
                this.type = value; 
            }
        }
        public string Value {
            get {
                return this.value;
            }
            set {
                this.value = value;
            } 
        }
        public string Status {
            get {
                return status;
            }
            set {
                this.status = value;
            } 
        }
        /// <summary>
        /// Exposes the position only in its "top;right;bottom;left" text form, for example
        /// "0;0;0;0" for the default. A null location passed to the constructor yields an empty
        /// string.
        /// </summary>
        public string Location {
            get {
                return position != null ? position.ToString() : string.Empty;
            }
        }
    }
}
