/*
 * Installs one component of the current toolset by name and requires the Administrator role. Each
 * toolset flagged current is searched, its optional components first and then its default ones,
 * and the first name that matches exactly, case included, is installed. Output goes to the console
 * or, when three unnamed parameters arrive, to ToolsMgr.txt. The exit code is 0 after an install
 * and 1 when nothing matched or an exception was caught.
 */
using System;
using System.Collections.Generic;
using CLI.Core;
using ToolsetManagement.Core;
using System.Security.Principal;

namespace ToolsMgr
{
    class InstallComponentCommand : CLICommand
    {
        static FileWriter fw;

        public override string Alias
        {
            get { return "ico"; }
        }

        public override string HelpSummary
        {
            get { return "Installs the specified component of the current toolset."; }
        }

        public override string Name
        {
            get { return "InstallComponent"; }
        }

        public override string Usage
        {
            get { return @"InstallComponent <Component name>"; }
        }

        public override CLIUnnamedParameter[] UnNamedParameters
        {
            get
            {
                List<CLIUnnamedParameter> result = new List<CLIUnnamedParameter>();
                // The second entry is a placeholder with an empty name, matching the optional
                // extra argument that selects file output.
                result.Add(new CLIUnnamedParameter("InstallComponent", "The name of the component to install."));
                result.Add(new CLIUnnamedParameter("", ""));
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

        

        public override int Execute(List<string> unnamedParameters, Dictionary<string, string> namedParameters, List<string> flags)
        {
            bool isFile= false; 
            // With three parameters the third only switches to file output; the component name is
            // still read from index 1.
            if (unnamedParameters.Count == 3)
            {
                isFile = true;
                fw = new FileWriter(); //writes result to file
            }

            String toolsetComponent = "";
            try
            {
                // Reading index 1 inside the try means a missing name raises an exception, which
                // the catch turns into exit code 1.
                toolsetComponent = unnamedParameters[1];
                Toolset[] toolsets = ToolsetManager.GetToolsets();
                foreach (Toolset toolset in toolsets)
                {
                    if (toolset.IsCurrent)
                    {
                        IEnumerable<ToolsetComponent> OptionalComponents = toolset.OptionalComponents;
                        foreach (ToolsetComponent component in OptionalComponents)
                        {
                            if (component.Name.Equals(toolsetComponent))
                            {
                                // A successful install writes no result line, so the file shows
                                // Output:"" followed by Error code:0.
                                component.Install();
                                if (isFile)
                                {
                                    fw.WriteErrorCode(0);
                                    fw.Close();
                                }
                                return 0;
                            }
                        }
                        IEnumerable<ToolsetComponent> DefaultComponents = toolset.DefaultComponents;
                        foreach (ToolsetComponent component in DefaultComponents)
                        {
                            if(component.Name.Equals(toolsetComponent))
                            {
                                component.Install();
                                if (isFile)
                                {
                                    fw.WriteErrorCode(0);
                                    fw.Close();
                                }
                                return 0;
                            }
                        }
                    }
                }
                // Reached when no current toolset holds a component with that exact name, and also
                // when no toolset is current.
                if (isFile)
                    fw.WriteOneLine("Unable to install " + toolsetComponent);
                    else
                Console.WriteLine("Unable to install {0}", toolsetComponent);
            }
            catch (Exception e)
            {
                // Whatever the exception, its message is followed by the same fixed line, and the
                // run ends with code 1 below.
                if (isFile)
                {
                    fw.WriteOneLine(e.Message);
                    fw.WriteOneLine("Did not find a current toolset.");
                }
                else
                {
                    Console.WriteLine(e.Message);
                    Console.WriteLine("Did not find a current toolset.");
                }
            }
            if (isFile)
            {
                fw.WriteErrorCode(1);
                fw.Close();
            }
            return 1;
        }
    }
}
