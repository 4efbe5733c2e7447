/*
 * Declares a padding operation identified by Type, applied to a string with a target width and,
 * optionally, a padding character.
 */
using System;

namespace BrireRex.Util.Pad
{
    public interface IPad
    {
        string Type { get; }
        string Apply(string value, int width);
        string Apply(string value, int width, char paddingChar);
    }
}
