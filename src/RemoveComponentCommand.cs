/*
 * Uninstalls one named component from the toolset marked current, looking first among its optional
 * components and then among its default ones. The name is rebuilt from the command words after an
 * optional trailing tofile word is taken off to switch output to a FileWriter. Exit code 0 means a
 * component was uninstalled; 1 covers a bad usage, no matching name, and any exception while
 * listing toolsets or uninstalling. In file mode each outcome writes its exit code and closes the
 * writer before returning.
 */
using System;
using System.Security.Principal;
using CLI.Core;
using ToolsetManagement.Core;

namespace ToolsMgr
{
    class RemoveComponentCommand : CLICommand
    {
                #region Overrides
        public override string Alias
        {
            get
            {
                return "rco";
            }
        }

        public override string HelpSummary
        {
            get
            {
                 return "Removes the specified component of the current toolset.";
            }
        }

        public override string Name
        {
            get
            {
                return "RemoveComponent";
            }
        }

        public override string Usage
        {
            get
            {
                return "RemoveComponent <Component name>";
            }
        }

        public override CLI.Core.CLIUnnamedParameter[] UnNamedParameters
        {
            get
            {
                System.Collections.Generic.List<CLI.Core.CLIUnnamedParameter> para = new System.Collections.Generic.List<CLIUnnamedParameter>();
                para.Add(new CLIUnnamedParameter("RemoveComponent", "The name of the component to remove."));
                para.Add(new CLIUnnamedParameter("tofile", "An optional parameter, if specified, output is redirected to a file."));
                
                return para.ToArray();
            }
        }
        public override WindowsBuiltInRole RequiredExecutionLevel
        {
            get { return WindowsBuiltInRole.Administrator; }
        }
        #endregion
      
      /// <summary>
      /// Static, so it is shared by all instances and replaced on each file-mode run.
      /// </summary>
      private static FileWriter fw;

        public override int Execute(System.Collections.Generic.List<string> unnamedParameters, System.Collections.Generic.Dictionary<string, string> namedParameters, System.Collections.Generic.List<string> flags)
        {
            bool tofile = false;
            // The list must hold at least one word, as the last one is read before any check.
            string lastparam = unnamedParameters[unnamedParameters.Count - 1];
            // The check ignores case, so ToFile also counts; removing the word keeps it out of the
            // joined name, e.g. the words x, My, Tool, TOFILE give file output and the name My
            // Tool.
            if (lastparam.ToLower().Equals("tofile"))
            {
                unnamedParameters.RemoveAt(unnamedParameters.Count - 1);
                tofile = true;
                fw = new FileWriter();
            }       
            
             //Special logic to support names with spaces...
            string removeComponent = "";
            // Words from index 1 onward are joined with single spaces, so an unquoted name such as
            // "My Tool" still matches. With no words the trailing-space trim throws, and the command
            // stops with the usage and exit code 1.
            try
            {
                for (int x = 1; x < unnamedParameters.Count; x++)
                {
                    removeComponent += unnamedParameters[x] + " ";
                }
                removeComponent = removeComponent.Remove(removeComponent.Length - 1);
            }
            catch(Exception){
                if (tofile)
                {
                    fw.WriteOneLine("Usage: " + Usage);
                    fw.WriteErrorCode(1);
                    fw.Close();
                }
                else
                    System.Console.WriteLine("Usage: {0}", Usage);
                return 1;
            }

            
            try
            {
                // Every toolset is scanned and each one marked current is searched; the first
                // exact, case-sensitive name match is uninstalled and ends the command, so later
                // matches are left alone.
                Toolset[] toolsets = ToolsetManagement.Core.ToolsetManager.GetToolsets();
                foreach (Toolset toolset in toolsets)
                {
                    if (toolset.IsCurrent)
                    {
                        // Optional components are searched before default ones, so a name present
                        // in both lists only uninstalls the optional one.
                        foreach (ToolsetComponent component in toolset.OptionalComponents)
                        {
                            if (component.Name.Equals(removeComponent))
                            {
                                component.UnInstall();
                                if (tofile)
                                {
                                    fw.WriteErrorCode(0);
                                    fw.Close();
                                }
                                return 0;
                            }
                        }

                        foreach (ToolsetComponent component in toolset.DefaultComponents)
                        {
                            if (component.Name.Equals(removeComponent))
                            {
                                component.UnInstall();
                                if (tofile)
                                {
                                    fw.WriteErrorCode(0);
                                    fw.Close();
                                }
                                return 0;
                            }
                        }
                    }
                }

                // Reached when no current toolset holds the name, including when none is marked
                // current; exit code 1 is written below.
                if (tofile)
                    fw.WriteOneLine("Unable to uninstall "+removeComponent);
                else
                    System.Console.WriteLine("Unable to uninstall {0}", removeComponent);
            }
            catch (Exception e)
            {
                // Any exception from listing toolsets or from UnInstall lands here and prints its
                // message followed by the same fixed line, then falls through to exit code 1.
                if (tofile)
                {
                    fw.WriteOneLine(e.Message);
                    fw.WriteOneLine("Did not find a current toolset.");
                }
                else
                {
                    System.Console.WriteLine(e.Message);
                    System.Console.WriteLine("Did not find a current toolset.");
                }
            }
            if (tofile)
            {
                fw.WriteErrorCode(1);
                fw.Close();
            }
            return 1;
        }
    }
}
