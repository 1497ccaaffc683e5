/*
 * Lists the name of every toolset ToolsetManager returns, one per console line, or as
 * comma-separated entries in ToolsMgr.txt when a second unnamed parameter is given. The exit code
 * is 0 after the list, an empty one included, and 1 when reading the toolsets throws.
 */
using System;
using System.Collections.Generic;
using CLI.Core;
using ToolsetManagement.Core;

namespace ToolsMgr
{
    class GetToolsetsCommand : CLICommand
    {
        static FileWriter fw;

        public override string Alias
        {
            get { return "gt"; }
        }

        public override string HelpSummary
        {
            get { return "Returns a list of installed Toolset."; }
        }

        public override string Name
        {
            get { return "GetToolsets"; }
        }

        public override string Usage
        {
            get { return @"GetToolsets"; }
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
            bool isFile = false; 
            // Any second parameter, whatever it says, selects file output.
            if (unnamedParameters.Count == 2)
            {
                isFile = true; //yes, write to file
                fw = new FileWriter(); //writes result to file
            }

            try
            {
                Toolset[] toolsets = ToolsetManager.GetToolsets();
                // The list is fetched before any output, so a failure there prints no names.
                if (isFile)
                {
                    foreach (Toolset toolset in toolsets)
                    {
                        // Names a and b end up in the file as Output:"a,b" once the error code is
                        // written.
                        fw.WriteOneLine(toolset.Name);
                    }
                }
                else
                {
                    foreach (Toolset toolset in toolsets)
                    {
                        Console.WriteLine(toolset.Name);
                    }
                }
                if (isFile)
                {
                    fw.WriteErrorCode(0);
                    fw.Close();
                }
                return 0;
            }
            catch(Exception e)
            {
                // In file mode the catch writes the message and code 1 and closes the writer
                // itself, since the return below does no file work.
                if (isFile)
                {
                    fw.WriteOneLine(e.Message);
                    fw.WriteErrorCode(1);
                    fw.Close();
                }
                else
                Console.WriteLine(e.Message);
            }
			return 1;
        }
    }
}
