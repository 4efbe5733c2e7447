/*
 * Builds a new IRelation from a relation name. It upper-cases the input, so "leftOf" and "LEFTOF"
 * both give a LeftOf with null Reference, null Boundary and zero Offset.
 */
using System;
using SelreFen.Models.Boundaries;

namespace SelreFen.Models.SearchRelationTypes
{
    [Serializable]
    public class SearchRelationFactory
    {

        private const string Above = "ABOVE";
        private const string Below = "BELOW";
        private const string LeftOf = "LEFTOF";
        private const string RightOf = "RIGHTOF";
        private const string TableHeader = "TABLEHEADER";

        public static IRelation Construct(string type)
        {
            // Callers set Reference, Boundary and Offset afterwards; a null name throws
            // NullReferenceException here.
            switch (type.ToUpper())
            {
                case Above:
                    return new Above();
                case Below:
                    return new Below();
                case LeftOf:
                    return new LeftOf();
                case RightOf:
                    return new RightOf();
                case TableHeader:
                    return new TableHeader();
                default:
                    // Unmatched names return null.
                    return null;
            }
        }
    }
}
