/*
 * Creates an INearest from a name, upper-casing it so "pageTopEdge" selects PageTopEdge. Every
 * result starts with a null Reference and zero X and Y.
 */
using System;

namespace SelreFen.Models.SearchNearestTypes
{
    public class NearestFactory
    {

        /// <summary>
        /// Keys carry a const prefix, so they differ in name from the classes they select.
        /// </summary>
        private const string constElement = "ELEMENT";
        private const string constPageBottomEdge = "PAGEBOTTOMEDGE";
        private const string constPageLeftEdge = "PAGELEFTEDGE";
        private const string constPageRightEdge = "PAGERIGHTEDGE";
        private const string constPageTopEdge = "PAGETOPEDGE";
        private const string constPoints = "POINTS";
        private const string constXCoordinate = "XCOORDINATE";
        private const string constYCoordinate = "YCOORDINATE";

        /// <summary>
        /// Instances hold no state; Construct is static and needs none.
        /// </summary>
        public NearestFactory()
        {
        }

        public static INearest Construct(string type)
        {
            // A null type throws NullReferenceException. "Points" must be plural, since "POINT"
            // would not match.
            switch (type.ToUpper())
            {
                case constElement:
                    return new Element();
                case constPageBottomEdge:
                    return new PageBottomEdge();
                case constPageLeftEdge:
                    return new PageLeftEdge();
                case constPageRightEdge:
                    return new PageRightEdge();
                case constPageTopEdge:
                    return new PageTopEdge();
                case constPoints:
                    return new Points();
                case constXCoordinate:
                    return new XCoordinate();
                case constYCoordinate:
                    return new YCoordinate();
                default:
                    // Unknown names return null instead of throwing.
                    return null;
            }
        }
    }
}
