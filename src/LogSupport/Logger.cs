using System.IO;
using UnityEngine;

namespace LogSupport
{
    /// <summary>
    /// A named log kept in a file under Application.persistentDataPath ("logs" → logs.log), so every
    /// instance with the same name writes to and reads the same log.
    /// </summary>
    public class Logger
    {
        public readonly string name;
        private readonly string _path;

        public Logger(string name)
        {
            this.name = name;
            _path = Path.Combine(Application.persistentDataPath, name + ".log");
        }

        public void write(string line)
        {
            File.AppendAllText(_path, line + "\n");
        }

        /// <summary>
        /// Empty when nothing has been written since the last clear.
        /// </summary>
        public string read()
        {
            return File.Exists(_path) ? File.ReadAllText(_path) : "";
        }

        public void clear()
        {
            File.Delete(_path);
        }
    }
}
