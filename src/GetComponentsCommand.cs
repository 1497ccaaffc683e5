/*
 * Lists the optional and then the default components of a toolset, marking the installed ones,
 * either on the console or through FileWriter into ToolsMgr.txt. The toolset is the ID given as an
 * unnamed parameter or, failing that, the one flagged current. A trailing "tofile" argument,
 * matched without regard to case, selects file output and shifts where the ID is read. Names in
 * each list are padded to that list's longest name so the "(installed)" markers line up. The exit
 * code is 0 when both lists are shown and 1 for any failure.
 */
using System;
using System.Collections.Generic;
using CLI.Core;
using ToolsetManagement.Core;

namespace ToolsMgr
{
    class GetComponentsCommand : CLICommand
    {
        /// <summary>
        /// Shared by every instance of the command and replaced on each file-mode run; it is used
        /// only when toFile is true.
        /// </summary>
        static FileWriter fw;

        public override string Alias
        {
            get { return "gco"; }
        }

        public override string Notes
        {
            get { return "If no toolset is specified, the current toolset will be used."; }
        }

        public override string HelpSummary
        {
            get { return "Displays all of the components of the specified toolset including installation status."; }
        }

        public override string Name
        {
            get { return "GetComponents"; }
        }

        public override string Usage
        {
            get { return @"GetComponents [Toolset ID]"; }
        }

        public override CLIUnnamedParameter[] UnNamedParameters
        {
            get
            {
                List<CLIUnnamedParameter> result = new List<CLIUnnamedParameter>();
                // Two placeholder entries with empty names; Execute works out the meaning of each
                // argument from the count and the last value.
                result.Add(new CLIUnnamedParameter("", ""));
                result.Add(new CLIUnnamedParameter("", ""));
                return result.ToArray();
            }
        }

