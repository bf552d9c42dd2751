// Stand-in for the IDE's project compare: the objects of two open projects, matched by their
// dotted path, each pair compared by the registered IObjectComparer that accepts its type (else by
// the stored form of both objects); a differing pair gets the diff view of the registered
// IEmbeddedDiffViewerFactory that accepts its type, made while both projects are open.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.ProjectCompare
{
    public class ProjectComparison
    {
        public enum State { Equal, Differs, OnlyLeft, OnlyRight }

        /// <summary>One object of either project.</summary>
        public class Item
        {
            public string Path { get; set; }
            public Type ObjectType { get; set; }
            public State State { get; set; }
            /// <summary>The diff view of a differing pair, or null.</summary>
            public IEmbeddedDiffViewer Viewer { get; set; }
        }

        private static IObjectManager ObjectManager => (IObjectManager)Core.ComponentModel.ComponentModel.Singleton.Resolve(typeof(IObjectManager), true, false);

        /// <summary>The objects of both projects in path order.</summary>
        public static List<Item> Compare(int nLeftHandle, int nRightHandle, string stLeftLabel, string stRightLabel)
        {
            var model = Core.ComponentModel.ComponentModel.Singleton;
            IObjectComparer[] comparers = model.ResolveAll(typeof(IObjectComparer), false, true).Cast<IObjectComparer>().ToArray();
            IEmbeddedDiffViewerFactory[] factories = model.ResolveAll(typeof(IEmbeddedDiffViewerFactory), false, true).Cast<IEmbeddedDiffViewerFactory>().ToArray();
            Dictionary<string, Guid> left = Paths(nLeftHandle), right = Paths(nRightHandle);
            var result = new List<Item>();
            foreach (string stPath in left.Keys.Union(right.Keys, StringComparer.OrdinalIgnoreCase).OrderBy(p => p, StringComparer.OrdinalIgnoreCase))
            {
                bool bLeft = left.TryGetValue(stPath, out Guid leftGuid), bRight = right.TryGetValue(stPath, out Guid rightGuid);
                IMetaObjectStub mos = ObjectManager.GetMetaObjectStub(bLeft ? nLeftHandle : nRightHandle, bLeft ? leftGuid : rightGuid);
                var item = new Item { Path = stPath, ObjectType = mos.ObjectType, State = bLeft ? State.OnlyLeft : State.OnlyRight };
                result.Add(item);
                if (!bLeft || !bRight)
                    continue;
                IObject leftObject = ObjectManager.GetObjectToRead(nLeftHandle, leftGuid).Object;
                IObject rightObject = ObjectManager.GetObjectToRead(nRightHandle, rightGuid).Object;
                IObjectComparer comparer = comparers.FirstOrDefault(c => c.AcceptsObjectType(mos.ObjectType, mos.EmbeddedObjectTypes));
                bool bEqual = leftObject.GetType() == rightObject.GetType()
                    && (comparer != null ? comparer.CheckEquality(leftObject, rightObject, false, false, false) : Stored(leftObject).SequenceEqual(Stored(rightObject)));
                item.State = bEqual ? State.Equal : State.Differs;
                if (!bEqual)
                    item.Viewer = factories.FirstOrDefault(f => f.AcceptsObjectType(mos.ObjectType, mos.EmbeddedObjectTypes))
                        ?.Create(nLeftHandle, leftGuid, nRightHandle, rightGuid, false, false, false, stLeftLabel, stRightLabel);
            }
            return result;
        }

        /// <summary>The rows of a diff view as text (the list of the generic diff view, else its text).</summary>
        public static IEnumerable<string> Rows(IEmbeddedDiffViewer viewer)
        {
            if (viewer?.Control is ListView list)
                return list.Items.Cast<ListViewItem>().Select(i => string.Join(" | ", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text)));
            return viewer?.Control != null ? new[] { viewer.Control.Text } : new string[0];
        }

        private static Dictionary<string, Guid> Paths(int nProjectHandle)
        {
            var result = new Dictionary<string, Guid>(StringComparer.OrdinalIgnoreCase);
            foreach (Guid guid in ObjectManager.GetAllObjects(nProjectHandle))
                result[ObjectManager.GetDottedFullName(nProjectHandle, guid)] = guid;
            return result;
        }

        private static byte[] Stored(IObject obj)
        {
            using (var stream = new MemoryStream())
            {
                var writer = new BinaryArchiveWriter();
                writer.Initialize(stream, System.Text.Encoding.UTF8);
                writer.Save(obj);
                return stream.ToArray();
            }
        }
    }
}
