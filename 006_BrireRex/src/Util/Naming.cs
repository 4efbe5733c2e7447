/*
 * Expands a naming rule of brace tokens, single ones such as {Ano} or alternatives such as
 * ({A}|{B}), into a path or file name. BuildOptions lists the tokens in rule order. GetBaseName
 * resolves each token through GetPartial, which covers clock and input-path values, and falls back
 * to GetField for the supplied fields. Tokens that nothing resolves stay in the text as written.
 * GenerateFileName then appends the extension and, when merge is false, a counter that avoids an
 * existing file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Net.NetworkInformation;
using System.IO;
using BrireRex.Binder;
using BrireRex.Binder.Verified;

namespace BrireRex.Util {
    public class Naming {

        public static string GeneratePath(string rule, string inputFileFullPath = "", List<Field> fields = null) {
            return GetBaseName(rule, inputFileFullPath, fields);
        }

        public static string GenerateFileName(string rule, string inputFileFullPath, string outputPath, string outputFileExtension, List<Field> fields, bool merge = true) {
            return FileNameCount(outputPath, GetBaseName(rule, inputFileFullPath, fields), outputFileExtension, merge);
        }

        private static List<string> BuildOptions(string rule) {

            List<string> matches = new List<string>();

            // Matches an alternative of the form ({A}|{B}); only word characters may sit inside
            // its braces, so spaces are allowed in single tokens but not here.
            string optPattern = @"\(\{[\w\d]{0,}\}\|\{[\w\d]{0,}\}\)";

            foreach (Match match in Regex.Matches(rule, optPattern)) {
                matches.Add(match.Value);
            }

            List<string> options_ = new List<string>();
            string[] split = Regex.Split(rule, optPattern);
            int cursor = 0;

            // Each fragment's own tokens come first, then the alternative that followed it:
            // "{Ano}-({X}|{Y})_{Dia}" splits into "{Ano}-" and "_{Dia}" and yields {Ano},
            // ({X}|{Y}), {Dia}.
            foreach (string frag in split) {
                foreach (Match match in Regex.Matches(frag, @"\{[\w\d\s]{0,}\}")) {
                    options_.Add(match.Value);
                }

                if (cursor < matches.Count) options_.Add(matches[cursor]);

                cursor++;
            }

            return options_;
        }

        private static string MakeValidFileName(string name) {
            string invalidChars = Regex.Escape(new string(Path.GetInvalidFileNameChars()));
            // Each run of characters that Path.GetInvalidFileNameChars reports for the platform
            // becomes one underscore, as do trailing dots; on Windows this puts underscores
            // between the dd/MM/yyyy and HH:mm:ss parts.
            string invalidRegStr = string.Format(@"([{0}]*\.+$)|([{0}]+)", invalidChars);

            return Regex.Replace(name, invalidRegStr, "_");
        }

        private static string GetPartial(string option, string inputFileFullPath) {
            switch (option) {
                case "{Nome do arquivo}":
                    // With no input path the token itself is returned, so it stays unexpanded in
                    // the name.
                    return inputFileFullPath != "" ? Path.GetFileNameWithoutExtension(inputFileFullPath) : option;
                case "{Data atual}":
                    return MakeValidFileName(DateTime.Now.ToString("dd/MM/yyyy"));
                case "{Dia}":
                    return DateTime.Now.ToString("dd");
                case "{Mês}":
                    return DateTime.Now.ToString("MM");
                case "{Ano}":
                    return DateTime.Now.ToString("yyyy");
                case "{Hora atual}":
                    return MakeValidFileName(DateTime.Now.ToString("HH:mm:ss"));
                case "{Horas}":
                    return DateTime.Now.ToString("HH");
                case "{Minutos}":
                    return DateTime.Now.ToString("mm");
                case "{Segundos}":
                    return DateTime.Now.ToString("ss");
                case "{Diretório de origem do arquivo}":
                    return inputFileFullPath != "" ? Directory.GetParent(inputFileFullPath).Name : option;
                // Null marks a token that is not built in, which sends GetBaseName on to GetField.
                default:
                    return null;
            }
        }

        private static string GetField(string option, List<Field> fields) {
            string replaced = string.Empty;
            string[] split = option.Trim('(').Trim(')').Split('|');
                        
            // Each side of an alternative is tried in order, and the first non-blank field value
            // wins; among fields with that name, the highest Quality is taken.
            if (split.Length > 1) {
                foreach (string expected in split) {

                    replaced = fields?
                        .Where(field => "{" + field.Name + "}" == expected && field.Value.Trim() != string.Empty)
                        .OrderByDescending(field => field.Quality)
                        .Select(field => field.Value)
                        .FirstOrDefault() ?? string.Empty;
                                        
                    if (replaced != string.Empty) {
                        break;
                    }
                }
            } else {
                // A single token takes the first field whose Name contains the text between the
                // braces, not only a field whose name is equal to it.
                string optValue = fields != null ? fields.Where(field => field.Name.Contains(option.Trim('{').Trim('}'))).Select(f => f.Value).FirstOrDefault() : null;

                if (optValue != string.Empty && optValue != null) return optValue;
            }


            return replaced != string.Empty ? replaced : null;
        }

        private static string GetBaseName(string rule, string inputFileFullPath, List<Field> fields) {
            List<string> options = BuildOptions(rule);
            string replaced = rule;

            foreach (string option in options) {
                string value = string.Empty;

                value = GetPartial(option, inputFileFullPath);

                if (value == null) {
                    value = GetField(option, fields);
                }

                // Replace swaps every occurrence, so a token that appears more than once is
                // expanded in one step.
                if (value != null) replaced = replaced.Replace(option, value);
            }

            if (options.Count == 1 && replaced == string.Empty && !Regex.IsMatch(rule, @"[\{\}\|\(\)]")) {
                return rule;
            }

            

            return replaced;
        }

        private static string FileNameCount(string outputPath, string fileName, string extension, bool merge) {
            int count = 1;
            string fileNameCounted = fileName;

            // The name is joined to outputPath with a backslash, and the extension is appended as
            // given, dot included. With merge false, an existing report.pdf and report (1).pdf
            // lead to report (2).pdf; with merge true the name is returned without a check.
            while (File.Exists($@"{outputPath}\{fileNameCounted}{extension}") && !merge) {
                fileNameCounted = $"{fileName} ({count})";
                count++;
            }

            return fileNameCounted + extension;
        }
    }
}
