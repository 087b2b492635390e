/*
 * Captures the messages Unity reports through the threaded log callback. It keeps their text in a
 * static in-memory buffer and appends each entry to a per-session timestamped file in the
 * persistent data folder. Awake creates the builders before registering the callback, and
 * AddTextToFile skips writing while the stream is still null; Start then prunes older files.
 * Buffer and stream writes share one static lock with DebugLog and OnDestroy. GetDebugFilesText
 * combines earlier files on disk with the in-memory log of this session.
 */
using System;
using System.IO;
using System.Text;
using UnityEngine;
using System.Collections.Generic;

public class DebugLogWriter : MonoBehaviour
{
    /// <summary>
    /// Number of debuglog files kept after pruning; with 5 on disk the delete loop runs for i = 5
    /// and 4, removing the two oldest.
    /// </summary>
    const int LogFilesCount = 3;

    /// <summary>
    /// Static so the static DebugLog getter can read it; holds every formatted entry of the session
    /// and is reassigned in each Awake.
    /// </summary>
    private static StringBuilder _debugLogBuilder;
    private static StringBuilder _errorLogBuilder;
    private static readonly object _logLock = new object();

    private string _lastMessage;
    private bool showGUIMessage = false;

    private FileStream _logFileStream;

    public static string DebugLog
    {
        get{ 
            // Taken under the lock so the snapshot is never read while a worker thread is
            // appending.
            lock (_logLock) return _debugLogBuilder.ToString();
        } 
    }

    private void Awake()
    {
        // Keeps the writer alive across scene loads, so the callback and the file stay open for
        // the whole session.
        DontDestroyOnLoad(this);

        _debugLogBuilder = new StringBuilder();
        _errorLogBuilder = new StringBuilder();

        // The threaded callback can fire from worker threads; the builder and the stream are used
        // under _logLock.
        Application.RegisterLogCallbackThreaded(LogHandler);

        var dateNow = System.DateTime.Now;
        // Date parts are unpadded (month 3 gives "3"), so names do not sort in time order; pruning
        // sorts by last write time instead.
        var fileName = String.Format("debuglog.{0}.{1}.{2}.{3}.{4}.{5}.log", 
            dateNow.Year.ToString(), 
            dateNow.Month.ToString(),
            dateNow.Day.ToString(),
            dateNow.Hour.ToString(),
            dateNow.Minute.ToString(),
            dateNow.Second.ToString());

        var path = System.IO.Path.Combine(Application.persistentDataPath, fileName);

        // File.Create truncates any existing file of the same name.
        _logFileStream = File.Create(path);
    }

    private void Start()
    { 
        // Runs after Awake has created this session's file, so the current file counts as one of
        // the three kept.
        RemoveUnnecessaryLogs();
    }

    private void OnDestroy()
    {
        // Unregistered before the stream closes, so no later callback writes to a closed stream.
        Application.RegisterLogCallbackThreaded(null);
        lock (_logLock) if (_logFileStream != null) {
            _logFileStream.Flush();
            _logFileStream.Close();
        }
    }

    private void LogHandler(string condition, string stackTrace, LogType type)
    {
        // Entry layout: seconds since startup, log type, message, then the stack trace on its own
        // line.
        string message = String.Format("{0} ({1}) ({2})\n{3}\n",
            new object[] { Time.realtimeSinceStartup.ToString(), type, 
                condition, stackTrace });
        
        lock (_logLock) {
            _lastMessage = message;
            _debugLogBuilder.Append(message);
        
            AddTextToFile(message);
        }
    }

    private void AddTextToFile(string text)
    {
        if (_logFileStream == null) {
            return;
        }

        // The BOM flag only affects GetPreamble; GetBytes returns plain UTF-8 bytes without a byte
        // order mark.
        var encoding = new System.Text.UTF8Encoding(true);
        var encodedText = encoding.GetBytes(text);
        _logFileStream.Write(encodedText, 0, encodedText.Length);
        // Flushing after every entry keeps the file complete up to the last message if the process
        // ends abruptly.
        _logFileStream.Flush();
    }

    private void RemoveUnnecessaryLogs()
    {   
        try {
            var debugLogFiles = GetDebugLogFiles("*debuglog.*");
            int debugloop = 0;
        
            // Deletes the first (count - 3) entries, oldest first. All .zip files in the folder are
            // deleted too.
            for (int i = debugLogFiles.Length; i > LogFilesCount; i--) {
                File.Delete(debugLogFiles[debugloop]);
                debugloop++;
            }
        
            var debugLogArchiveFiles = GetDebugLogFiles("*.zip");
            foreach (string archiveFile in debugLogArchiveFiles) {
                File.Delete(archiveFile);
            }
        } catch (Exception e) {
            // Logged and then rethrown, so the exception still propagates out of Start.
            GameLogger.LogError("Exception during RemoveUnnecessaryLogs. Message: " + e.Message);
            throw;
        }
    }

    private static string[] GetDebugLogFiles(string searchPattern)
    {
        var debugLogFiles = Directory.GetFiles(Application.persistentDataPath, searchPattern);
        // Oldest first by last write, so the open current file (written last) comes last.
        Array.Sort(debugLogFiles, (a, b) => File.GetLastWriteTimeUtc(a).CompareTo(File.GetLastWriteTimeUtc(b)));
        return debugLogFiles;
    }
    
    /// <summary>
    /// Unlike the private overload, returns paths unsorted, in the order Directory.GetFiles yields
    /// them.
    /// </summary>
    public static string[] GetDebugLogFiles()
    {
        return Directory.GetFiles(Application.persistentDataPath, "*debuglog.*");
    }
    
    public static Dictionary<string, string> GetDebugFilesText(){
        Dictionary<string,string> logFiles = new Dictionary<string, string>();
        string[] paths = GetDebugLogFiles("*debuglog.*");
        // Skips the last path, the open current file, and adds the in-memory log as "current.log"
        // instead.
        if (paths.Length > 1){ 
            // With only one file on disk, just the in-memory log is returned.
            for (int i=0; i < paths.Length -1 ; ++i){
                string file = File.ReadAllText(paths[i]);
                // Key is the path from "debuglog" onward, e.g. a path ending in "/debuglog.A.log"
                // gives "debuglog.A.log".
                string pathFriendlyName = paths[i].Substring(paths[i].IndexOf("debuglog"));
                logFiles.Add(pathFriendlyName,file);
            }
        }
        logFiles.Add("current.log",DebugLog);
        return logFiles;
    }
}
