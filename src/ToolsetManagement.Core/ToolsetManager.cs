/*
 * Reads and rewrites the Toolsets.xml store under a root folder named by an environment variable.
 * Every public operation loads the file afresh and builds Toolset objects whose Element points
 * into that same XDocument. It edits those elements and saves the whole document back, so nothing
 * is cached between calls. Changes to current or removed toolsets are refused while any .exe under
 * their folders matches a running process name. Progress text goes out through MessageAvailable
 * synchronously, so a listener that throws stops the operation at that step.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Xml.Linq;

namespace ToolsetManagement.Core
{
    /// <summary>
    /// Reads and changes the toolsets listed in Toolsets.xml under the toolsets root.
    /// </summary>
    public static class ToolsetManager
    {
        private const string RootVariable = "BREWMP_TOOLSETS_ALL";
        private const string StoreFileName = "Toolsets.xml";

        /// <summary>
        /// Tells what an operation does, step by step.
        /// </summary>
        public static event GenericStaticMessageEventHandler MessageAvailable;

        /// <summary>
        /// The toolsets root: the machine-level variable, or the process's own where that is empty
        /// (always so off Windows, where no machine-level variables are kept).
        /// </summary>
        public static string ToolsetsAllDirectory
        {
            get
            {
                // The machine-level value wins over the process's own. An empty machine value
                // falls through to the process value, and null comes back when neither is set.
                string path = Environment.GetEnvironmentVariable(RootVariable, EnvironmentVariableTarget.Machine);
                if (String.IsNullOrEmpty(path))
                {
                    path = Environment.GetEnvironmentVariable(RootVariable);
                }
                return path;
            }
        }

        public static void SetToolsetsAllDirectory(string path)
        {
            Environment.SetEnvironmentVariable(RootVariable, path, EnvironmentVariableTarget.Machine);
            // Setting the process value too lets later reads in this same process see the new root
            // even where the machine-level value stays empty.
            Environment.SetEnvironmentVariable(RootVariable, path);
        }

        public static Toolset[] GetToolsets()
        {
            return ReadToolsets(LoadStore());
        }

        public static Toolset GetToolset(string id)
        {
            return FindToolset(GetToolsets(), id);
        }

        /// <summary>
        /// Reports each running tool of every toolset and returns whether any runs.
        /// </summary>
        public static bool AreAnyToolsRunning()
        {
            List<string> running = RunningTools(GetToolsets());
            foreach (string tool in running)
            {
                Report(tool + " is running.");
            }
            return running.Count > 0;
        }

        public static void MakeCurrent(string id)
        {
            XDocument store = LoadStore();
            Toolset[] toolsets = ReadToolsets(store);
            // The result is not needed; the call throws for an unknown id before anything is
            // checked or changed.
            FindToolset(toolsets, id);
            // The check covers the toolsets that are current now, not the one being made current.
            // With SDK_1.0 current and one of its tools running, making SDK_2.0 current is
            // refused.
            RefuseWhileRunning("change the current toolset", CurrentToolsets(toolsets));
            foreach (Toolset toolset in toolsets)
            {
                // A null value removes the attribute. Afterwards only the toolset whose Name
                // equals id, compared case-sensitively, carries Current="true".
                toolset.Element.SetAttributeValue("Current", toolset.Name == id ? "true" : null);
            }
            // The report comes before the save, so a throwing listener leaves the file as it was.
            Report("Making " + id + " the current toolset.");
            SaveStore(store);
        }

        public static void Disable()
        {
            XDocument store = LoadStore();
            // Several toolsets may be marked current, and all of them are cleared. With none
            // marked, the document is saved unchanged.
            List<Toolset> current = CurrentToolsets(ReadToolsets(store));
            RefuseWhileRunning("disable the current toolset", current);
            foreach (Toolset toolset in current)
            {
                Report("Disabling toolset " + toolset.Name + ".");
                toolset.Element.SetAttributeValue("Current", null);
            }
            SaveStore(store);
        }

        public static void Remove(string id)
        {
            XDocument store = LoadStore();
            Toolset toolset = FindToolset(ReadToolsets(store), id);
            RemoveToolsets(store, new Toolset[] { toolset }, "remove toolset " + id);
        }

        public static void RemoveAll()
        {
            XDocument store = LoadStore();
            RemoveToolsets(store, ReadToolsets(store), "remove all toolsets");
        }

        private static string StoreFile(string root)
        {
            return Path.Combine(root ?? "", StoreFileName);
        }

        private static XDocument LoadStore()
        {
            string root = ToolsetsAllDirectory;
            string file = StoreFile(root);
            try
            {
                if (String.IsNullOrEmpty(root))
                {
                    // Thrown inside the try so a missing root is wrapped like a failed load. With
                    // the variable unset, the message reads: Unable to read Toolsets.xml:
                    // BREWMP_TOOLSETS_ALL is not set.
                    throw new InvalidOperationException(RootVariable + " is not set.");
                }
                return XDocument.Load(file);
            }
            catch (Exception e)
            {
                ToolsetInstructionException error = new ToolsetInstructionException("Unable to read " + file + ": " + e.Message, e);
                error.Parameters["ToolsetsAllDirectory"] = root ?? "";
                error.Parameters["File"] = file;
                throw error;
            }
        }

        private static void SaveStore(XDocument store)
        {
            // The path is worked out again from the root at save time, not kept from the load.
            store.Save(StoreFile(ToolsetsAllDirectory));
        }

        private static Toolset[] ReadToolsets(XDocument store)
        {
            List<Toolset> toolsets = new List<Toolset>();
            // Only direct Toolset children of the root element count, and their file order is kept
            // in the array.
            foreach (XElement element in store.Root.Elements("Toolset"))
            {
                toolsets.Add(new Toolset(element));
            }
            return toolsets.ToArray();
        }

        private static Toolset FindToolset(Toolset[] toolsets, string id)
        {
            foreach (Toolset toolset in toolsets)
            {
                // Ordinal, case-sensitive match; the first toolset in file order with that name
                // wins.
                if (toolset.Name == id)
                {
                    return toolset;
                }
            }
            ToolsetInstructionException error = new ToolsetInstructionException("There is no toolset with ID " + id + ".");
            error.Parameters["ToolsetID"] = id;
            throw error;
        }

        private static List<Toolset> CurrentToolsets(Toolset[] toolsets)
        {
            List<Toolset> current = new List<Toolset>();
            foreach (Toolset toolset in toolsets)
            {
                if (toolset.IsCurrent)
                {
                    current.Add(toolset);
                }
            }
            return current;
        }

        /// <summary>
        /// Deletes the toolsets' folders and takes them out of the store; nothing else under the
        /// root is touched.
        /// </summary>
        private static void RemoveToolsets(XDocument store, IEnumerable<Toolset> toolsets, string action)
        {
            RefuseWhileRunning(action, toolsets);
            // Both callers pass an array built before this loop, so detaching elements from the
            // document does not disturb the enumeration.
            foreach (Toolset toolset in toolsets)
            {
                // A toolset whose folder is missing, or whose path is empty, is still taken out of
                // the store.
                if (Directory.Exists(toolset.DirectoryPath))
                {
                    Report("Deleting " + toolset.DirectoryPath + ".");
                    Directory.Delete(toolset.DirectoryPath, true);
                }
                Report("Removing toolset " + toolset.Name + ".");
                toolset.Element.Remove();
            }
            // The save comes last. If a deletion or a listener throws partway, folders already
            // deleted stay gone while the unsaved store still lists their toolsets.
            SaveStore(store);
        }

        /// <summary>
        /// Throws when any tool of the toolsets runs; the inner exception's message lists the
        /// running tools separated by ';'.
        /// </summary>
        private static void RefuseWhileRunning(string action, IEnumerable<Toolset> toolsets)
        {
            List<string> running = RunningTools(toolsets);
            if (running.Count > 0)
            {
                // With tools a and b running, the outer message reads "Unable to <action> while
                // its tools are running." and the inner one is a;b.
                throw new ToolsetInstructionException("Unable to " + action + " while its tools are running.",
                    new ApplicationException(String.Join(";", running)));
            }
        }

        /// <summary>
        /// A toolset's tools are the .exe files under its folder; one runs when a process has its
        /// file name without the extension.
        /// </summary>
        private static List<string> RunningTools(IEnumerable<Toolset> toolsets)
        {
            List<string> running = new List<string>();
            foreach (Toolset toolset in toolsets)
            {
                if (!Directory.Exists(toolset.DirectoryPath))
                {
                    continue;
                }
                foreach (string file in Directory.GetFiles(toolset.DirectoryPath, "*.exe", SearchOption.AllDirectories))
                {
                    string tool = Path.GetFileNameWithoutExtension(file);
                    // The Contains test keeps each name once and saves a second process lookup.
                    // For bin\tmx.exe the lookup is for processes named tmx.
                    if (!running.Contains(tool) && Process.GetProcessesByName(tool).Length > 0)
                    {
                        running.Add(tool);
                    }
                }
            }
            return running;
        }

        private static void Report(string message)
        {
            // Handlers run on the caller's thread before the operation goes on, and an exception
            // from one propagates out of the operation.
            if (MessageAvailable != null)
            {
                MessageAvailable(new GenericMessageEventArgs(message));
            }
        }
    }
}
