/*
 * Stores objects as JSON text in files named after a key plus ".dat", in a DiskCache folder under
 * Application.persistentDataPath, and reads, ages and deletes them by the same key. Save creates
 * the folder on first use and remembers that in a static flag. DeleteAll clears the flag after
 * removing the folder, so the next Save creates the folder again. Load returns null for absent
 * files, and Exists can treat files as stale by their last write time.
 */
using UnityEngine;
using System.IO;

namespace Framework.Data
{
    public static class DiskCache
    {
        private const string FolderName = @"DiskCache";

        private const string FileExtension = ".dat";

        /// <summary>
        /// Set once the folder is known to exist, so later saves skip the directory check;
        /// DeleteAll resets it.
        /// </summary>
        private static bool _folderExists = false;

        static string GetFolder()
        {
            return Application.persistentDataPath + "/" + FolderName;
        }

        /// <summary>
        /// Saves a generic object to the disk using JSON serialization
        /// </summary>
        /// <param name="name"></param>
        /// <param name="obj"></param>
        public static void Save(string name, object obj)
        {
            // A null or empty name writes nothing.
            if (string.IsNullOrEmpty(name))
            {
                return;
            }

            if (!_folderExists)
            {
                if (!Directory.Exists(GetFolder()))
                {
                    Debug.Log("Creating directory: " + GetFolder());
                    Directory.CreateDirectory(GetFolder());
                }
                _folderExists = true;
            }

            // File.Create replaces any existing file with the same name.
            FileStream fileStream = File.Create(GetFolder() + @"/" + name + FileExtension);

            using (StreamWriter writer = new StreamWriter(fileStream))
            {
                writer.Write(JSONParser.ToJsonString(obj));
            }

            fileStream.Close();

            Debug.Log("Disk Cached: " + GetFolder() + @"/" + name + FileExtension);
        }

        /// <summary>
        /// Does a cached file exists?
        /// </summary>
        public static bool Exists(string name, int expirationInSeconds = 0)
        {
            string path = GetFolder() + @"/" + name + FileExtension;

            bool pathExists = File.Exists(path);
            // Zero means no expiry, so only the file's presence counts.
            if (expirationInSeconds == 0)
            {
                return pathExists;
            }

            // Age in seconds since the last write, in local time; with expirationInSeconds 3600, a
            // file written 600 seconds ago still counts as present.
            var timeSinceModified = (System.DateTime.Now - File.GetLastWriteTime(path)).TotalSeconds;
            return pathExists && timeSinceModified < expirationInSeconds;
        }

        /// <summary>
        /// Loads a generic object to the disk using JSON serialization.
        /// Returns null if nothing was found.
        /// </summary>
        public static T Load<T>(string name) where T : class
        {
            string path = GetFolder() + @"/" + name + FileExtension;

            if (!File.Exists(path))
            {
                return null;
            }

            FileStream fileStream = File.Open(path, FileMode.Open);
            string text;

            using (StreamReader reader = new StreamReader(fileStream))
            {
                text = reader.ReadToEnd();
            }

            T returnedObject = JSONParser.FromJsonString<T>(text);
            fileStream.Close();

            return returnedObject;
        }

        /// <summary>
        /// Delete if there is a file
        /// </summary>
        public static void Delete(string name)
        {
            // Exists is called without an expiry, so stale files are deleted too.
            if (Exists(name))
            {
                File.Delete(GetFolder() + @"/" + name + FileExtension);
            }
        }

        /// <summary>
        /// Delete cache directory
        /// </summary>
        public static void DeleteAll()
        {
            string folder = GetFolder();
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
                _folderExists = false;
            }
        }
    }
}
