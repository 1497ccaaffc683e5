using System.IO;
using System.IO.Compression;

namespace ToolsetManagement.Core
{
    /// <summary>
    /// A component of a toolset. Its package is Packages\Name.zip in the toolset's directory, and it
    /// is installed into the folder Name beside that.
    /// </summary>
    public class ToolsetComponent
    {
        private readonly string toolsetDirectory;

        internal ToolsetComponent(string name, string toolsetDirectory)
        {
            Name = name;
            this.toolsetDirectory = toolsetDirectory;
        }

        public string Name { get; }

        public bool IsInstalled
        {
            get { return Directory.Exists(InstallDirectory); }
        }

        private string InstallDirectory
        {
            get { return Path.Combine(toolsetDirectory, Name); }
        }

        public void Install()
        {
            ZipFile.ExtractToDirectory(Path.Combine(toolsetDirectory, "Packages", Name + ".zip"), InstallDirectory);
        }

        public void UnInstall()
        {
            Directory.Delete(InstallDirectory, true);
        }
    }
}
