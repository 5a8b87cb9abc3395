/*
 * Checks in the background whether a newer program version is published. A named thread constructs
 * the class, and its constructor downloads a version string and compares it with the executing
 * assembly's version.
 */
using System;
using System.Net;
using Solronor.MeasureControl;
using System.Reflection;
using System.Threading;

namespace DradeZa
{
    class VersionChecker
    {
        private const string path = "http://www.vendor.example/cz/prg/verze_logger.txt";

        private VersionChecker(ExceptionHandlerDelegate ExcHandler)
        {
            try
            {
                WebClient client = new WebClient();
                string contents = client.DownloadString(path);
                Assembly mainAssembly = Assembly.GetExecutingAssembly();
                Version current = mainAssembly.GetName().Version;
                Version external = new Version(contents);
                if (current < external)
                {
                    ExcHandler(new Exception(string.Format("Na stránkách je k dispozici nová verze ({0}.{1}.{2} místo {3}.{4}.{5})",
                        external.Major, external.Minor, external.Build, current.Major, current.Minor, current.Build)));
                }
            }
            catch
            {
            }
        }

        internal static void CheckVersion(ExceptionHandlerDelegate ExcHandler)
        {
            System.Threading.Thread t = new System.Threading.Thread(param => new VersionChecker(ExcHandler));
            t.Name = "Check version";
            t.Start();
        }
    }
}
