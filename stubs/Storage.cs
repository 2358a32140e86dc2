// Replacement for XNA's Storage (the Xbox 360 storage devices): the local disk, with each
// container a folder under the user's data folder (SavedGames/<container name>).
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDevice
    {
        public bool IsConnected
        {
            get { return true; }
        }

        /// <summary>
        /// Opens the named container, creating its folder when it is missing.
        /// </summary>
        public StorageContainer OpenContainer(string titleName)
        {
            string path = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData,
                Environment.SpecialFolderOption.Create), "SavedGames", titleName);
            Directory.CreateDirectory(path);
            return new StorageContainer(path);
        }
    }

    public class StorageContainer : IDisposable
    {
        public string Path { get; }

        internal StorageContainer(string path)
        {
            Path = path;
        }

        /// <summary>
        /// XNA commits a container's changes when it is disposed; here files are written straight
        /// to the folder, so there is nothing left to commit.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
