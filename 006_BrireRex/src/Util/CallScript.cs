/*
 * Runs a VBScript validator through cscript with one value argument and reports whether the script
 * accepted that value. The script may be a file path or the script text itself; text is first
 * written to a temporary .vbs file, which is deleted afterwards.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace BrireRex.Util
{
    public class CallScript
    {

        public static bool ExecuteValidationVBScript(string script, string value)
        {
            string tmpFile = string.Format("{0}\\{1}", System.Environment.GetEnvironmentVariable("TEMP"),
                (DateTime.Now.ToString("yyyyMMddHHmmssfff").GetHashCode().ToString() + ".vbs"));

            // Any string that is not an existing file is treated as script text, and tmpFile
            // exists on disk only in this case, which is why both later deletes check for it
            // first.
            if (!File.Exists(script))
            {
                File.WriteAllText(tmpFile, script);
                script = tmpFile;
            }

            string args = string.Format("\"{0}\" \"{1}\"",
                (script ?? string.Empty).Replace("\"", string.Empty),
                (value ?? string.Empty).Replace("\"", string.Empty));
            Process pProcess = new Process();
            pProcess.StartInfo.UseShellExecute = false;
            pProcess.StartInfo.RedirectStandardOutput = true;
            pProcess.StartInfo.CreateNoWindow = true;
            pProcess.StartInfo.FileName = "cscript";
            pProcess.StartInfo.Arguments = args;

            try
            {
                pProcess.Start();
                string output = pProcess.StandardOutput.ReadToEnd();
                pProcess.WaitForExit();


                if (File.Exists(tmpFile)) File.Delete(tmpFile);

                // Only exit code 1 counts as valid; 0 or any other code returns false.
                if (pProcess.ExitCode == 1)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {

                if (File.Exists(tmpFile)) File.Delete(tmpFile);

                throw new Exception("Invalid script or parameter");
            }
        }

    }
}
