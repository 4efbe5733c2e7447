/*
 * Runs a VBScript validation through cscript and reports whether it accepted a value. If the
 * script argument is not an existing file path, it is taken as script text and written to a .vbs
 * file in the TEMP directory, named after the hash of the current timestamp. The value is passed
 * as the second quoted argument with its double quotes removed. Exit code 1 means accepted, and
 * any other code means rejected.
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
            string fileName = string.Format("{0}\\{1}", Environment.GetEnvironmentVariable("TEMP"),
                DateTime.Now.ToString("yyyyMMddHHmmssfff").GetHashCode().ToString() + ".vbs");

            if (!File.Exists(script))
            {
                File.WriteAllText(fileName, script);
                script = fileName;                
            }
                       
            
            string arguments = $"\"{script}\" \"{value?.Replace("\"", string.Empty)}\"";
            Process p = new Process();
            p.StartInfo.UseShellExecute = false;
            p.StartInfo.RedirectStandardOutput = true;
            p.StartInfo.CreateNoWindow = true;
            p.StartInfo.FileName = "cscript";
            p.StartInfo.Arguments = arguments;

            try
            {
                p.Start();
                // Standard output is read to the end before waiting, so the script cannot stall
                // writing to a full pipe.
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();

                if (File.Exists(fileName))
                    File.Delete(fileName);

                if (p.ExitCode == 1)
                {
                    return true;
                }
                else
                    return false;
            }
            catch(Exception e)
            {
                if (File.Exists(fileName))
                    File.Delete(fileName);
                // A failure to start or read the process is rethrown as a general exception, after
                // any temporary script file is deleted.
                throw new Exception("Invalid script or parameter");
            }
        }
    }
}
