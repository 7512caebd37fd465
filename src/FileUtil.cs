/*
 * Whole-file text reads and writes, plus a log callback that writes to log.txt.
 */
using System.IO;
using UnityEngine;

public class FileUtil
{

    public static void Write(string content, string path)
    {
        // CreateText truncates any existing file.
        StreamWriter sw = File.CreateText(path);
        sw.Write(content);
        sw.Close();
    }
    public static string Load(string path)
    {
        return File.ReadAllText(path);
    }
    /// <summary>
    /// The first HandleLog call in a run recreates log.txt and later calls append; only Error
    /// entries include the stack trace. The path is relative to the working directory.
    /// </summary>
    static int logIndex = 0;
    public static void HandleLog(string logString, string stackTrace, LogType type)
    {
        string path = "log.txt";
        FileStream fs;
        if (File.Exists(path) && logIndex > 0)
        {
            fs = new FileStream(path, FileMode.Append);
        }
        else
        {
            fs = new FileStream(path, FileMode.Create);
        }
        StreamWriter sw = new StreamWriter(fs);
        string trace = type == LogType.Error ? "stackTrace =\n" + stackTrace + "\n " : string.Empty;
        sw.Write("{" + type + "} " + logString + "\n" + trace);
        sw.Flush();
        sw.Close();
        fs.Close();
        logIndex++;
    }


}
