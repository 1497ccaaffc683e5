using System;
using System.Collections.Generic;

namespace ToolsetManagement.Core
{
    /// <summary>
    /// Thrown when a toolset operation can't be carried out; Parameters holds the values it concerned.
    /// </summary>
    public class ToolsetInstructionException : ApplicationException
    {
        public ToolsetInstructionException(string message)
            : this(message, null)
        {
        }

        public ToolsetInstructionException(string message, Exception innerException)
            : base(message, innerException)
        {
            Parameters = new Dictionary<string, string>();
        }

        public Dictionary<string, string> Parameters { get; }
    }
}
