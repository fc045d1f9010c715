// Stand-in for the OpenMcdf 2.x API that MsgHandler calls (CompoundFile, CFStorage, CFStream, CFItem); not that
// library: NuGet serves only OpenMcdf 3.3.0 here, so reading a compound file (.msg) is handed on to its RootStorage.
using System;
using System.IO;

namespace OpenMcdf
{
    /// <summary>
    /// Only Name is offered; OpenMcdf 2.x's CFItem also has IsStorage, IsStream and Size.
    /// </summary>
    public abstract class CFItem
    {
        protected CFItem(Storage parent, string name)
        {
            Parent = parent;
            Name = name;
        }

        protected Storage Parent { get; }
        public string Name { get; }
    }

    /// <summary>
    /// Only VisitEntries exists; 2.x's GetStream, GetStorage and similar lookups are absent.
    /// </summary>
    public class CFStorage : CFItem
    {
        private readonly Storage storage;

        internal CFStorage(Storage parent, Storage storage, string name) : base(parent, name)
        {
            this.storage = storage;
        }

        public void VisitEntries(Action<CFItem> action, bool recursive)
        {
            foreach (EntryInfo entry in storage.EnumerateEntries())
            {
                if (entry.Type == EntryType.Storage)
                {
                    var child = new CFStorage(storage, storage.OpenStorage(entry.Name), entry.Name);
                    action(child);
                    if (recursive)
                        child.VisitEntries(action, true);
                }
                else
                    action(new CFStream(storage, entry.Name));
            }
        }
    }

    public class CFStream : CFItem
    {
        internal CFStream(Storage parent, string name) : base(parent, name)
        {
        }

        public byte[] GetData()
        {
            using (CfbStream stream = Parent.OpenStream(Name))
            using (var data = new MemoryStream())
            {
                stream.CopyTo(data);
                return data.ToArray();
            }
        }
    }

    public class CompoundFile : IDisposable
    {
        private readonly RootStorage root;

        public CompoundFile(string fileName)
        {
            root = OpenMcdf.RootStorage.OpenRead(fileName, StorageModeFlags.None);
            RootStorage = new CFStorage(null, root, "Root Entry");
        }

        public CFStorage RootStorage { get; }

        public void Dispose() => root.Dispose();
    }
}
