// Stand-in for XNA's StorageContainer (a save container): one folder per container name on the StorageDevice.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageContainer : IDisposable
    {
        private readonly string _folder;

        internal StorageContainer(string folder) { _folder = folder; }

        public bool FileExists(string file)
        {
            return File.Exists(Path.Combine(_folder, file));
        }

        public Stream OpenFile(string file, FileMode mode)
        {
            return File.Open(Path.Combine(_folder, file), mode);
        }

        public Stream OpenFile(string file, FileMode mode, FileAccess access)
        {
            return File.Open(Path.Combine(_folder, file), mode, access);
        }

        // Holds no open handle: each file is opened and closed by the caller.
        public void Dispose() { }
    }
}
