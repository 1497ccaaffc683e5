using System.Collections.Generic;
using System.Xml.Linq;

namespace ToolsetManagement.Core
{
    /// <summary>
    /// One Toolset element of Toolsets.xml, read when the store is loaded.
    /// </summary>
    public class Toolset
    {
        internal Toolset(XElement element)
        {
            Element = element;
            Name = (string)element.Attribute("Name");
            DirectoryPath = (string)element.Attribute("Directory") ?? "";
            IsCurrent = (string)element.Attribute("Current") == "true";
            List<ToolsetComponent> defaultComponents = new List<ToolsetComponent>();
            List<ToolsetComponent> optionalComponents = new List<ToolsetComponent>();
            foreach (XElement component in element.Elements("Component"))
            {
                ToolsetComponent read = new ToolsetComponent((string)component.Attribute("Name"), DirectoryPath);
                if ((string)component.Attribute("Default") == "true")
                {
                    defaultComponents.Add(read);
                }
                else
                {
                    optionalComponents.Add(read);
                }
            }
            DefaultComponents = defaultComponents;
            OptionalComponents = optionalComponents;
        }

        /// <summary>
        /// The ID of the toolset.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The folder the toolset is installed in; empty when the store names none.
        /// </summary>
        public string DirectoryPath { get; }

        public bool IsCurrent { get; }

        public IEnumerable<ToolsetComponent> DefaultComponents { get; }

        public IEnumerable<ToolsetComponent> OptionalComponents { get; }

        /// <summary>
        /// The element this toolset was read from, which ToolsetManager changes and saves.
        /// </summary>
        internal XElement Element { get; }
    }
}
