// Stand-in for the IDE's frame: the main window's view host. Without a window (batch) it keeps
// the opened views in a list and has no editor in front.
using System;
using System.Collections.Generic;
using System.Linq;
using PELTELOR.ElreVia.Core.Views;

namespace PELTELOR.ElreVia.Core
{
    public interface IFrame
    {
        IEditorView EditorViewInFront { get; }
        IView ActiveView { get; set; }
        Views.IViewFactoryManager ViewFactoryManager { get; }
        IView OpenView(Guid viewFactoryGuid, string instance);
        /// <summary>The views the frame shows.</summary>
        IView[] GetViews();
        /// <summary>Opens the object in the editor of that view factory (empty: the default editor).</summary>
        IEditorView OpenEditorView(Objects.IMetaObjectStub metaObjectStub, Guid viewFactoryGuid, string instance);
        /// <summary>Shows the context menu of the commands at the position of the control.</summary>
        void DisplayContextMenu(Guid contextMenuGuid, object commandFilter, object commandContext, System.Windows.Forms.Control control, System.Drawing.Point position);
    }

    public class Frame : IFrame
    {
        private readonly List<IView> _views = new List<IView>();

        /// <summary>Shows a view in the window; the host program sets it.</summary>
        public static Action<IView> ShowView { get; set; }

        public IEnumerable<IView> Views => _views;

        public IEditorView EditorViewInFront => ActiveView as IEditorView ?? _views.OfType<IEditorView>().LastOrDefault();

        public IView ActiveView { get; set; }

        public IViewFactoryManager ViewFactoryManager { get; } = new StandInViewFactoryManager();

        public IView[] GetViews() => _views.ToArray();

        /// <summary>Removes the view from the frame (no longer in front).</summary>
        public void CloseView(IView view)
        {
            _views.Remove(view);
            if (ActiveView == view)
                ActiveView = null;
        }

        public IView OpenView(Guid viewFactoryGuid, string instance)
        {
            Type type = ComponentModel.ComponentModel.Singleton.FindType(viewFactoryGuid);
            if (type == null || !typeof(IViewFactory).IsAssignableFrom(type))
                throw new ArgumentException("No view factory " + viewFactoryGuid);
            IView view = ((IViewFactory)ComponentModel.ComponentModel.Singleton.CreateInstance(type)).Create();
            AddView(view);
            return view;
        }

        /// <summary>An object opens in the editor of the view factory (empty: the first registered
        /// IEditorViewFactory that accepts its type); objects with ST text (or an ST body) and no such factory open in
        /// the stand-in text editor (an open one is brought to front); other objects: nothing opens.</summary>
        public IEditorView OpenEditorView(Objects.IMetaObjectStub metaObjectStub, Guid viewFactoryGuid, string instance)
        {
            if (metaObjectStub == null)
                return null;
            IEditorView open = _views.OfType<IEditorView>().FirstOrDefault(v => v.Editor != null && v.Editor.ObjectGuid == metaObjectStub.ObjectGuid
                && v.Editor.ProjectHandle == metaObjectStub.ProjectHandle);
            if (open != null)
            {
                ActiveView = open;
                ShowView?.Invoke(open);
                return open;
            }
            Type t = metaObjectStub.ObjectType;
            if (viewFactoryGuid == Guid.Empty && t != null)
                viewFactoryGuid = ViewFactoryManager.GetDefaultEditorViewFactory(t, metaObjectStub.EmbeddedObjectTypes);
            Type factoryType = viewFactoryGuid == Guid.Empty ? null : ComponentModel.ComponentModel.Singleton.FindType(viewFactoryGuid);
            if (factoryType != null && typeof(IEditorViewFactory).IsAssignableFrom(factoryType))
            {
                var factory = (IEditorViewFactory)ComponentModel.ComponentModel.Singleton.CreateInstance(factoryType);
                IEditorView editorView = factory.Create(metaObjectStub.ProjectHandle, metaObjectStub.ObjectGuid);
                AddView(editorView);
                return editorView;
            }
            if (t == null || !(typeof(POUObject.IPOUObject).IsAssignableFrom(t) || typeof(VarDeclObject.ITextVarDeclObject).IsAssignableFrom(t) || HasStBody(metaObjectStub)))
                return null;
            // a compiled library's objects have no source to show
            if (Engine.Instance.Projects.GetProjectByHandle(metaObjectStub.ProjectHandle)?.HasAttribute(ProjectAttributes.CompiledLibrary) == true)
                return null;
            var view = new StandInTextEditorView(metaObjectStub);
            AddView(view);
            return view;
        }

        /// <summary>Whether the object embeds an ST body (an SFC transition's condition): the text editor edits it.</summary>
        private static bool HasStBody(Objects.IMetaObjectStub metaObjectStub)
            => (ComponentModel.ComponentModel.Singleton.Resolve(typeof(Objects.IObjectManager), true, true) as Objects.IObjectManager)
                ?.GetObjectToRead(metaObjectStub.ProjectHandle, metaObjectStub.ObjectGuid).Object?.EmbeddedObjects?.OfType<STObject.ISTImplementationObject>().Any() == true;

        /// <summary>The stand-in builds no context menus: nothing is shown.</summary>
        public void DisplayContextMenu(Guid contextMenuGuid, object commandFilter, object commandContext, System.Windows.Forms.Control control, System.Drawing.Point position)
        {
        }

        /// <summary>Shows the view (bShow false: the window shows it by itself, e.g. the project tree);
        /// the frame forgets it when its control is disposed (its window closed).</summary>
        public void AddView(IView view, bool bShow = true)
        {
            _views.Add(view);
            if (bShow)
                ActiveView = view;
            if (view.Control != null)
                view.Control.Disposed += (s, e) =>
                {
                    _views.Remove(view);
                    if (ActiveView == view)
                        ActiveView = null;
                };
            if (bShow)
                ShowView?.Invoke(view);
        }
    }
}
