/*
 * Makes the toolset named by the second command word current through ToolsetManager.MakeCurrent,
 * with optional verbose progress and optional file output. A third word switches output from the
 * console to a FileWriter, which records the exit code and is closed before returning. Success
 * returns 0; on an exception the message is printed, then each semicolon-separated part of any
 * inner message on its own tab-indented line, and 1 is returned.
 */
using System;
using System.Security.Principal;
using CLI.Core;
using ToolsetManagement.Core;

namespace ToolsMgr
{
    class SetCurrentCommand : CLICommand
    {

        #region Overrides
        public override string Name
        {
            get
            {
                return "SetCurrent";
            }
        }

        public override string Alias
        {
            get
            {
                return "sc";
            }
        }

        public override string HelpSummary
        {
            get
            {
                return "Sets the specified Toolset to be current.";
            }
        }

        public override string Usage
        {
            get
            {
                return "SetCurrent <Toolset ID>";
            }
        }

        public override CLI.Core.CLIUnnamedParameter[] UnNamedParameters
        {
            get
            {
                System.Collections.Generic.List<CLI.Core.CLIUnnamedParameter> para = new System.Collections.Generic.List<CLIUnnamedParameter>();
                para.Add(new CLIUnnamedParameter("ToolsetID", "The name of the toolset to set as current."));
                para.Add(new CLIUnnamedParameter("tofile", "An optional parameter, if specified, output is redirected to a file."));
                
                return para.ToArray(); 
            }
        }

        public override CLI.Core.CLIFlag[] Flags
        {
            get
            {
                System.Collections.Generic.List<CLI.Core.CLIFlag> flags = new System.Collections.Generic.List<CLI.Core.CLIFlag>();
                flags.Add(new CLIFlag("Verbose", "v", "Outputs detailed messages during execution."));
                return flags.ToArray();
            }
        }

        public override WindowsBuiltInRole RequiredExecutionLevel
        {
            get { return WindowsBuiltInRole.Administrator; }
        }
        #endregion
      
       /// <summary>
       /// Static and replaced on each file-mode run, so all instances share the latest writer.
       /// </summary>
       private static FileWriter fw;

        public override int Execute(System.Collections.Generic.List<string> unnamedParameters, System.Collections.Generic.Dictionary<string, string> namedParameters, System.Collections.Generic.List<string> flags)
        {
            bool tofile = false;
            // Any third word turns on file output, whatever its text.
            if (unnamedParameters.Count == 3)
            {
                tofile = true;
                fw = new FileWriter();
            }
             
            bool isVerbose = false; // process will run in non-verbose mode if not specified.
            try
            {
                if (flags.Contains("Verbose") || flags.Contains("v"))
                    isVerbose = true;
                // The handler is attached only for the MakeCurrent call and detached in the
                // finally block, also when MakeCurrent throws.
                if (isVerbose)  // pipe messages to console if verbose is specified.
                    ToolsetManager.MessageAvailable += new GenericStaticMessageEventHandler(ToolsetManager_MessageAvailable);
                // The ID is read from index 1; a missing ID throws here and ends in the catch with
                // exit code 1, after the finally block has detached the handler.
                ToolsetManagement.Core.ToolsetManager.MakeCurrent(unnamedParameters[1]);

                // On success the finally block still runs after the writer is closed, detaching
                // the handler before 0 is returned.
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

                // Only null is checked, so an empty inner message still prints one line holding
                // just a tab; unlike Remove, parts keep their original order, e.g. b;a prints b
                // then a.
                if(e.InnerException != null)
                {
                    string[] er = e.InnerException.Message.Split(new char[] { ';'  });
                    for (int x = 0; x < er.Length; x++)
                    {
                        if (tofile)
                            fw.WriteOneLine("\t" + er[x]);
                        else
                            System.Console.WriteLine("\t{0}", er[x]);
                    }
                }
            }
            finally
            {
                if (isVerbose)
                    ToolsetManager.MessageAvailable -= new GenericStaticMessageEventHandler(ToolsetManager_MessageAvailable);
            }
            // Runs only after the catch, since a successful call has already returned 0.
            if (tofile)
            {
                fw.WriteErrorCode(1);
                fw.Close();
            }
            return 1; 
        }

        /// <summary>
        /// Writes to the console even in file mode, so verbose progress never goes to the
        /// FileWriter.
        /// </summary>
        void ToolsetManager_MessageAvailable(GenericMessageEventArgs e)
        {
            System.Console.WriteLine(e.Message);
        }
    }
}
