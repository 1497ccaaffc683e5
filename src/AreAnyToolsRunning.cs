/*
 * Answers whether any tools are running by asking ToolsetManager, and prints "no" to the console
 * only when none are. When some are running nothing is printed, and the exit code is still 0. With
 * the verbose flag, messages that ToolsetManager raises during the check are echoed through a
 * handler that lives only for this run. A ToolsetInstructionException is reported with its
 * parameters and rethrown, while an ApplicationException ends the run with -1.
 */
using System;
using System.Collections.Generic;
using CLI.Core;
using ToolsetManagement.Core;
using System.Security.Principal;

namespace ToolsMgr
{
    internal class AreAnyToolsRunning : CLICommand
    {
        public override string HelpSummary
        {
            get { return "Returns a list of any SDK related tools are running, no otherwise."; }
        }

        public override string Name
        {
            get { return "AreAnyToolsRunning"; }
        }

        public override string Usage
        {
            get { return @"AreAnyToolsRunning"; }
        }

        public override string Alias
        {
            get { return "atr"; }
        }

        public override CLIFlag[] Flags
        {
            get
            {
                List<CLIFlag> result = new List<CLIFlag>();
                result.Add(new CLIFlag("Verbose", "v", "Outputs detailed messages during execution."));
                return result.ToArray();
            }
        }

        public override int Execute(List<string> unnamedParameters, Dictionary<string, string> namedParameters, List<string> flags)
        {
            Boolean verbose = false;
            try
            {
                // Both the long name and the short name are checked, so either "Verbose" or "v"
                // turns on message echoing.
                if ((flags.Contains("Verbose")) || (flags.Contains("v")))
                {
                    verbose = true;
                }

                if (verbose)
                {
                    // The handler is static on ToolsetManager, so it is added only for this run
                    // and removed again in the finally block, whatever the check does.
                    ToolsetManager.MessageAvailable += new GenericStaticMessageEventHandler(ToolsetManager_MessageAvailable);
                }

                Boolean anyToolsRunning = ToolsetManager.AreAnyToolsRunning();
                
                if (anyToolsRunning == false) 
                {
                    Console.WriteLine("no");   
                }
            }
            catch (ToolsetInstructionException e)
            {
                Console.WriteLine("Unable to test for running tools.");
                Console.WriteLine(e.Message);
                // Each key and value the exception carries is printed indented, as in "
                // Name=value", before the exception is thrown on to the caller instead of becoming
                // an exit code.
                foreach (String key in e.Parameters.Keys)
                {
                    Console.WriteLine("  {0}={1}", key, e.Parameters[key]);
                }
                throw e;
            }
            catch (ApplicationException e)
            {
                Console.WriteLine("Unable to test for running tools.");
                Console.WriteLine(e.Message);
                // Only -1 signals failure here; exceptions of other types are not caught and leave
                // Execute without a return value.
                return -1;
            }
            finally
            {
                if (verbose)
                {
                    ToolsetManager.MessageAvailable -= new GenericStaticMessageEventHandler(ToolsetManager_MessageAvailable);
                }
            }

            return 0;
        }

        private void ToolsetManager_MessageAvailable(GenericMessageEventArgs e)
        {
            Console.WriteLine(e.Message);
        }
    }
}
