/*
 * Removes one toolset, named by the second command word, through ToolsetManager.Remove and reports
 * the result on the console or, when a third word is given, through a FileWriter that also records
 * the exit code. Success returns 0. Any exception returns -1 after printing its message and, when
 * the inner exception carries text, that text split at semicolons and sorted, one entry per line.
 */
using System;
using System.Security.Principal;
using CLI.Core;
using ToolsetManagement.Core;

namespace ToolsMgr
{
    class RemoveCommand : CLICommand
    {
                 #region Overrides

        public override string Alias
        {
            get
            {
                return "rm";
            }
        }

        public override string HelpSummary
        {
            get
            {
                return "Removes the specified toolset and all of its components.";
            }
        }

        public override string Name
        {
            get
            {
                return "Remove";
            }
        }

        public override string Usage
        {
            get
            {
                return "Remove <Toolset ID>";
            }
        }

        public override CLI.Core.CLIUnnamedParameter[] UnNamedParameters
        {
            get
            {
                System.Collections.Generic.List<CLI.Core.CLIUnnamedParameter> para = new System.Collections.Generic.List<CLIUnnamedParameter>();
                para.Add(new CLIUnnamedParameter("Toolset ID", "The ID of the toolset to be removed."));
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
      /// Static, so each Execute that turns on file output replaces the writer left by an earlier
      /// run; it is created only in file mode, and both the success and failure paths close it
      /// after writing the exit code.
      /// </summary>
      private static FileWriter fw;

        public override int Execute(System.Collections.Generic.List<string> unnamedParameters, System.Collections.Generic.Dictionary<string, string> namedParameters, System.Collections.Generic.List<string> flags)
        {
            bool tofile = false;
            // Any third word, whatever its text, turns on file output; with two words output goes
            // to the console.
            if (unnamedParameters.Count == 3)
            {
                tofile = true;
                fw = new FileWriter();
            }
            try
            {
                // The ID is read from index 1; with fewer than two words this index throws inside
                // the try, so a missing ID ends in the catch with exit code -1.
                ToolsetManagement.Core.ToolsetManager.Remove(unnamedParameters[1]);
                if (tofile)
                {
                    fw.WriteErrorCode(0);
                    fw.Close();
                }
                return 0;
            }
            catch (Exception e)
            {
                if (tofile)
                    fw.WriteOneLine(e.Message);
                else
                    System.Console.WriteLine(e.Message);

                if(e.InnerException != null && e.InnerException.Message != null && e.InnerException.Message.Length > 0)
                {
                    string[] er = e.InnerException.Message.Split(new char[] { ';' });
                    // Sorting orders the entries before printing, e.g. an inner message of b;a
                    // prints the b entry after the a entry, each prefixed by a dash and a tab.
                    System.Array.Sort(er);
                    if (tofile)
                    {
                        foreach (string s in er)
                        {
                            fw.WriteOneLine("-\t" + s);
                        }
                    }
                    else
                    {
                        foreach (string s in er)
                        {
                            System.Console.WriteLine("-\t{0}", s);
                        }
                    }
                }
            }
            if (tofile)
            {
                fw.WriteErrorCode(-1);
                fw.Close();
            }
            return -1;
        }


    }
}