        public override int Execute(List<string> unnamedParameters, Dictionary<string, string> namedParameters, List<string> flags)
        {
            String toolsetID = "";
            String isCurrentString = ":";
            // The last unnamed parameter is compared after lowering, so "ToFile" also counts. For
            // example, (first, "T1", "tofile") gives toFile true and a Count of 3, so "T1" is
            // taken as the ID.
            bool toFile = String.Equals((unnamedParameters[unnamedParameters.Count - 1]).ToLower(), "tofile");
            bool isToolsetIdGiven = false;
            // A Count of 2 without tofile, or 3 with it, means an ID was supplied; (first) alone
            // or (first, "tofile") falls back to the current toolset.
            if (toFile == false && unnamedParameters.Count == 2)
                isToolsetIdGiven = true; //toolset ID given
            if (toFile == true && unnamedParameters.Count == 3)
                isToolsetIdGiven = true; //toolset ID given
            if (toFile == true)
                fw = new FileWriter(); //writes result to file
            // With no ID given, the current toolset is looked up instead.
            if (!isToolsetIdGiven)
            {
                // A store that can't be read is reported, and the search below then finds none.
                ToolsetManagement.Core.Toolset[] toolsets = new ToolsetManagement.Core.Toolset[0];
                try
                {
                    toolsets = ToolsetManagement.Core.ToolsetManager.GetToolsets();
                }
                catch (Exception e)
                {
                    if (toFile == true)
                        fw.WriteOneLine(e.Message);
                    else
                        Console.WriteLine(e.Message);
                }
                // Only the first toolset flagged current is taken, and the suffix then reads "
                // (current):" instead of the plain colon kept for a given ID.
                foreach (ToolsetManagement.Core.Toolset toolset in toolsets)
                {
                    if (toolset.IsCurrent)
                    {
                        toolsetID = toolset.Name;
                        isCurrentString = " (current):";
                        break;
                    }
                }
                if (String.IsNullOrEmpty(toolsetID))
                {
                    if (toFile == true)
                    {
                        fw.WriteOneLine("No toolset specified and no default toolset found.");
                        fw.WriteErrorCode(1);
                        fw.Close();
                    }
                    else
                        Console.WriteLine("No toolset specified and no default toolset found.");
                    return 1;
                }
            }
            else if (toFile == true) //to file has an extra argument
            {
                // The ID sits just before the trailing tofile argument.
                toolsetID = unnamedParameters[unnamedParameters.Count - 2];
            }
            else
                toolsetID = unnamedParameters[unnamedParameters.Count - 1];

            //************************ Finally. Actual work begins ************************

            Toolset tset = null;
			try
            {
                // If this lookup throws, tset stays null and the code after the catch reports the
                // ID as not found.
                tset = ToolsetManager.GetToolset(toolsetID);
                IEnumerable<ToolsetComponent> OptionalComponents = tset.OptionalComponents;
                if (toFile == true)
                    fw.WriteOneLine("Components for toolset " + toolsetID + isCurrentString);
				else
                Console.WriteLine("Components for toolset {0}{1}", toolsetID, isCurrentString);

				
				// The width is the longest optional component name; with names "ab" and "abcde" it
				// is 5, so "ab" prints as "ab   " before " (installed)".
				Int32 maxLength = 0;
				foreach(ToolsetComponent component in OptionalComponents) 
				{
					maxLength = Math.Max(maxLength,component.Name.Length);
				}

                if (toFile == true)
                {
                    fw.WriteOneLine(" ");
                    fw.WriteOneLine("Optional Components:");
                    fw.WriteOneLine(" ");
                }
                else
                Console.WriteLine("\nOptional Components:\n");
				foreach(ToolsetComponent component in OptionalComponents) 
				{
					if (component.IsInstalled == true) 
					{

                        if (toFile == true)
                        {
                            // In file mode this entry also ends with \n, so an installed optional
                            // component is followed by a line break inside the quoted output; the
                            // default list below has no such break.
                            String formatStr = "{0,-" + maxLength.ToString() + "} (installed)\n";
                            fw.Write(formatStr, component.Name);
                        }
                        else
                        {
                            String formatStr = "{0,-" + maxLength.ToString() + "} (installed)";
                            Console.WriteLine(formatStr, component.Name);
                        }
					} 
					else 
					{
                        // Components that are not installed are written unpadded and without a
                        // marker.
                        if (toFile == true)
                        {
                            fw.WriteOneLine(component.Name);
                        }
                        else
                        	Console.WriteLine(component.Name);
					}

				}
                IEnumerable<ToolsetComponent> DefaultComponents = tset.DefaultComponents;

                // The width is recomputed so the default list aligns on its own longest name, not
                // on the optional list's.
                maxLength = 0;
                foreach (ToolsetComponent component in DefaultComponents)
                {
                    maxLength = Math.Max(maxLength, component.Name.Length);
                }

                if (toFile == true)
                {
                    fw.WriteOneLine(" ");
                    fw.WriteOneLine(" ");
                    fw.WriteOneLine("Default Components:");
                    fw.WriteOneLine(" ");
                }
                else
                Console.WriteLine("\n\nDefault Components:\n");
               
                foreach (ToolsetComponent component in DefaultComponents)
                {
                    if (component.IsInstalled == true)
                    {
                        if (toFile == true)
                        {
                            String formatStr = "{0,-" + maxLength.ToString() + "} (installed)";
                            fw.Write(formatStr, component.Name);
                        }
                        else
                        {
                            String formatStr = "{0,-" + maxLength.ToString() + "} (installed)";
                            Console.WriteLine(formatStr, component.Name);
                        }
                    }
                    else
                    {
                        if (toFile == true)
                        {
                            fw.WriteOneLine(component.Name);
                        }
                        else
                        Console.WriteLine(component.Name);
                    }

                }

                // Reaching here means both lists were produced; in file mode code 0 ends the block
                // before the file is closed.
                if (toFile == true)
                {
                    fw.WriteErrorCode(0);
                    fw.Close();
                }
                return 0;

			}
			catch(Exception e)
			{
                // A failure while listing leaves the entries already produced in place; only the
                // exception message is added.
                if (toFile == true)
                    fw.WriteOneLine(e.Message);
                else
				Console.WriteLine(e.Message);
			}	

            // A toolset that was found but failed while listing is not reported as missing.
            if (toFile == true)
            {
                if (tset == null)
                    fw.WriteOneLine("Did not find toolset with ID " + toolsetID);
                fw.WriteErrorCode(1);
                fw.Close();
            }
            else if (tset == null)
                Console.WriteLine("Did not find toolset with ID {0}", toolsetID);
		
		// Every path that falls out of the try, a toolset that was not found included, ends with
		// exit code 1.
		return 1;
        }
    }
}
