/*
 * Writes timestamped lines to a log file when enabled and formats arrays for log messages. Each
 * Write opens the file, appends one line and closes it, so no handle is held between calls.
 */
using System;
using System.Linq;
using System.IO;

namespace velroNix
{
/// <summary>
/// Summary description for Logger
/// </summary>
public class Logger
{
    private string mLogFile;
    private bool mLogging;
    
    public Logger(string aFile, bool aLogging)
    {
        mLogFile = aFile;
        mLogging = aLogging;
    }

    /// <summary>
    /// Creates the file on first write. Each line holds DateTime.Now in the current culture, four
    /// spaces, the message and a newline.
    /// </summary>
    public void Write(string aMsg)
    {
        if(mLogging)
        {
            FileStream fs = null;
            StreamWriter sw = null;
            try
            {
                if(!File.Exists(mLogFile))
                    fs = File.Create(mLogFile);
                else
                    fs = new FileStream(mLogFile, FileMode.Append, FileAccess.Write);

                sw = new StreamWriter(fs);
                sw.Write(DateTime.Now.ToString());
                sw.Write("    ");
                sw.Write(aMsg);
                sw.Write(sw.NewLine);
            }
            finally
            {
                if(sw != null)
                    sw.Close();
                if(fs != null)
                    fs.Close();
            }
        }
    }
    
    /// <summary>
    /// Writes the runtime type name, then the elements with no separator, e.g.
    /// "velroNix.UserDirectoryService+User[]{...}". A null array gives "null".
    /// </summary>
    public string ArrayToString(object[] array)
    {
        if(array == null)
	        return "null";
        else
        {
	        String s = array.GetType().ToString() + "{";
            foreach(object o in array)
                s = s + o.ToString();
            s = s + "}";
	        return s;
        }
    }

    /// <summary>
    /// For example, {1, 2, 3} gives "int[] {123}".
    /// </summary>
    public string ArrayToString(int[] array)
    {
        if(array == null)
	        return "null";
        else
        {
	        String s = "int[] {";
            foreach(int o in array)
                s = s + o.ToString();
            s = s + "}";
	        return s;
        }
    }

}
}
