/*
 * Passes a path taken from the second command word to ToolsetManager.SetToolsetsAllDirectory and
 * reports whether the call succeeded, on the console or, when a third word is given, through a
 * FileWriter that also records the exit code. Success prints the path and returns 0; an exception
 * prints its message, then a line naming the path that could not be set, and returns 1.
 */
using System;
using System.Security.Principal;
using CLI.Core;
using ToolsetManagement.Core;

namespace ToolsMgr
{
    class SetToolsetsAllDirectoryCommand : CLICommand
    {

        #region Overrides

        public override string Alias
        {
            get
            {
                return "sta";
            }
        }

        public override string HelpSummary
        {
            get
            {
                return "Creates the BREWMP_TOOLSETS_ALL env using the full path passed in on the command line.";
            }
        }

        public override string Name
        {
            get
            {
                return "SetToolsetsAllDirectory";
            }
        }

        public override string Usage
        {
            get
            {
                return "SetToolsetsAllDirectory <full path>";
            }
        }

        public override CLI.Core.CLIUnnamedParameter[] UnNamedParameters
        {
            get
            {
                System.Collections.Generic.List<CLI.Core.CLIUnnamedParameter> para = new System.Collections.Generic.List<CLIUnnamedParameter>();
                para.Add(new CLIUnnamedParameter("Path", "The full path to assign to BREWMP_TOOLSETS_ALL."));
                para.Add(new CLIUnnamedParameter("tofile", "An optional parameter, if specified, output is redirected to a file."));
                
                return para.ToArray();
            }
        }
        public override WindowsBuiltInRole RequiredExecutionLevel
        {
            get { return WindowsBuiltInRole.Administrator; }
        }
        #endregion
     
       /// <summary>
       /// Static, shared by all instances and replaced on each file-mode run; both the success and
       /// failure paths close it after writing the exit code.
       /// </summary>
       private static FileWriter fw;

        public override int Execute(System.Collections.Generic.List<string> unnamedParameters, System.Collections.Generic.Dictionary<string, string> namedParameters, System.Collections.Generic.List<string> flags)
        {
            bool tofile = false;
            // Any third word, whatever its text, turns on file output.
            if (unnamedParameters.Count == 3)
            {
                tofile = true;
                fw = new FileWriter();
            }

            // Declared before the try so the failure line can name it; if reading index 1 throws,
            // the line ends with an empty path, e.g. Could not set BREWMP_TOOLSETS_ALL to followed
            // by nothing.
            string path = "";
            try
            {
                path = unnamedParameters[1];       
                
                ToolsetManagement.Core.ToolsetManager.SetToolsetsAllDirectory(path);
                if (tofile)
                {
                    fw.WriteOneLine("BREWMP_TOOLSETS_ALL has been set to " + path);
                    fw.WriteErrorCode(0);
                    fw.Close();
                }
                else
                {
                    System.Console.WriteLine("BREWMP_TOOLSETS_ALL has been set to {0}", path);
                }
                return 0;
            }
            catch (Exception e)
            {

                if (tofile)
                    fw.WriteOneLine(e.Message);
                else
                    System.Console.WriteLine(e.Message);
            }
            // Only the catch reaches here, so this line always follows the exception message.
            if (tofile)
            {
                fw.WriteOneLine("Could not set BREWMP_TOOLSETS_ALL to " + path);
                fw.WriteErrorCode(1);
                fw.Close();
            }
            else
            {
                System.Console.WriteLine("Could not set BREWMP_TOOLSETS_ALL to {0}", path);
            }
                    return 1;

        }
    }
}
