/*
 * Carries one text message to handlers of a static event; the handler type takes these arguments
 * alone, with no sender.
 */
using System;

namespace ToolsetManagement.Core
{
    public delegate void GenericStaticMessageEventHandler(GenericMessageEventArgs e);

    public class GenericMessageEventArgs : EventArgs
    {
        public GenericMessageEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; }
    }
}
