using System;
using System.IO;
using System.Security.Principal;
using CLI.Core;
using ToolsetManagement.Core;

namespace ToolsMgr
{
    /// <summary>
    /// Command that removes every installed toolset. It takes no toolset ID, only the verbose and
    /// silent flags.
    /// </summary>
    class RemoveAllCommand : CLICommand
    {
                 #region Overrides
        public override string HelpSummary
        {
            get
            {
                return "Removes all toolsets and their components.";
            }
        }

        public override string Name
        {
            get
            {
                return "RemoveAll";
            }
        }

        public override string Usage
        {
            get
            {
                return "RemoveAll";
            }
        }

        public override CLI.Core.CLIFlag[] Flags
        {
            get
            {
                System.Collections.Generic.List<CLI.Core.CLIFlag> flags = new System.Collections.Generic.List<CLI.Core.CLIFlag>();
                flags.Add(new CLIFlag("Verbose", "v", "Outputs detailed messages during execution."));
                flags.Add(new CLIFlag("Silent", "s", "Uninstall silently."));
                return flags.ToArray();
            }
        }
        public override WindowsBuiltInRole RequiredExecutionLevel
        {
            get { return WindowsBuiltInRole.Administrator; }
        }
        #endregion

        public override int Execute(System.Collections.Generic.List<string> unnamedParameters, System.Collections.Generic.Dictionary<string, string> namedParameters, System.Collections.Generic.List<string> flags)
        {
            #region Validate Switches & Configure Local Variables
            // Either the long or the short flag name turns verbose mode on.
            bool isVerbose = false; // process will run in non-verbose mode if not specified.
            if (flags.Contains("Verbose") || flags.Contains("v"))
                isVerbose = true;
         #endregion

            try
            {
                // The handler is attached only for the RemoveAll call and detached in the finally
                // block, so the static event holds no reference to this command once it finishes,
                // even after a throw.
                if (isVerbose)  // pipe messages to console if verbose is specified.
                    ToolsetManager.MessageAvailable += new GenericStaticMessageEventHandler(ToolsetManager_MessageAvailable);
                ToolsetManager.RemoveAll();
            }
            catch (Exception e)
            {
                // Every failure gives exit code -1; only one with a non-empty inner message, such
                // as the list of running tools, also writes error.log.
                Console.WriteLine("Unable to remove all toolsets.");
                Console.WriteLine(e.Message);
                if (e.InnerException != null  && e.InnerException.Message != null && e.InnerException.Message.Length > 0)
                {
                    // The log path is built from the toolsets root, so it follows whatever
                    // SetToolsetsAllDirectory last stored.
                    string toolsetsLocation = ToolsetManager.ToolsetsAllDirectory;
                    string strLogfile = toolsetsLocation + "\\Launcher" + "\\error.log";
                    // With no root or no Launcher folder the log can't be written; the failure
                    // is still reported by the exit code.
                    try
                    {
                        System.IO.StreamWriter swLogFile = new System.IO.StreamWriter(strLogfile);                    
                        // The log always gets this fixed line, whatever the actual exception says.
                        swLogFile.WriteLine("Please close all Brew MP tools in order to proceed with uninstall.");                    
                        swLogFile.Close();                    
                    }
                    catch (IOException)
                    {
                    }
                }
                return -1;
            }
            finally
            {
                if (isVerbose)
                    ToolsetManager.MessageAvailable -= new GenericStaticMessageEventHandler(ToolsetManager_MessageAvailable);
            }
            return 0;
        }

        /// <summary>
        /// Echoes each manager message to the console. It is used only in verbose mode.
        /// </summary>
        void ToolsetManager_MessageAvailable(GenericMessageEventArgs e)
        {
            System.Console.WriteLine(e.Message);
        }

    }
}
