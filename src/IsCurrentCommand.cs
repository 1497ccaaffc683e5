/*
 * Tells whether the toolset whose ID is given as the second unnamed parameter is current, printing
 * True or False and exiting with 0 in both cases. A third unnamed parameter sends the answer to
 * ToolsMgr.txt instead. When the lookup fails, the exception message and a not-found line are
 * written and the exit code is 1.
 */
using System;
using System.Collections.Generic;
using CLI.Core;
using ToolsetManagement.Core;

namespace ToolsMgr
{
    class IsCurrentCommand : CLICommand
    {
        static FileWriter fw;

        public override string Alias
        {
            get { return "ic"; }
        }

        public override string HelpSummary
        {
            get { return "Returns true if specified toolset is current, false otherwise."; }
        }

        public override string Name
        {
            get { return "IsCurrent"; }
        }

        public override string Usage
        {
            get { return @"IsCurrent <Toolset ID>"; }
        }

        public override CLIUnnamedParameter[] UnNamedParameters
        {
            get
            {
                List<CLIUnnamedParameter> result = new List<CLIUnnamedParameter>();
                result.Add(new CLIUnnamedParameter("IsCurrent", "The ID of the toolset to be tested for being current."));
                result.Add(new CLIUnnamedParameter("", ""));
                return result.ToArray();
            }
        }

        public override int Execute(List<string> unnamedParameters, Dictionary<string, string> namedParameters, List<string> flags)
        {
            bool isFile = false; 
            if (unnamedParameters.Count == 3)
            {
                isFile = true; 
                fw = new FileWriter(); //writes result to file
            }

            String toolsetID = "";
            try
            {
                // If fewer than two parameters arrive, this index throws, toolsetID stays empty,
                // and the not-found message ends with an empty ID.
                toolsetID = unnamedParameters[1];
                Toolset toolset = ToolsetManager.GetToolset(toolsetID);
                if (isFile)
                {
                    // bool.ToString gives "True" or "False", the same text that the console line
                    // below prints.
                    fw.WriteOneLine(toolset.IsCurrent.ToString());
                    fw.WriteErrorCode(0);
                    fw.Close();
                }
                else
                Console.WriteLine(toolset.IsCurrent);

                return 0;

            }
            catch (Exception e)
            {
                // A null result from GetToolset would also land here, since reading IsCurrent on
                // it throws.
                if (isFile)
                    fw.WriteOneLine(e.Message);
                else
                    Console.WriteLine(e.Message);
            }
			if (isFile)
            {
                fw.WriteOneLine("Did not find toolset with ID " + toolsetID);
                fw.WriteErrorCode(1);
                fw.Close();
            }
            else
			Console.WriteLine("Did not find toolset with ID {0}", toolsetID);
			return 1;
        }
    }
}
