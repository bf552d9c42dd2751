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
        IView ActiveView { get; }
        IView OpenView(Guid viewFactoryGuid, string instance);
    }

    public class Frame : IFrame
    {
        private readonly List<IView> _views = new List<IView>();

        /// <summary>Shows a view in the window; the host program sets it.</summary>
        public static Action<IView> ShowView { get; set; }

        public IEnumerable<IView> Views => _views;

        public IEditorView EditorViewInFront => ActiveView as IEditorView ?? _views.OfType<IEditorView>().LastOrDefault();

        public IView ActiveView { get; set; }

        public IView OpenView(Guid viewFactoryGuid, string instance)
        {
            Type type = ComponentModel.ComponentModel.Singleton.FindType(viewFactoryGuid);
            if (type == null || !typeof(IViewFactory).IsAssignableFrom(type))
                throw new ArgumentException("No view factory " + viewFactoryGuid);
            IView view = ((IViewFactory)ComponentModel.ComponentModel.Singleton.CreateInstance(type)).Create();
            AddView(view);
            return view;
        }

        public void AddView(IView view)
        {
            _views.Add(view);
            ActiveView = view;
            ShowView?.Invoke(view);
        }
    }
}
