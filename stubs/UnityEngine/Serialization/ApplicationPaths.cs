// Stand-in for UnityEngine.Application.persistentDataPath (Unity cannot be had here): a folder the host or a test
// may choose; by default "WildCity" under the user's local application data.
using System;
using System.IO;

namespace UnityEngine
{
    public static partial class Application
    {
        static string _persistentDataPath;

        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath == null)
                {
                    var local = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                    SetPersistentDataPath(Path.Combine(string.IsNullOrEmpty(local) ? Path.GetTempPath() : local, "WildCity"));
                }
                return _persistentDataPath;
            }
        }

        public static void SetPersistentDataPath(string path)
        {
            path = Path.GetFullPath(path);
            Directory.CreateDirectory(path);
            _persistentDataPath = path;
        }
    }
}
