/*
 * Boundary variant "XOfCenter"; the factory maps it back from key XOFCENTER.
 */
using System;

namespace SelreFen.Models.Boundaries
{
    [Serializable]
    internal class XOfCenter : IBoundary
    {
        public string Type
        {
            get {return "XOfCenter";}
        }
    }
}
