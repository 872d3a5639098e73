// Stand-in for the SmartInspect log (not available here): writes one line a call to the file named in
// the file(...) part of Connections. The tcp() viewer can't be had here and is skipped.
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace Gurock.SmartInspect
{
    public static class SiAuto
    {
        public static SmartInspect Si { get; } = new SmartInspect();
    }

    public class SmartInspect
    {
        private readonly object fileLock = new object();
        private string connections;

        public string AppName { get; set; }

        public bool Enabled { get; set; }

        public string Connections
        {
            get { return connections; }
            set
            {
                connections = value;
                var file = Regex.Match(value ?? string.Empty, @"file\s*\(([^)]*)\)");
                var name = Regex.Match(file.Groups[1].Value, @"filename\s*=\s*""([^""]*)""");
                FileName = name.Success ? name.Groups[1].Value : null;
            }
        }

        internal string FileName { get; private set; }

        public Session AddSession(string name) => new Session(this, name);

        internal void Write(string session, string level, string message)
        {
            if (!Enabled || FileName == null)
            {
                return;
            }
            // Writes one plain tab-separated text line per call. SmartInspect's file protocol
            // writes binary log packets instead.
            var line = string.Join("\t", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"), AppName, session, level,
                message.Replace("\r", "").Replace("\n", " | "));
            lock (fileLock)
            {
                File.AppendAllText(FileName, line + Environment.NewLine);
            }
        }
    }

    public class Session
    {
        private readonly SmartInspect parent;

        internal Session(SmartInspect parent, string name)
        {
            this.parent = parent;
            Name = name;
        }

        public string Name { get; }

        public void LogException(Exception e)
        {
            parent.Write(Name, "Error", e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace);
        }

        public void LogWarning(string title)
        {
            parent.Write(Name, "Warning", title);
        }

        public void LogDebug(string title)
        {
            parent.Write(Name, "Debug", title);
        }
    }
}
