/*
 * Tests the object manager's profile check and a structured view's copy and paste streams.
 * GetUnserializableTypes returns the types in a project that a given profile lists as unknown.
 * CopyToStream writes one archived entry per copied node, each of which is read back with its own
 * BinaryArchiveReader. PasteFromStream rebuilds those nodes in the same project or in another one,
 * reporting each object and each name conflict through callbacks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using Xunit;

namespace ElreVia.Tests.Part022
{
    /// <summary>What part 012 (export, import) calls: unserializable types for a profile and the
    /// copy streams of ObjectStreamEntry objects of a structured view.</summary>
    public class ProfileAndStreamTests : ProjectTestBase
    {
        /// <summary>
        /// Passed as the writer identity to CopyToStream; Reader plays the same role for
        /// PasteFromStream.
        /// </summary>
        private static readonly Guid Writer = new Guid("{2f6a9c30-5b1e-4d8a-a7c2-6e0b1d3f5a11}");
        private static readonly Guid Reader = new Guid("{2f6a9c30-5b1e-4d8a-a7c2-6e0b1d3f5a12}");
        /// <summary>
        /// The folder object's type GUID; the profile test adds a folder and expects this value
        /// back.
        /// </summary>
        private static readonly Guid FolderType = new Guid("{738bea1e-99bb-4f04-90bb-a7a567e74e3a}");

        [Fact]
        public void UnserializableTypesAreThoseTheProfileLacks()
        {
            IProject project = Engine.Instance.Projects.CreateProject(PathOf("u.project"), true);
            ObjectMgr.AddObject(project.Handle, Guid.Empty, Guid.Empty, new FolderObject(), "F", -1);
            var old = new Profile("Old");
            // The "Old" profile lists the folder type as unknown, so the project's folder counts
            // as unserializable under it.
            old.UnknownTypeGuids.Add(FolderType);

            Assert.Equal(new[] { FolderType }, ObjectMgr.GetUnserializableTypes(project.Handle, old));
            Assert.Empty(ObjectMgr.GetUnserializableTypes(project.Handle, new Profile("New")));
            // A null profile gives an empty result rather than an error.
            Assert.Empty(ObjectMgr.GetUnserializableTypes(project.Handle, null));
        }

        [Fact]
        public void CopyStreamHoldsEntriesThatPasteIntoAnotherProject()
        {
            IProject source = Engine.Instance.Projects.CreateProject(PathOf("s.project"), true);
            Guid a = ObjectMgr.AddObject(source.Handle, Guid.Empty, Guid.Empty, new FolderObject(), "A", -1);
            ObjectMgr.AddObject(source.Handle, a, Guid.Empty, new FolderObject(), "B1", -1);
            ObjectMgr.AddObject(source.Handle, a, Guid.Empty, new FolderObject(), "B2", -1);
            var view = (IStructuredView2)ObjectMgr.GetStructuredView(source.Handle, Guid.NewGuid());
            var copied = new List<string>();
            var stream = new MemoryStream();
            // Passing true copies A together with its children; the callback sees A, then B1, then
            // B2.
            view.CopyToStream(new[] { view.GetNode(a) }, stream, Writer, true, (s, e) => copied.Add(e.Name));
            Assert.Equal(new[] { "A", "B1", "B2" }, copied);

            stream.Position = 0;
            var entries = new List<ISVObjectStreamEntry2>();
            // A new reader is created for each entry and picks up at the stream's current
            // position, so the loop reads entries one after another until the stream ends.
            while (stream.Position < stream.Length)
            {
                var reader = new BinaryArchiveReader();
                reader.Initialize(stream);
                entries.Add((ISVObjectStreamEntry2)reader.Load());
            }
            // Only A is a root and has an empty parent GUID; both children point to A.
            Assert.Equal(new[] { true, false, false }, entries.Select(e => e.IsRoot));
            Assert.Equal(new[] { Guid.Empty, a, a }, entries.Select(e => e.ParentSVNodeGuid));
            Assert.Equal(new[] { "A" }, entries[2].Path);
            // B2 is A's second child, so its zero-based ChildIndex is 1 and its path is just
            // ["A"].
            Assert.Equal(1, entries[2].ChildIndex);
            Assert.IsType<FolderObject>(entries[1].Object);

            IProject target = Engine.Instance.Projects.CreateProject(PathOf("t.project"), false);
            var targetView = (IStructuredView2)ObjectMgr.GetStructuredView(target.Handle, Guid.NewGuid());
            stream.Position = 0;
            var pasted = new List<string>();
            // With no target node, the entries are pasted at the top of the view; every object
            // must arrive without an exception.
            targetView.PasteFromStream(null, stream, Reader, (s, e) => { Assert.Null(e.Exception); pasted.Add(e.Name); }, null, null);
            Assert.Equal(new[] { "A", "B1", "B2" }, pasted);
            ISVNode top = targetView.Nodes.Single();
            // The pasted top node keeps A's GUID from the source project.
            Assert.Equal(a, top.ObjectGuid);
            Assert.Equal(new[] { "B1", "B2" }, top.Children.Select(n => n.Name));
        }

        [Fact]
        public void PasteConflictCanBeCancelledOrOverwritten()
        {
            IProject project = Engine.Instance.Projects.CreateProject(PathOf("c.project"), true);
            Guid a = ObjectMgr.AddObject(project.Handle, Guid.Empty, Guid.Empty, new FolderObject(), "A", -1);
            var view = (IStructuredView2)ObjectMgr.GetStructuredView(project.Handle, Guid.NewGuid());
            var stream = new MemoryStream();
            view.CopyToStream(new[] { view.GetNode(a) }, stream, Writer, true, null);

            stream.Position = 0;
            // The conflict handler cancels, so the paste leaves the view unchanged with one A.
            view.PasteFromStream(null, stream, Reader, null, (s, e) => e.Cancel = true, null);
            Assert.Equal(new[] { "A" }, view.Nodes.Select(n => n.Name));

            stream.Position = 0;
            // Overwriting conflict 0 replaces A in place rather than adding a second A.
            view.PasteFromStream(null, stream, Reader, null, (s, e) => e.SetOverwriteFlag(0, true), null);
            Assert.Equal(new[] { "A" }, view.Nodes.Select(n => n.Name));
            // Undoing the overwrite still leaves one A with its first GUID.
            ObjectMgr.GetUndoManager(project.Handle).Undo();
            Assert.Equal(new[] { "A" }, view.Nodes.Select(n => n.Name));
            Assert.Equal(a, view.Nodes.Single().ObjectGuid);
        }
    }
}
