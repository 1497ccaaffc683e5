/*
 * Reports the directory path of the first toolset flagged current, either on the console or, with
 * a second unnamed parameter, in ToolsMgr.txt through the static FileWriter. Three exit codes
 * separate the outcomes: 0 when a path is printed, 1 when the current toolset has no directory
 * path, and 2 when no toolset is current or reading the toolsets throws. Each file-mode path
 * writes its message, then its code, and then closes the writer.
 */
using System;
using System.Collections.Generic;
using CLI.Core;
using ToolsetManagement.Core;

namespace ToolsMgr
{
    class GetToolsetDirectoryCommand : CLICommand
    {
        static FileWriter fw;

        public override string Name
        {
            get { return "GetToolsetDirectory"; }
        }

        public override string Alias
        {
            get { return "gtd"; }
        }

        public override string HelpSummary
        {
            get { return "Returns the full path of the current Toolset."; }
        }

        public override string Usage
        {
            get { return @"GetToolsetDirectory"; }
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
            // The second parameter's text is not examined; its presence alone selects file output.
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
                    if (toolset.IsCurrent)
                    {
                        String Dir = toolset.DirectoryPath;
                        // Both null and empty count as missing, and the run stops with 1 without
                        // looking at any later toolset.
                        if (String.IsNullOrEmpty(Dir))
                        {
                            if (isFileWriting)
                            {
                                fw.WriteOneLine("No associated directory.  Corrupt XML?");
                                fw.WriteErrorCode(1);
                                fw.Close();
                            }
                            else
                            {
                                Console.WriteLine("No associated directory.  Corrupt XML?");
                            }
                            return 1;
                        }

                        if (isFileWriting)
                        {
                            fw.WriteOneLine(Dir);
                            fw.WriteErrorCode(0);
                            fw.Close();
                        }
                        else 
                        {
                            Console.WriteLine(Dir);
                        }
                        // Only the first current toolset is reported.
                        return 0; 
                    }
                }
            }
            catch (Exception e) 
            {
                // The message is kept and execution falls through, so an exception ends with code
                // 2 and the same "No toolset is current." line after it.
                if (isFileWriting)
                    fw.WriteOneLine(e.Message);
                else
                    Console.WriteLine(e.Message);

            }

            if (isFileWriting)
            {
                fw.WriteOneLine("No toolset is current.");
                fw.WriteErrorCode(2);
                fw.Close();
            }
            else
                Console.WriteLine("No toolset is current.");
            // Code 2 also covers an empty toolset list.
            return 2;
        }
    }
}
