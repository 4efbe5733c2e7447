/*
 * Creates each backslash-separated prefix of a path in turn, and the final segment is created only
 * when the path ends in a backslash, e.g. "C:\a\b\" creates C:\a\b.
 */
using System;
using System.IO;

namespace BrireRex.Util
{
    public class IO
    {
        public static void CreateDirectory(string dir)
        {
            var items = dir.Split(new char[] { '\\' });
            var _dir = items[0];

            for (var i = 1; i < items.Length; i++)
            {
                if (Directory.Exists(_dir) == false)
                    Directory.CreateDirectory(_dir);

                _dir = _dir + "\\" + items[i];
            }
        }


    }
}
