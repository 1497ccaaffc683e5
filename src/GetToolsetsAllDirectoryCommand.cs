/*
 * Reports the directory that ToolsetManager exposes as ToolsetsAllDirectory, which the help text
 * ties to the BREWMP_TOOLSETS_ALL environment setting. The value is read before the output is
 * chosen. A second unnamed parameter sends it to ToolsMgr.txt, and otherwise it goes to the
 * console. A null or empty value gives exit code 1 with a message, and any other value gives code
 * 0.
 */
using System;
using System.Collections.Generic;
using CLI.Core;
using ToolsetManagement.Core;

namespace ToolsMgr
{
    class GetToolsetsAllDirectoryCommand : CLICommand
    {
        static FileWriter fw;

        public override string Alias
        {
            get { return "gta"; }
        }

        public override string HelpSummary
        {
            get { return "Displays the BREWMP_TOOLSETS_ALL env."; }
        }

        public override string Name
        {
            get { return "GetToolsetsAllDirectory"; }
        }

        public override string Usage
        {
            get { return @"GetToolsetsAllDirectory"; }
        }

        public override CLIUnnamedParameter[] UnNamedParameters
        {
            get
            {
                List<CLIUnnamedParameter> result = new List<CLIUnnamedParameter>();
                result.Add(new CLIUnnamedParameter("", ""));
                return result.ToArray();
            }
        }

        public override int Execute(List<string> unnamedParameters, Dictionary<string, string> namedParameters, List<string> flags)
        {
            // Exceptions from reading this property are not caught here.
            String path = ToolsetManager.ToolsetsAllDirectory;
            bool isFileWriting = false; //turn on writing to file 
            // Only the count is checked, not the text of the second parameter.
            if (unnamedParameters.Count == 2)
            {
                isFileWriting = true;
                fw = new FileWriter(); 
            }
            if (String.IsNullOrEmpty(path))
            {
                if (isFileWriting)
                {
                    fw.WriteOneLine("BREWMP_TOOLSETS_ALL env has not been set");
                    fw.WriteErrorCode(1);
                    fw.Close();
                }
                else
                    Console.WriteLine("BREWMP_TOOLSETS_ALL env has not been set");
                return 1;
            }
            if (isFileWriting)
            {
                fw.WriteOneLine(path);
                fw.WriteErrorCode(0);
                fw.Close();
			}
			else
                Console.Write(path);

			return 0;
        }
    }
}
