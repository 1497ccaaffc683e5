namespace CLI.Core
{
    /// <summary>
    /// Describes a positional argument of a command for the help text; one with no name is not shown.
    /// </summary>
    public class CLIUnnamedParameter
    {
        public CLIUnnamedParameter(string name, string description)
        {
            Name = name;
            Description = description;
        }

        public string Name { get; }

        public string Description { get; }
    }
}
