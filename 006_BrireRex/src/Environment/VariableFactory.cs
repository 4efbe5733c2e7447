/*
 * Creates environment variable objects by class name and resolves path tokens against real files
 * and folders. construct and isVariable look up a type in this assembly by reflection, named
 * BrireRex.Environment plus the given name, so the name must match a class name exactly, such as
 * "InputFolder". The Get overloads work differently: they trim the percent signs from a token such
 * as "%INPUTFOLDER%", compare it with the upper-case constants, and return the matching part of
 * the path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using BrireRex.Basic;

namespace BrireRex.Environment {
    public class VariableFactory {
        private const string CurrentDate = "CURRENTDATE";
        private const string CurrentDay = "CURRENTDAY";
        private const string CurrentMonth = "CURRENTMONTH";
        private const string CurrentYear = "CURRENTYEAR";
        private const string CuttentTime = "CURRENTTIME";
        private const string LastDayTheMonth = "LASTDAYTHEMONTH";
        private const string InputFolder = "INPUTFOLDER";
        private const string InputPath = "INPUTPATH";
        private const string InputFileName = "INPUTFILENAME";
        private const string InputFilePath = "INPUTFILEPATH";
        private const string OutputFolder = "OUTPUTFOLDER";
        private const string OutputPath = "OUTPUTPATH";
        private const string OutputFileName = "OUTPUTFILENAME";
        private const string OutputFilePath = "OUTPUTFILEPATH";
        private const string UserName = "USERNAME";
        private const string ComputerName = "COMPUTERNAME";
        private const string OutputFileCount = "OUTPUTFILECOUNT";

        /// <summary>
        /// An unknown name makes GetType return null, and Activator.CreateInstance then throws. A
        /// type that is found but is not an IVariable yields null through the as cast.
        /// </summary>
        public static IVariable construct(string type) {
            var fullname = $"BrireRex.Environment.{type}";
            var nametype = typeof(VariableFactory).Assembly.GetType(fullname);
            return Activator.CreateInstance(nametype) as IVariable;
        }

        /// <summary>
        /// Returns true whenever construct does not throw, so it checks that a type of that name
        /// exists in this namespace and can be created.
        /// </summary>
        public static bool isVariable(string text) {
            try {
                construct(text);
                return true;
            } catch {
                return false;
            }
        }

        /// <summary>
        /// A directory has no file part, so only the folder-name and full-path tokens resolve; any
        /// other token gives null.
        /// </summary>
        private static string FromDirectory(DirectoryInfo info, string var) {
            switch (var.Trim('%')) {
                case InputFolder:
                case OutputFolder:
                    return info.Name;
                case InputPath:
                case OutputPath:
                    return info.FullName;
                default: return null;
            }
        }

        private static string FromFile(FileInfo info, string var) {
            switch (var.Trim('%')) {
                case InputFolder:
                case OutputFolder:
                    return info.Directory.Name;
                case InputPath:
                case OutputPath:
                    return info.Directory.FullName;
                case InputFileName:
                case OutputFileName:
                    return info.Name;
                case InputFilePath:
                case OutputFilePath:
                    return info.FullName;
                default: return null;
            }
        }

        /// <summary>
        /// File.GetAttributes throws if the path does not exist. For example, "%INPUTFILENAME%"
        /// with C:\in\a.pdf returns "a.pdf", and "%INPUTPATH%" returns "C:\in".
        /// </summary>
        public static string Get(string variable, string file) {
            if ((File.GetAttributes(file) & FileAttributes.Directory) == FileAttributes.Directory)
                            return FromDirectory(new DirectoryInfo(file), variable);
                        else return FromFile(new FileInfo(file), variable);
        }

        /// <summary>
        /// Joins one result per path with a pipe; every path is treated as a file. For C:\a\x.pdf
        /// and C:\b\y.pdf, %INPUTFOLDER% gives "a|b", and an unmatched token adds only the
        /// separator.
        /// </summary>
        public static string Get(string variable, List<string> files) {
            string buffer = string.Empty;
            foreach (var f in files) {
                FileInfo info = new FileInfo(f);
                switch (variable.Trim('%')) {
                    case InputFolder:
                    case OutputFolder:
                        buffer += info.Directory.Name; break;
                    case InputPath:
                    case OutputPath:
                        buffer += info.Directory.FullName; break;
                    case InputFileName:
                    case OutputFileName:
                        buffer += info.Name; break;
                    case InputFilePath:
                    case OutputFilePath:
                        buffer += info.FullName; break;
                }
                buffer += "|";
            }
            // Trim strips separators only at the ends, so empty results there disappear while
            // inner ones leave doubled pipes. With no files, the result is an empty string.
            return buffer.Trim('|');
        }
    }
}
