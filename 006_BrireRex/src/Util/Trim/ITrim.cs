/*
 * Declares a trimming operation identified by Type that holds a settable set of characters. It is
 * applied to a string with that set, with one given character or with a given set.
 */
using System;

namespace BrireRex.Util.Trim
{
    public interface ITrim
    {
        string Type { get; }
        char[] TrimChars  { get; set; }
        string Apply(string value);
        string Apply(string value, char trimChar);
        string Apply(string value, char[] trimChars);
    }
}
