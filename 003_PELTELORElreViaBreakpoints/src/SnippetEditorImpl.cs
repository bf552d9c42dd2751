/*
 * Wraps an ST implementation object so it can be handed out as an editor. STSnippetEditor puts the
 * implementation into a newly created action object and wraps that object and the guid in an
 * STSnippetMetaObject, which it returns for both reading and modifying.
 * STSnippetTextDocumentProvider gets the text document back out of an action object whose
 * implementation is ST. LocalUniqueIdGenerator passes each IUniqueIdGenerator call on to the
 * inherited DefaultUniqueIdGenerator members.
 */
using System;
using PELTELOR.ElreVia;
using PELTELOR.ElreVia.Core;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Online;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.Commands;
using PELTELOR.ElreVia.STObject;
using PELTELOR.ElreVia.IECTextEditor;

namespace PELTELOR.ElreVia.Breakpoints
{
    /// <summary>
    /// Editor over a single ST implementation; the text is read and written through the
    /// implementation's text document, and the project handle always comes from the primary
    /// project.
    /// </summary>
    class STSnippetEditor : IEditor
    {
        private ISTImplementationObject _stImplObject;
        private STSnippetMetaObject _metaObject;
        private PELTELOR.ElreVia.ActionObject.IActionObject2 _actionObject;
        private Guid _guidObject;//实现对象的guid

        /// <summary>
        /// A null implementation throws before any field is set; idGenerator is passed to the
        /// implementation's text document unchecked.
        /// </summary>
        public STSnippetEditor(Guid objectGuid, ISTImplementationObject implObj, IUniqueIdGenerator idGenerator)
        {
            if (implObj == null)
            {
                throw new ArgumentNullException("implObj");
            }

            _stImplObject = implObj;
            _guidObject = objectGuid;

            // A new action object is made for each editor, and the implementation is set on it
            // before the meta object wraps it.
            _actionObject = APEnvironment.CreateActionObject();
            _actionObject.SetImplementation(_stImplObject);
            _stImplObject.TextDocument.SetUniqueIdGenerator(idGenerator);
            _metaObject = new STSnippetMetaObject(_actionObject, _guidObject);
        }

        #region IEditor Members
        public string STContent
        {
            get
            {
                return _stImplObject.TextDocument.Text;
            }
            set
            {
                _stImplObject.TextDocument.Text = value;
            }
        }
        public ISTImplementationObject Implementation
        {
            get
            {
                return _stImplObject;
            }
        }
        public IMetaObject GetObjectToRead()
        {
            return _metaObject;
        }

        public void Reload()
        {
            return;
        }

        /// <summary>
        /// The internal setter also pushes the guid into the meta object, so the editor and its
        /// meta object report the same value.
        /// </summary>
        public Guid ObjectGuid
        {
            get
            {
                return _guidObject;
            }
            internal set
            {
                _guidObject = value;
                _metaObject.ObjectGuid = _guidObject;
            }
        }

        /// <summary>
        /// not supported
        /// </summary>
        public void SetObject(int nProjectHandle, Guid objectGuid)
        {
            return;
        }
        /// <summary>
        /// primary project handle is returned
        /// </summary>
        public int ProjectHandle
        {
            get
            {
                return APEnvironment.Engine.Projects.PrimaryProject.Handle;
            }
        }

        /// <summary>
        /// not supported
        /// </summary>
        public void Save(bool bCommit)
        {
            return;
        }
        #endregion

        #region IImplementationEditor Members

        /// <summary>
        /// same as <see cref="GetObjectToRead"/>
        /// </summary>
        public IMetaObject GetObjectToModify()
        {
            return _metaObject;
        }
        #endregion
    }

    /// <summary>
    /// Meta object that stands in for the snippet: name and namespace are empty, index is 0, there
    /// is no parent, and it always reports itself as modifiable.
    /// </summary>
    [TypeGuid("{91D29B80-9983-4547-8B2E-245FA498773C}")]
    [StorageVersion("3.5.8.0")]
    class STSnippetMetaObject : GenericObject2, IMetaObject
    {
        private IObject _obj;
        private Guid _objectGuid;//实现对象guid

