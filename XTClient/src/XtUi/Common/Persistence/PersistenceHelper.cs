using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Windows;
using Telerik.Windows.Persistence;

namespace XtUi.Common.Persistence
{
    /// <summary>
    /// Named layout and state streams of the client, kept in memory and written as one file to the
    /// user's isolated storage.
    /// </summary>
    public class PersistenceHelper
    {
        private const string FileName = "XTClientPersistence.bin";

        public static PersistenceHelper Instance { get; } = new PersistenceHelper();

        private readonly Dictionary<string, MemoryStream> _streams = new Dictionary<string, MemoryStream>();
        private bool _saveBlocked;

        private static IsolatedStorageFile Store() => IsolatedStorageFile.GetUserStoreForAssembly();

        public void LoadFromIso()
        {
            _streams.Clear();
            using (var store = Store())
            {
                if (!store.FileExists(FileName)) return;
                using (var reader = new BinaryReader(store.OpenFile(FileName, FileMode.Open, FileAccess.Read)))
                {
                    for (int count = reader.ReadInt32(); count > 0; count--)
                    {
                        string key = reader.ReadString();
                        _streams[key] = new MemoryStream(reader.ReadBytes(reader.ReadInt32()));
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing after DeletePersistenceStreams(true), so the next start begins with the default layouts.
        /// </summary>
        public void SaveToIso()
        {
            if (_saveBlocked) return;
            using (var store = Store())
            using (var writer = new BinaryWriter(store.CreateFile(FileName)))
            {
                writer.Write(_streams.Count);
                foreach (var entry in _streams)
                {
                    byte[] data = entry.Value.ToArray();
                    writer.Write(entry.Key);
                    writer.Write(data.Length);
                    writer.Write(data);
                }
            }
        }

        /// <summary>
        /// A copy of the stored stream at position 0; empty, never null, when nothing is stored under the key.
        /// </summary>
        public Stream GetStream(string key)
        {
            return new MemoryStream(_streams.TryGetValue(key, out var stream) ? stream.ToArray() : new byte[0]);
        }

        /// <summary>
        /// An empty stream that becomes the content stored under the key; the caller writes into it.
        /// </summary>
        public Stream GetOrCreateStream(string key)
        {
            return _streams[key] = new MemoryStream();
        }

        /// <summary>
        /// Stores the whole stream from its beginning, wherever its position stands.
        /// </summary>
        public void SaveStream(string key, Stream stream)
        {
            var copy = new MemoryStream();
            stream.Position = 0;
            stream.CopyTo(copy);
            _streams[key] = copy;
        }

        public void DeleteStream(string key)
        {
            _streams.Remove(key);
        }

        /// <summary>
        /// Drops every stream and the stored file; with blockSaving the streams are not written again until the next start.
        /// </summary>
        public void DeletePersistenceStreams(bool blockSaving)
        {
            _streams.Clear();
            using (var store = Store())
            {
                if (store.FileExists(FileName)) store.DeleteFile(FileName);
            }
            _saveBlocked = blockSaving;
        }

        public void SaveWindowPosition(string key, Window window)
        {
            SaveStream(key, new PersistenceManager().Save(window));
        }
    }
}
