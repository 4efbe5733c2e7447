/*
 * Boundary variant whose Type getter always returns the constant "Right".
 */
using System;

namespace SelreFen.Models.Boundaries
{
    [Serializable]
    internal class Right : IBoundary
    {
        public string Type
        {
            get {return "Right";}
        }
    }
}
