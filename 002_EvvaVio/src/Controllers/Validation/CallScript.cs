/*
 * Runs a VBScript validation through cscript and reports whether it accepted a value. The script
 * argument is either the path of an existing file or script text, which is written to a temporary
 * .vbs file and deleted after the run. The value is passed as the script's only argument, with
 * double quotes removed.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace EvvaVio.Controllers.Validation
{
    class CallScript
    {
        public static bool ExecuteValidationVBScript(string script, string value)
        {
            string timeStamp = DateTime.Now.ToString("yyyyMMddHHmmssfff");
            string vbsFile = $"{Environment.GetEnvironmentVariable("TEMP")}\\{(timeStamp.GetHashCode()).ToString() + ".vbs"}";

            if (!File.Exists(script))
            {
                File.WriteAllText(vbsFile, script);
                script = vbsFile;
            }

            string arguments = $"\"{script}\" \"{value?.Replace("\"", string.Empty)}\"";

            Process process = new Process();

            process.StartInfo.UseShellExecute = false;
            process.StartInfo.RedirectStandardOutput = true;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.FileName = "cscript";
            process.StartInfo.Arguments = arguments;

            try
            {
                process.Start();
                // Standard output is read to the end, then the process is waited for before
                // ExitCode is read.
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();

                if (File.Exists(vbsFile)) File.Delete(vbsFile);

                // Only exit code 1 means accepted, and any other code, including 0, counts as a
                // failed validation.
                if (process.ExitCode == 1)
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
                // A failure while starting or waiting removes the temporary file and is rethrown
                // as one generic exception, without the original exception.
                if (File.Exists(vbsFile)) File.Delete(vbsFile);

                throw new Exception("Invalid script or parameter");
            }
        }
    }
}
