/*
 * A flat field record whose name, type, value, status and location are all plain strings; the
 * location also stays in text form.
 */
namespace BrireRex.Binder.Simple
{
    public class Field
    {
        public Field(string name, string type, string value, string status, string location)
        {
            Name = name;
            Type = type;
            Value = value;
            Status = status;
            Location = location;
        }
        public string Name { get; set; }
        public string Type { get; set; }
        public string Value { get; set; }
          
        public string Status { get; set; }
        public string Location { get; set; }

       
    }
}
