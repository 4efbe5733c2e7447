/*
 * Boundary variant whose Type getter always returns the constant "Whole".
 */
using System;

namespace SelreFen.Models.Boundaries
{
    [Serializable]
    internal class Whole : IBoundary
    {
        public string Type
        {
            get {return "Whole";}
        }
    }
}
