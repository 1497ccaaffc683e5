/*
 * Collects a command's result lines in memory and writes them to ToolsMgr.txt in a ToolsMgr folder
 * under the user's application data. The constructor opens the file, overwriting any earlier one,
 * and writes a time stamp line. WriteOneLine and Write append comma-separated entries,
 * WriteErrorCode closes the quoted block and adds the code, and Close writes the text and releases
 * the file, so callers use them in that order.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ToolsMgr
{
    class FileWriter
    {
        //file names and path are hardcoded.
        string fileToWrite;
        string pathToWrite;
        string TextToWrite;
        string fullPath;
        TextWriter tw;
        
        public FileWriter()
        {
            fileToWrite = "ToolsMgr.txt"; 
            TextToWrite = ""; //empty string
            GetPathToWrite();
            tw = new StreamWriter(fullPath); //hardcoded path
            tw.WriteLine("Time stamp:{0}", System.DateTime.Now);//add time
            WriteTextStart();
        }
        private void GetPathToWrite()
        {
            pathToWrite = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)
                + "\\ToolsMgr";
            fullPath = System.IO.Path.Combine(pathToWrite, fileToWrite);
            try
            {
                if (!Directory.Exists(pathToWrite))
                    Directory.CreateDirectory(pathToWrite);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message); //do not stop writing 
            }
        }

        private void WriteTextStart()
        {
            TextToWrite += "Output:\"";
        }
        /// <summary>
        /// TextToWrite always holds at least Output:" here, so the last character exists; entries a
        /// and b end up as Output:"a,b".
        /// </summary>
        private void WriteTextEnd()
        {
            //remove the last comma before closing "
            if (TextToWrite[TextToWrite.Length - 1].Equals(','))
                TextToWrite = TextToWrite.Remove(TextToWrite.Length - 1, 1);
            TextToWrite += "\"" + Environment.NewLine;
        }

        public void WriteOneLine(String text)
        {
            TextToWrite += text+","; //add commas to text
        }

        public void WriteErrorCode(Int32 code)
        {
            WriteTextEnd();
            // The newline added by the end step and this \n together put Error code:N after a
            // blank line.
            TextToWrite += "\nError code:" + code.ToString(); 
        }


        // Format the text before writing
        public void Write(String formatStr, String text)
        {
            TextToWrite += String.Format(formatStr, text)+",";
        }

        //close writer and flush all
        public void Close()
        {
            tw.WriteLine(TextToWrite);
            tw.Close();
        }
    }//class FileWriter
}
