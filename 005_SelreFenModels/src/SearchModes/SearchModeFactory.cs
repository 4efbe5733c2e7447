/*
 * Turns a search-mode name into a new ISearchMode, matching case-insensitively by upper-casing the
 * input against private constants. Mode classes such as BetweenText return names whose upper-case
 * form matches a key here, so a Mode value can be fed back into construct.
 */
using System;

namespace SelreFen.Models.SearchModes
{
    public class SearchModeFactory
    {
        /// <summary>
        /// Constant names match class names: case labels bind to the constants, and new expressions
        /// bind to the classes.
        /// </summary>
        private const string Constraint = "CONSTRAINT";
        private const string RegularExpression = "REGULAREXPRESSION";
        private const string Barcode = "BARCODE";
        private const string BetweenText = "BETWEENTEXT";
        private const string BetweenTextVertical = "BETWEENTEXTVERTICAL";
        private const string ConstantValue = "CONSTANTVALUE";
        private const string ValueVariable = "VALUEVARIABLE";
        private const string BestQuality = "BESTQUALITY";
        private const string FirstFound = "FIRSTFOUND";
        private const string MergeFields = "MERGEFIELDS";
        private const string Position = "POSITION";
        private const string Table = "TABLE";

        public static ISearchMode construct(string type)
        {
            // "betweenTextVertical" upper-cases to BETWEENTEXTVERTICAL and selects
            // BetweenTextVertical; a null name throws NullReferenceException.
            switch (type.ToUpper())
            {
                case Constraint:
                    return new Constraint();
                case RegularExpression:
                    return new RegularExpression();
                case Barcode:
                    return new Barcode();
                case BetweenText:
                    return new BetweenText();
                case BetweenTextVertical:
                    return new BetweenTextVertical();
                // These resolve to the SearchModes ConstantValue and ValueVariable, not the
                // same-named content types, because the classes of this namespace are found first.
                case ConstantValue:
                    return new ConstantValue();
                case ValueVariable:
                    return new ValueVariable();
                case BestQuality:
                    return new BestQuality();
                case FirstFound:
                    return new FirstFound();
                case MergeFields:
                    return new MergeFields();
                case Position:
                    return new Position();
                case Table:
                    return new Table();
                // Names with no matching key return null rather than throwing.
                default:
                    return null;
            }
        }
    }
}
