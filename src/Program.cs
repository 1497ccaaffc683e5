using CLI.Core;
using ToolsetManagement.Core;

namespace ToolsMgr
{
    /// <summary>
    /// ToolsMgr runs within CMD.EXE as one shot deal; a real CLI is not possible 
    /// because of the way CMD.EXE works (i.e. we should be able to maintain an instance
    /// across different command instances within the same process)
    /// </summary>
    class Program
    {
        /// <summary>
        /// Registers every command with the engine, which parses the arguments and runs the
        /// matching command. Its return value becomes the process exit code, which scripts can
        /// test.
        /// </summary>
        static int Main(string[] args)
        {
            CLIEngine engine = new CLIEngine("ToolsMgr.exe");
            engine.Commands.Add(new GetToolsetsAllDirectoryCommand());
            engine.Commands.Add(new SetToolsetsAllDirectoryCommand());
            engine.Commands.Add(new GetToolsetsCommand());
            engine.Commands.Add(new GetCurrentCommand());
            engine.Commands.Add(new IsCurrentCommand());
            engine.Commands.Add(new SetCurrentCommand());
            engine.Commands.Add(new GetToolsetDirectoryCommand());
            engine.Commands.Add(new GetComponentsCommand());
            engine.Commands.Add(new InstallComponentCommand());
            engine.Commands.Add(new RemoveComponentCommand());
            engine.Commands.Add(new DisableCommand());
            engine.Commands.Add(new RemoveCommand());
            engine.Commands.Add(new RemoveAllCommand());
            engine.Commands.Add(new AreAnyToolsRunning());

            return engine.Execute(args);
        }
    }
}
