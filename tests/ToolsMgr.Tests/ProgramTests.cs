/*
 * Drives the whole program in-process against a fresh temporary toolsets root. The constructor
 * writes a Toolsets.xml with two toolsets: SDK_1.0, current and with a Docs package, and SDK_2.0,
 * with an empty folder. It also creates an unrelated Launcher folder and points the process-level
 * root variable at the tree. Dispose clears the variables and deletes the tree. Run invokes the
 * program's entry point with console output captured, so each test reads exit codes and printed
 * text directly. StartTool needs /bin/sleep, so the tests that use it need a Unix-like system.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Threading;
using ToolsetManagement.Core;
using Xunit;

namespace ToolsMgr.Tests
{
    /// <summary>
    /// Runs ToolsMgr through its entry point on a temporary toolsets root. The console and the
    /// environment are process-wide, so every test is in this one class and runs in turn.
    /// </summary>
    public class ProgramTests : IDisposable
    {
        private const string RootVariable = "BREWMP_TOOLSETS_ALL";

        private readonly string root;
        private readonly string sdkDirectory;
        private readonly string launcherDirectory;

        public ProgramTests()
        {
            // A new GUID per test keeps roots apart from each other and from leftovers of earlier
            // runs.
            root = Path.Combine(Path.GetTempPath(), "ToolsMgrTests" + Guid.NewGuid().ToString("N"));
            sdkDirectory = Path.Combine(root, "SDK_1.0");
            launcherDirectory = Path.Combine(root, "Launcher");
            // No toolset names Launcher, so it shows that removing toolsets touches only their own
            // folders.
            Directory.CreateDirectory(launcherDirectory);
            Directory.CreateDirectory(Path.Combine(sdkDirectory, "Packages"));
            Directory.CreateDirectory(Path.Combine(root, "SDK_2.0"));
            using (ZipArchive zip = ZipFile.Open(Path.Combine(sdkDirectory, "Packages", "Docs.zip"), ZipArchiveMode.Create))
            {
                zip.CreateEntry("readme.txt");
            }
            // Directories are written as absolute paths. SDK_1.0 has one default component and two
            // optional ones, one with a space in its name. SDK_2.0 has a single default component
            // and no Current mark.
            WriteStore(
                "<Toolset Name=\"SDK_1.0\" Directory=\"" + sdkDirectory + "\" Current=\"true\">"
                + "<Component Name=\"Simulator\" Default=\"true\" /><Component Name=\"Docs\" /><Component Name=\"User Guide\" />"
                + "</Toolset>"
                + "<Toolset Name=\"SDK_2.0\" Directory=\"" + Path.Combine(root, "SDK_2.0") + "\">"
                + "<Component Name=\"Compiler\" Default=\"true\" />"
                + "</Toolset>");
            // Only the process-level value is set; ToolsetsAllDirectory falls back to it when the
            // machine-level one is empty.
            Environment.SetEnvironmentVariable(RootVariable, root);
            // Under Mono the application data folder, where tofile writes, follows XDG_CONFIG_HOME.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", root);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(RootVariable, null);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", null);
            Directory.Delete(root, true);
        }

        private void WriteStore(string toolsets)
        {
            File.WriteAllText(Path.Combine(root, "Toolsets.xml"), "<Toolsets>" + toolsets + "</Toolsets>");
        }

        private static int Run(out string output, params string[] args)
        {
            TextWriter console = Console.Out;
            StringWriter captured = new StringWriter();
            // The program writes to Console.Out, so swapping the writer captures everything a
            // command prints.
            Console.SetOut(captured);
            try
            {
                // The argument array is wrapped so that args reaches the entry point as its single
                // string[] parameter instead of being spread. The cast expects the entry point to
                // return int.
                return (int)typeof(DisableCommand).Assembly.EntryPoint.Invoke(null, new object[] { args });
            }
            finally
            {
                // Restored in finally so an exception from the entry point does not leave later
                // tests writing into a dropped writer. Carriage returns are removed so
                // expectations can use \n alone.
                Console.SetOut(console);
                output = captured.ToString().Replace("\r", "");
            }
        }

        private static string Run(params string[] args)
        {
            string output;
            Run(out output, args);
            return output;
        }

        /// <summary>
        /// Starts a copy of /bin/sleep under a unique name and puts a same-named .exe file in
        /// SDK_1.0's folder, so that SDK_1.0 has a running tool.
        /// </summary>
        private Process StartTool(out string name)
        {
            // A short random name lets the process lookup find this one process and nothing else
            // on the machine.
            name = "tm" + Guid.NewGuid().ToString("N").Substring(0, 10);
            string copy = Path.Combine(root, name);
            // A process's name comes from its executable's file name, so running a renamed copy
            // gives sleep the unique name.
            File.Copy("/bin/sleep", copy);
            Directory.CreateDirectory(Path.Combine(sdkDirectory, "bin"));
            // The .exe holds nothing because RunningTools looks only at file names, and this one
            // without its extension equals the running copy's name.
            File.WriteAllText(Path.Combine(sdkDirectory, "bin", name + ".exe"), "");
            Process tool = Process.Start(copy, "60");
            // Polls at most 50 times at 100 ms, about five seconds, until the process can be found
            // by name; after that it returns anyway.
            for (int x = 0; x < 50 && Process.GetProcessesByName(name).Length == 0; x++)
            {
                Thread.Sleep(100);
            }
            return tool;
        }

        [Fact]
        public void GetToolsetsAllDirectoryPrintsTheRoot()
        {
            string output;
            Assert.Equal(0, Run(out output, "GetToolsetsAllDirectory"));
            Assert.Equal(root, output);
        }

        [Fact]
        public void SetToolsetsAllDirectoryChangesTheRoot()
        {
            string other = Path.Combine(root, "other");
            string output;
            // On Unix the path starts with /, yet FindFlag finds no flag for it, so it reaches the
            // command as an unnamed parameter.
            Assert.Equal(0, Run(out output, "sta", other));
            Assert.Equal("BREWMP_TOOLSETS_ALL has been set to " + other + "\n", output);
            // The second run sees the new root because SetToolsetsAllDirectory also sets the
            // process value, which lasts across runs in this process.
            Assert.Equal(other, Run("gta"));
        }

        [Fact]
        public void GetToolsetsListsEveryToolset()
        {
            string output;
            Assert.Equal(0, Run(out output, "GetToolsets"));
            Assert.Equal("SDK_1.0\nSDK_2.0\n", output);
        }

        [Fact]
        public void GetCurrentPrintsTheCurrentToolset()
        {
            string output;
            Assert.Equal(0, Run(out output, "GetCurrent"));
            Assert.Equal("SDK_1.0\n", output);
        }

        [Fact]
        public void IsCurrentTellsWhetherTheToolsetIsCurrent()
        {
            Assert.Equal("True\n", Run("IsCurrent", "SDK_1.0"));
            Assert.Equal("False\n", Run("ic", "SDK_2.0"));
        }

        [Fact]
        public void SetCurrentMovesTheMarkAndReportsWithVerbose()
        {
            string output;
            // /V is the slash form in upper case, and FindFlag accepts both. The verbose report is
            // what puts SDK_2.0 into the output.
            Assert.Equal(0, Run(out output, "SetCurrent", "SDK_2.0", "/V"));
            Assert.Contains("SDK_2.0", output);
            Assert.Equal("SDK_2.0\n", Run("GetCurrent"));
            Assert.Equal("False\n", Run("IsCurrent", "SDK_1.0"));
        }

        [Fact]
        public void GetToolsetDirectoryPrintsTheCurrentToolsetsFolder()
        {
            string output;
            Assert.Equal(0, Run(out output, "GetToolsetDirectory"));
            Assert.Equal(sdkDirectory + "\n", output);
        }

        [Fact]
        public void GetComponentsListsOptionalThenDefaultComponents()
        {
            string output;
            Assert.Equal(0, Run(out output, "GetComponents"));
            // Optional components come before default ones, and the header marks SDK_1.0 as
            // current because the store does.
            Assert.Equal("Components for toolset SDK_1.0 (current):\n\nOptional Components:\n\nDocs\nUser Guide\n\n\nDefault Components:\n\nSimulator\n", output);
            Assert.Equal(0, Run(out output, "gco", "SDK_2.0"));
            Assert.StartsWith("Components for toolset SDK_2.0:\n", output);
            Assert.EndsWith("Default Components:\n\nCompiler\n", output);
        }

        [Fact]
        public void InstallComponentExtractsThePackage()
        {
            Assert.Equal(0, Run(out _, "InstallComponent", "Docs"));
            Assert.True(File.Exists(Path.Combine(sdkDirectory, "Docs", "readme.txt")));
            // An installed component is padded and marked; User Guide, with no folder, is not.
            Assert.Contains("Docs       (installed)\nUser Guide\n", Run("GetComponents"));
        }

        [Fact]
        public void RemoveComponentDeletesTheComponentNamedByAllWords()
        {
            // The folder is created so the component counts as installed. The two words arrive as
            // separate unnamed parameters, and the command must take them together.
            Directory.CreateDirectory(Path.Combine(sdkDirectory, "User Guide"));
            Assert.Equal(0, Run(out _, "RemoveComponent", "User", "Guide"));
            Assert.False(Directory.Exists(Path.Combine(sdkDirectory, "User Guide")));
        }

        [Fact]
        public void DisableLeavesNoToolsetCurrent()
        {
            Assert.Equal(0, Run(out _, "Disable"));
            string output;
            Assert.Equal(1, Run(out output, "GetCurrent"));
            Assert.Equal("Did not find a current toolset.\n", output);
        }

        [Fact]
        public void RemoveDeletesTheToolsetAndItsFolder()
        {
            Assert.Equal(0, Run(out _, "Remove", "SDK_1.0"));
            Assert.False(Directory.Exists(sdkDirectory));
            Assert.Equal("SDK_2.0\n", Run("GetToolsets"));
        }

        [Fact]
        public void RemoveAllDeletesEveryToolsetButLeavesTheLauncher()
        {
            // A listener that throws stands for a deletion that fails partway.
            GenericStaticMessageEventHandler failing = delegate (GenericMessageEventArgs e) { throw new IOException("Disk error."); };
            // The first Report in RemoveToolsets announces the deletion of the SDK_1.0 folder
            // before deleting it. This listener therefore stops the run with nothing deleted and
            // the store unsaved.
            ToolsetManager.MessageAvailable += failing;
            try
            {
                string output;
                Assert.Equal(-1, Run(out output, "RemoveAll"));
                Assert.Equal("Unable to remove all toolsets.\nDisk error.\n", output);
            }
            finally
            {
                // Removed in finally so later runs here and in other tests are not stopped by it.
                ToolsetManager.MessageAvailable -= failing;
            }
            Assert.Equal(0, Run(out _, "RemoveAll"));
            Assert.False(Directory.Exists(sdkDirectory));
            Assert.False(Directory.Exists(Path.Combine(root, "SDK_2.0")));
            Assert.True(Directory.Exists(launcherDirectory));
            Assert.Equal("", Run("GetToolsets"));
        }

        [Fact]
        public void AreAnyToolsRunningNamesTheRunningTools()
        {
            // Nothing of the toolsets runs yet, so the answer is no even with verbose output.
            Assert.Equal("no\n", Run("AreAnyToolsRunning", "-verbose"));
            string name;
            using (Process tool = StartTool(out name))
            {
                try
                {
                    Assert.Equal(name + " is running.\n", Run("atr", "-v"));
                }
                finally
                {
                    // Killed even when the assertion fails; the using block then disposes the
                    // Process object.
                    tool.Kill();
                }
            }
        }

        [Fact]
        public void HelpDescribesEveryCommandOrTheOneNamed()
        {
            string output;
            // No arguments at all counts as a help request and prints every command.
            Assert.Equal(0, Run(out output));
            Assert.Contains("RemoveAll\n  Removes all toolsets and their components.\n  -Verbose, -v: Outputs detailed messages during execution.\n  -Silent, -s: Uninstall silently.\n", output);
            Assert.Contains("AreAnyToolsRunning\n  Alias: atr\n", output);
            // GT matches the alias gt case-insensitively. The expected text also requires
            // GetToolsets to declare no notes, flags or named parameters, since PrintHelp would
            // print them.
            Assert.Equal("GetToolsets\n  Alias: gt\n  Returns a list of installed Toolset.\n", Run("help", "GT"));
        }

        [Fact]
        public void ToFileWritesTheResultForScripts()
        {
            // tofile has no leading dash or slash, so the engine passes it on as an unnamed
            // parameter. The file is read under root because XDG_CONFIG_HOME points there.
            Assert.Equal(0, Run(out _, "GetCurrent", "tofile"));
            string written = File.ReadAllText(Path.Combine(root, "ToolsMgr", "ToolsMgr.txt"));
            Assert.Contains("Output:\"SDK_1.0\"\n\nError code:0", written.Replace("\r", ""));
        }

        [Fact]
        public void UnknownToolsetIdIsRefusedAndChangesNothing()
        {
            string output;
            Assert.Equal(1, Run(out output, "IsCurrent", "SDK_9"));
            // The first line is the message thrown by FindToolset, carrying the ID.
            Assert.Equal("There is no toolset with ID SDK_9.\nDid not find toolset with ID SDK_9\n", output);
            Assert.Equal(1, Run(out _, "SetCurrent", "SDK_9"));
            Assert.Equal(-1, Run(out _, "Remove", "SDK_9"));
            Assert.Equal("SDK_1.0\n", Run("GetCurrent"));
            Assert.Equal("SDK_1.0\nSDK_2.0\n", Run("GetToolsets"));
        }

        [Fact]
        public void RunningToolRefusesTheToolsetsChanges()
        {
            string name;
            using (Process tool = StartTool(out name))
            {
                try
                {
                    string output;
                    // Refused before anything is deleted, since RefuseWhileRunning runs first.
                    // With one tool running, the inner list is just its name.
                    Assert.Equal(-1, Run(out output, "Remove", "SDK_1.0"));
                    Assert.EndsWith("-\t" + name + "\n", output);
                    Assert.True(Directory.Exists(sdkDirectory));
                    // MakeCurrent checks the toolset that is current now, SDK_1.0, whose tool is
                    // running.
                    Assert.Equal(1, Run(out output, "SetCurrent", "SDK_2.0"));
                    Assert.EndsWith("\t" + name + "\n", output);
                    Assert.Equal(-1, Run(out _, "Disable"));
                    // RemoveAll covers SDK_1.0 too, so it is refused as a whole.
                    Assert.Equal(-1, Run(out _, "RemoveAll"));
                    Assert.True(File.Exists(Path.Combine(launcherDirectory, "error.log")));
                    Assert.Equal("SDK_1.0\nSDK_2.0\n", Run("GetToolsets"));
                    // Only the toolsets being removed are checked, and SDK_2.0's folder holds no
                    // running tool.
                    Assert.Equal(0, Run(out _, "Remove", "SDK_2.0"));
                }
                finally
                {
                    tool.Kill();
                }
            }
        }

        [Fact]
        public void UnsetRootIsReportedWithTheStoreFile()
        {
            // With no machine-level value either, the root is unset, and LoadStore names the bare
            // Toolsets.xml in its error.
            Environment.SetEnvironmentVariable(RootVariable, null);
            string output;
            Assert.Equal(1, Run(out output, "GetToolsets"));
            Assert.Contains("Toolsets.xml", output);
            Assert.Equal(1, Run(out output, "gta"));
            Assert.Equal(1, Run(out output, "GetComponents"));
            Assert.EndsWith("No toolset specified and no default toolset found.\n", output);
        }

        [Fact]
        public void ToolsetWithoutDirectoryIsReported()
        {
            // The toolset has no Directory attribute, so its DirectoryPath is empty.
            WriteStore("<Toolset Name=\"SDK_3.0\" Current=\"true\" />");
            string output;
            Assert.Equal(1, Run(out output, "GetToolsetDirectory"));
            Assert.Equal("No associated directory.  Corrupt XML?\n", output);
        }

        [Fact]
        public void UnknownCommandIsNamed()
        {
            string output;
            Assert.Equal(-1, Run(out output, "Frobnicate"));
            Assert.Contains("\"Frobnicate\"", output);
        }
    }
}
