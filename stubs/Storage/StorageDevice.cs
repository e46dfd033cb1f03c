// Stand-in for XNA's StorageDevice (a storage device): a folder "SavedGames" under the user's data folder.
using System;
using System.IO;
using Stubs;

namespace Microsoft.Xna.Framework.Storage
{
    public sealed class StorageDevice
    {
        private readonly string _root;

        private StorageDevice(string root) { _root = root; }

        public static IAsyncResult BeginShowSelector(PlayerIndex player, AsyncCallback callback, object state)
        {
            // Completes at once and shows no selector, using SavedGames under local application
            // data; XNA on Windows used the Documents folder.
            string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "SavedGames");
            return new CompletedAsyncResult(new StorageDevice(root), callback, state);
        }

        public static StorageDevice EndShowSelector(IAsyncResult result)
        {
            return (StorageDevice)((CompletedAsyncResult)result).Result;
        }

        public IAsyncResult BeginOpenContainer(string displayName, AsyncCallback callback, object state)
        {
            string folder = Path.Combine(_root, displayName);
            Directory.CreateDirectory(folder);
            return new CompletedAsyncResult(new StorageContainer(folder), callback, state);
        }

        public StorageContainer EndOpenContainer(IAsyncResult result)
        {
            return (StorageContainer)((CompletedAsyncResult)result).Result;
        }
    }
}
