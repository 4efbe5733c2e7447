/*
 * Boundary variant "Top"; its Type upper-cases to the factory key TOP.
 */
using System;

namespace SelreFen.Models.Boundaries
{
    [Serializable]
    internal class Top : IBoundary
    {
        public string Type
        {
            get {return "Top";}
        }
    }
}