        /// <summary>
        /// needed for archiving
        /// </summary>
        public STSnippetMetaObject()
        { }

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="objectGuid">guid of the compilable object (in this case <see cref="IImplementationObject"/>)</param>
        public STSnippetMetaObject(IObject obj, Guid objectGuid)
        {
            _obj = obj;
            _objectGuid = objectGuid;
        }

        /// <summary>
        /// Settable so that STSnippetEditor.ObjectGuid can keep it in step with the editor.
        /// </summary>
        public Guid ObjectGuid
        {
            get
            {
                return _objectGuid;
            }
            set
            {
                _objectGuid = value;
            }
        }
        /// <summary>
        /// primary project handle is returned
        /// </summary>
        public int ProjectHandle
        {
            get
            {
                return APEnvironment.Engine.Projects.PrimaryProject.Handle;
            }
        }
        public IObject Object
        {
            get
            {
                return _obj;
            }
        }
        /// <summary>
        /// empty string is returned
        /// </summary>
        public string Name
        {
            get
            {
                return string.Empty;
            }
        }
        /// <summary>
        /// empty guid is returned
        /// </summary>
        public Guid Namespace
        {
            get
            {
                return Guid.Empty;
            }
        }
        /// <summary>
        /// SubObjectGuids, OrderedSubObjects, Properties, GetProperty, AddProperty and
        /// RemoveProperty all throw a plain Exception, so callers must not use them on this type.
        /// </summary>
        public Guid[] SubObjectGuids
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }
        public bool OrderedSubObjects
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }
        /// <summary>
        /// always returns 0
        /// </summary>
        public int Index
        {
            get
            {
                return 0;
            }
        }
        /// <summary>
        /// empty guid is returned
        /// </summary>
        public Guid ParentObjectGuid
        {
            get
            {
                return Guid.Empty;
            }
        }
        /// <summary>
        /// always true
        /// </summary>
        public bool IsToModify
        {
            get
            {
                return true;
            }
        }
        public IObjectProperty[] Properties
        {
            get
            {
                throw new Exception("The method or operation is not implemented.");
            }
        }

        public IObjectProperty GetProperty(Guid propertyGuid)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void AddProperty(IObjectProperty property)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public void RemoveProperty(Guid propertyGuid)
        {
            throw new Exception("The method or operation is not implemented.");
        }
    }

    class STSnippetTextDocumentProvider : ITextDocumentProvider
    {
        #region ITextDocumentProvider Members

        /// <summary>
        /// A null object, an object that is not an action object, or an action object whose
        /// implementation is not ST all end in the ArgumentException below.
        /// </summary>
        public TextDocument.ITextDocument GetTextDocument(IObject obj)
        {
            ActionObject.IActionObject action = obj as ActionObject.IActionObject;
            if (action != null)
            {
                STObject.ISTImplementationObject impl = action.Implementation as STObject.ISTImplementationObject;
                if (impl != null)
                {
                    return impl.TextDocument;
                }
            }
            throw new ArgumentException("Wrong type.");
        }

        #endregion
    }

    /// <summary>
    /// Explicit interface implementation whose members each forward to the base member of the same
    /// name.
    /// </summary>
    class LocalUniqueIdGenerator : DefaultUniqueIdGenerator, IUniqueIdGenerator
    {
        #region IUniqueIdGenerator Members
        void IUniqueIdGenerator.Reset()
        {
            // Inside the class, this.Reset() binds to the inherited member, because an explicit
            // interface member cannot be called by its simple name, so this does not recurse.
            this.Reset();
        }

        long IUniqueIdGenerator.GetNext(bool bMarkAsUsed)
        {
            return this.GetNext(bMarkAsUsed);
        }

        void IUniqueIdGenerator.Use(long nId)
        {
            this.Use(nId);
        }

        bool IUniqueIdGenerator.IsUsed(long nId)
        {
            return this.IsUsed(nId);
        }

        void IUniqueIdGenerator.RestoreFromString(string st)
        {
            this.RestoreFromString(st);
        }

        string IUniqueIdGenerator.StoreToString()
        {
            // The cast binds the call to the base class's StoreToString rather than this explicit
            // implementation.
            return (this as DefaultUniqueIdGenerator).StoreToString();
        }
        #endregion
    }
}
