/*
 * Boundary variant whose Type property always reports the fixed name "Bottom".
 */
using System;

namespace SelreFen.Models.Boundaries
{
    [Serializable]
    internal class Bottom : IBoundary
    {
        public string Type
        {
            get {return "Bottom";}
        }
    }
}
