/*
 * Puts the file operations the program needs behind IFileSystem. StdFileSystem passes each call
 * straight to System.IO's Directory and File without catching anything, so their exceptions reach
 * the caller.
 */
using System.IO;

namespace Engine.FileSystem
{
    public interface IFileSystem
    {
        void createDirectory(string path);
        void deleteFile(string path);
        bool directoryExists(string path);
        string[] getFiles(string directory, string pattern);
        string readAllText(string path);
        void writeAllText(string path, string content);
    }

    /// <summary>
    ///     The device's file system through System.IO.
    /// </summary>
    public class StdFileSystem : IFileSystem
    {
        public void createDirectory(string path)
        {
            // Also creates any missing parent directories, and an existing directory is not an
            // error.
            Directory.CreateDirectory(path);
        }

        public void deleteFile(string path)
        {
            // Does not throw for an absent file, but throws when its directory does not exist.
            File.Delete(path);
        }

        public bool directoryExists(string path)
        {
            return Directory.Exists(path);
        }

        public string[] getFiles(string directory, string pattern)
        {
            // Searches only the top directory, and the names it returns include the directory
            // path.
            return Directory.GetFiles(directory, pattern);
        }

        public string readAllText(string path)
        {
            return File.ReadAllText(path);
        }

        public void writeAllText(string path, string content)
        {
            // Overwrites an existing file.
            File.WriteAllText(path, content);
        }
    }
}
