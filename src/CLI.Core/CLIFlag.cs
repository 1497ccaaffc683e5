namespace CLI.Core
{
    /// <summary>
    /// A switch that a command accepts, written -Name or -ShortName (or with /) on the command line.
    /// </summary>
    public class CLIFlag
    {
        public CLIFlag(string name, string shortName, string description)
        {
            Name = name;
            ShortName = shortName;
            Description = description;
        }

        public string Name { get; }

        public string ShortName { get; }

        public string Description { get; }
    }
}
