/*
 * Disables the current toolset through ToolsetManager, a step that requires the Administrator
 * role. Output goes to the console, or to the ToolsMgr.txt file of FileWriter when a second
 * unnamed parameter is present. In file mode the messages and an error code are collected in the
 * static writer and written out when it is closed. Exit codes are 0 on success and -1 when a
 * ToolsetInstructionException or ApplicationException is caught, and the verbose handler is
 * attached only for the run.
 */
using System;
using System.Collections.Generic;
using CLI.Core;
using ToolsetManagement.Core;
using System.Security.Principal;

namespace ToolsMgr
{
    public class DisableCommand : CLICommand
    {
        /// <summary>
        /// Shared by every DisableCommand instance; each file-mode run replaces it with a new
        /// writer and closes it before Execute returns a code.
        /// </summary>
        static FileWriter fw;

        public override string Name
        {
            get { return "Disable"; }
        }

        public override string HelpSummary
        {
            get { return "Disables the current toolset."; }
        }

        public override string Usage
        {
            get { return @"Disable"; }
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

        public override WindowsBuiltInRole RequiredExecutionLevel
        {
            get
            {
                return WindowsBuiltInRole.Administrator;
            }
        }

        public override CLIUnnamedParameter[] UnNamedParameters
        {
            get
            {
                List<CLIUnnamedParameter> result = new List<CLIUnnamedParameter>();
               // One placeholder entry with an empty name and description; Execute itself only
               // looks at how many unnamed parameters arrived.
               result.Add(new CLIUnnamedParameter("", ""));
                return result.ToArray();
            }
        }


        public override int Execute(List<string> unnamedParameters, Dictionary<string, string> namedParameters, List<string> flags)
        {
            bool isFileWriting = false;
            // File mode depends only on the count: exactly two unnamed parameters, whatever the
            // second one says, create a writer that overwrites ToolsMgr.txt.
            if (unnamedParameters.Count == 2)
            {
                isFileWriting = true;
                fw = new FileWriter(); //writes result to file
            }
            Boolean verbose = false;
            try
            {
                // If the verbose flag is specified, register for CLI output messages
                if ((flags.Contains("Verbose")) || (flags.Contains("v")))
                {
                    verbose = true;
                }

                if (verbose)
                {
                    ToolsetManager.MessageAvailable += new GenericStaticMessageEventHandler(ToolsetManager_MessageAvailable);
                }

                ToolsetManager.Disable();
            }
            catch (ToolsetInstructionException e)
            {
                if (isFileWriting)
                {
                    fw.WriteOneLine("Unable to disable current toolset.");
                    fw.WriteOneLine(e.Message);
                    // When there is an inner exception, its full text, stack trace included, is
                    // written after the message.
                    if (e.InnerException != null)
                        fw.WriteOneLine(e.InnerException.ToString()); //richer error msg from Inner exception in case of NullExcep
                }
                else
                {
                    Console.WriteLine("Unable to disable current toolset.");
                    Console.WriteLine(e.Message);
                    if (e.InnerException != null)
                        Console.WriteLine(e.InnerException); //richer error msg from Inner exception in case of NullExcep
                }
                // The error code must come after the message lines, since WriteErrorCode closes
                // the quoted output block and Close then writes all of it.
                if (isFileWriting)
                {
                    fw.WriteErrorCode(-1);
                    fw.Close();
                }
                return -1;
            }
            catch (ApplicationException e)
            {
                if (isFileWriting)
                {
                    fw.WriteOneLine("Unable to disable current toolset.");
                    fw.WriteOneLine(e.Message);
                }
                else
                {
                    Console.WriteLine("Unable to disable current toolset.");
                    Console.WriteLine(e.Message);
                }
                if (isFileWriting)
                {
                    fw.WriteErrorCode(-1);
                    fw.Close();
                }
                return -1;
            }
            finally
            {
                // The handler is removed whether Disable succeeds or throws.
                if (verbose)
                {
                    ToolsetManager.MessageAvailable -= new GenericStaticMessageEventHandler(ToolsetManager_MessageAvailable);
                }
            }

            // On success no output line is added, so the file holds the time stamp, then Output:""
            // followed by Error code:0.
            if (isFileWriting)
            {
                fw.WriteErrorCode(0);
                fw.Close();
            }
            return 0;
        }

        private void ToolsetManager_MessageAvailable(GenericMessageEventArgs e)
        {
            Console.WriteLine(e.Message);
        }
    }
}
