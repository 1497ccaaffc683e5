using System.Collections.Generic;
using System.Security.Principal;

namespace CLI.Core
{
    /// <summary>
    /// A command that CLIEngine runs when the first argument is its Name or Alias.
    /// </summary>
    public abstract class CLICommand
    {
        public abstract string Name { get; }

        public abstract string HelpSummary { get; }

        public abstract string Usage { get; }

        public virtual string Alias
        {
            get { return ""; }
        }

        public virtual string Notes
        {
            get { return ""; }
        }

        public virtual CLIFlag[] Flags
        {
            get { return new CLIFlag[0]; }
        }

        public virtual CLIUnnamedParameter[] UnNamedParameters
        {
            get { return new CLIUnnamedParameter[0]; }
        }

        /// <summary>
        /// The role the user must hold; User, the default, asks for nothing.
        /// </summary>
        public virtual WindowsBuiltInRole RequiredExecutionLevel
        {
            get { return WindowsBuiltInRole.User; }
        }

        /// <summary>
        /// Runs the command. unnamedParameters holds the command word at index 0 and then every
        /// argument that is not a declared flag, in order; flags holds the declared spelling of each
        /// flag given. The return value is the process exit code.
        /// </summary>
        public abstract int Execute(List<string> unnamedParameters, Dictionary<string, string> namedParameters, List<string> flags);
    }
}
