/*
 * Boundary variant "Left"; that value round-trips through BoundaryFactory.Construct because
 * Construct upper-cases it.
 */
using System;

namespace SelreFen.Models.Boundaries
{
    [Serializable]
    internal class Left : IBoundary
    {
        public string Type
        {
            get {return "Left";}
        }
    }
}
