/*
 * Boundary variant "YOfCenter"; the factory maps it back from key YOFCENTER.
 */
using System;

namespace SelreFen.Models.Boundaries
{
    [Serializable]
    internal class YOfCenter : IBoundary
    {
        public string Type
        {
            get {return "YOfCenter";}
        }
    }
}
