/*
 * Dispatches a command line to one of the registered commands and prints help. Execute treats no
 * arguments, or a help word first, as a help request. Otherwise it looks up the first argument by
 * name or alias and checks the role the command demands. It then sorts the remaining arguments
 * into declared flags and unnamed parameters and returns the command's own result as the exit
 * code. Unknown commands and failed role checks return -1 without running anything.
 */
using System;
using System.Collections.Generic;
using System.Security.Principal;

namespace CLI.Core
{
    /// <summary>
    /// Picks the command named by the first argument, sorts the rest into flags and unnamed
    /// parameters, and runs it; also prints the help.
    /// </summary>
    public class CLIEngine
    {
        private readonly string exeName;

        public CLIEngine(string exeName)
        {
            this.exeName = exeName;
            // Starts empty. The caller fills Commands before Execute, and the list's order decides
            // both the help listing and which command wins when two share a name or alias.
            Commands = new List<CLICommand>();
        }

        public List<CLICommand> Commands { get; }

        public int Execute(string[] args)
        {
            if (args.Length == 0 || IsHelpWord(args[0]))
            {
                if (args.Length > 1)
                {
                    // Only the word right after the help word is looked up; any later arguments
                    // are ignored.
                    CLICommand wanted = FindCommand(args[1]);
                    if (wanted == null)
                    {
                        return ReportUnknown(args[1]);
                    }
                    PrintHelp(wanted);
                    return 0;
                }
                Console.WriteLine("Usage: {0} <command> [parameters] [flags]", exeName);
                foreach (CLICommand command in Commands)
                {
                    Console.WriteLine();
                    PrintHelp(command);
                }
                return 0;
            }

            CLICommand selected = FindCommand(args[0]);
            if (selected == null)
            {
                return ReportUnknown(args[0]);
            }

            WindowsBuiltInRole level = selected.RequiredExecutionLevel;
            // A command left at User skips the check, so no WindowsPrincipal is ever built for it.
            if (level != WindowsBuiltInRole.User
                && !new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(level))
            {
                Console.WriteLine("{0} must be run as {1}.", selected.Name, level);
                return -1;
            }

            List<string> unnamedParameters = new List<string>();
            List<string> flags = new List<string>();
            // Index 0 keeps the word as typed, so running with gt passes gt rather than the
            // command's Name.
            unnamedParameters.Add(args[0]);
            for (int x = 1; x < args.Length; x++)
            {
                // Each argument is tested on its own. One given twice as a flag appears twice in
                // flags, and every other argument keeps its order among the unnamed parameters.
                string flag = FindFlag(selected, args[x]);
                if (flag != null)
                {
                    flags.Add(flag);
                }
                else
                {
                    unnamedParameters.Add(args[x]);
                }
            }
            // The engine fills no named parameters; the command gets a new, empty dictionary on
            // each run.
            return selected.Execute(unnamedParameters, new Dictionary<string, string>(), flags);
        }

        private static bool IsHelpWord(string arg)
        {
            return String.Equals(arg, "help", StringComparison.OrdinalIgnoreCase) || arg == "/?" || arg == "-?";
        }

        private CLICommand FindCommand(string word)
        {
            foreach (CLICommand command in Commands)
            {
                // Compared case-insensitively, so GT finds a command whose Alias is gt.
                if (String.Equals(command.Name, word, StringComparison.OrdinalIgnoreCase)
                    || String.Equals(command.Alias, word, StringComparison.OrdinalIgnoreCase))
                {
                    return command;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the declared spelling of the flag that arg names (-Name, -short, /Name or /short,
        /// in any case), or null when arg is no flag of the command.
        /// </summary>
        private static string FindFlag(CLICommand command, string arg)
        {
            // A lone - or /, and any word without a leading - or /, is never a flag. An absolute
            // path such as /tmp/x passes this test but matches no flag, so it stays an unnamed
            // parameter.
            if (arg.Length < 2 || (arg[0] != '-' && arg[0] != '/'))
            {
                return null;
            }
            string rest = arg.Substring(1);
            foreach (CLIFlag flag in command.Flags)
            {
                // With a flag named Verbose and short name v, -verbose returns Verbose and /V
                // returns v. Flags are tried in declared order, Name before ShortName.
                if (String.Equals(flag.Name, rest, StringComparison.OrdinalIgnoreCase))
                {
                    return flag.Name;
                }
                if (String.Equals(flag.ShortName, rest, StringComparison.OrdinalIgnoreCase))
                {
                    return flag.ShortName;
                }
            }
            return null;
        }

        private int ReportUnknown(string word)
        {
            Console.WriteLine("Unknown command \"{0}\". Run \"{1} help\" for the list of commands.", word, exeName);
            return -1;
        }

        private static void PrintHelp(CLICommand command)
        {
            Console.WriteLine(command.Usage);
            if (!String.IsNullOrEmpty(command.Alias))
            {
                Console.WriteLine("  Alias: {0}", command.Alias);
            }
            Console.WriteLine("  {0}", command.HelpSummary);
            if (!String.IsNullOrEmpty(command.Notes))
            {
                Console.WriteLine("  {0}", command.Notes);
            }
            foreach (CLIFlag flag in command.Flags)
            {
                // Flags are shown only in the dash form, though FindFlag also takes the slash
                // form.
                Console.WriteLine("  -{0}, -{1}: {2}", flag.Name, flag.ShortName, flag.Description);
            }
            foreach (CLIUnnamedParameter parameter in command.UnNamedParameters)
            {
                if (!String.IsNullOrEmpty(parameter.Name))
                {
                    Console.WriteLine("  {0}: {1}", parameter.Name, parameter.Description);
                }
            }
        }
    }
}
