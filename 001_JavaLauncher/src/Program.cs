/*
 * Launches a jar with a Java executable from default relative paths, unless both are passed as
 * arguments, and returns without waiting for it.
 */
using System;
using System.Diagnostics;

namespace JavaLauncher
{
    class Program
    {
        static void Main(string[] args)
        {
            var java = "jre\\bin\\pelrafen_client.exe";
            var app = "pelrafen-client.jar";

            // A single argument is ignored; both must be given to replace the defaults.
            if (args.Length > 1)
            {
                java = args[0];
                app = args[1];
            }

            RunJava(java,app);
           
        }

        static void RunJava(String javaExe, String jarAppName )
        {
            
            Process proc = new Process();
            proc.StartInfo.CreateNoWindow = true;
            proc.StartInfo.UseShellExecute = true;
            proc.StartInfo.FileName = javaExe;
            // Quotes the jar path so a name with spaces stays one argument.
            proc.StartInfo.Arguments = (" -jar \"" +  jarAppName + "\"");
            
            
            proc.Start();
        }

    }
}
