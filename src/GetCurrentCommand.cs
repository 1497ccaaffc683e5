/*
 * Prints the name of the first toolset flagged current, or writes it to ToolsMgr.txt when a second
 * unnamed parameter is given, and exits with 0. When no toolset is current, the list is empty or
 * reading it throws, a "Did not find a current toolset." message follows and the exit code is 1.
 */
using System;
using System.Collections.Generic;
using CLI.Core;
using ToolsetManagement.Core;

namespace ToolsMgr
{
    class GetCurrentCommand : CLICommand
    {
        static FileWriter fw;

        public override string Alias
        {
            get { return "gcu"; }
        }


        public override string HelpSummary
        {
            get { return "Returns the name of the current toolset."; }
        }

        public override string Name
        {
            get { return "GetCurrent"; }
        }

        public override string Usage
        {
            get { return @"GetCurrent"; }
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
            bool isFileWriting = false;
            // Any second unnamed parameter, whatever its text, turns on file output and overwrites
            // the previous ToolsMgr.txt.
            if (unnamedParameters.Count == 2)
            {
                isFileWriting = true;
                fw = new FileWriter(); //writes result to file
            }
            try
            {
                Toolset[] toolsets = ToolsetManager.GetToolsets();
                foreach (Toolset toolset in toolsets)
                {
                    // The search stops at the first current toolset, so when several are flagged
                    // only the earliest in the list is reported.
                    if (toolset.IsCurrent)
                    {
                        if (isFileWriting)
                        {
                            fw.WriteOneLine(toolset.Name);
                            fw.WriteErrorCode(0);
                            fw.Close();
                        }
                        else
                            Console.WriteLine(toolset.Name);
                        return 0;
                    }
                }
            }
            catch (Exception e)
            {
                // The exception message is recorded and control falls through to the not-found
                // report, so the file gets both lines before Error code:1.
                if (isFileWriting)
                    fw.WriteOneLine(e.Message);
                else
                    Console.WriteLine(e.Message);
            }
            if (isFileWriting)
            {
                fw.WriteOneLine("Did not find a current toolset.");
                fw.WriteErrorCode(1);
                fw.Close();
            }
            else
                Console.WriteLine("Did not find a current toolset.");
            return 1;
        }
    }
}
