// Stand-in for the IDE's POU object (PELTELOR.ElreVia.POUObject): a program, function block or
// function in structured text. It keeps its declaration and implementation as two texts; the
// stand-in compiler (LanguageModelManager) reads them through Interface and Implementation.
using System;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.ImplementationObject;
using PELTELOR.ElreVia.STObject;
using PELTELOR.ElreVia.TextDocument;
using PELTELOR.ElreVia.VarDeclObject;

namespace PELTELOR.ElreVia.POUObject
{
    [TypeGuid("{6f2a9c41-d8e3-4b75-9a16-0c4e7b3d5f82}")]
    [StorageVersion("3.3.0.0")]
    public class POU : GenericObject2, IPOUObject
    {
        [DefaultSerialization("Declaration")] private string _stDeclaration = string.Empty;
        [DefaultSerialization("Implementation")] private string _stImplementation = string.Empty;

        public IMetaObject MetaObject { get; set; }

        /// <summary>The declaration text; a new POU declares a PROGRAM of its name.</summary>
        public string Declaration
        {
            get { return string.IsNullOrEmpty(_stDeclaration) && MetaObject != null ? "PROGRAM " + MetaObject.Name + "\nVAR\nEND_VAR\n" : _stDeclaration; }
            set { _stDeclaration = value ?? string.Empty; }
        }

        public string ImplementationText
        {
            get { return _stImplementation; }
            set { _stImplementation = value ?? string.Empty; }
        }

        public IVarDeclObject Interface => new DeclarationPart(this);

        public IImplementationObject Implementation
        {
            get { return new STPart(this); }
            set { ImplementationText = value?.GetImplementationSnippet() ?? string.Empty; }
        }

        public Guid Namespace => Guid.Empty;
        public IEmbeddedObject[] EmbeddedObjects => new IEmbeddedObject[] { new STPart(this) };
        public IUniqueIdGenerator UniqueIdGenerator => null;
        public bool CheckName(string stName) => !string.IsNullOrEmpty(stName);
        public bool CanRename => true;
        public string GetPositionText(long nPosition) => MetaObject?.Name ?? string.Empty;
        public bool AcceptsParentObject(IObject parentObject) => parentObject != null;
        public bool AcceptsChildObject(Type childObjectType) => true;
        public int CheckRelationships(IObject parentObject, IObject[] childObjects) => 0;
        /// <summary>The text at a position of the stand-in editor (declaration line n: position id n,
        /// implementation line n: LanguageModelManager.ImplementationPositionBase + n): the word there when
        /// bWord (position and length are moved to it), the nLength characters there, or else the whole line.</summary>
        public string GetContentString(ref long nPosition, ref int nLength, bool bWord = false)
        {
            Utilities.PositionHelper.SplitPosition(nPosition, out long positionId, out short offset);
            bool impl = positionId >= Core.LanguageModel.LanguageModelManager.ImplementationPositionBase;
            string[] lines = (impl ? ImplementationText : Declaration).Replace("\r\n", "\n").Split('\n');
            long line = positionId - (impl ? Core.LanguageModel.LanguageModelManager.ImplementationPositionBase : 0);
            if (line < 0 || line >= lines.Length)
                return null;
            string text = lines[line];
            int start = Math.Max(0, Math.Min((int)offset, text.Length));
            if (bWord && nLength <= 0)
            {
                int end = start;
                while (start > 0 && (char.IsLetterOrDigit(text[start - 1]) || text[start - 1] == '_')) start--;
                while (end < text.Length && (char.IsLetterOrDigit(text[end]) || text[end] == '_')) end++;
                nPosition = Utilities.PositionHelper.CombinePosition(positionId, (short)start);
                nLength = end - start;
                return text.Substring(start, end - start);
            }
            if (nLength > 0)
                return text.Substring(start, Math.Min(nLength, text.Length - start));
            return text;
        }

        private class TextOf : ITextDocument
        {
            private readonly Func<string> _get;
            private readonly Action<string> _set;
            public TextOf(Func<string> get, Action<string> set) { _get = get; _set = set; }
            public void SetUniqueIdGenerator(IUniqueIdGenerator idGenerator) { }
            public string Text { get => _get(); set => _set(value); }
        }

        private class DeclarationPart : ITextVarDeclObject
        {
            private readonly POU _pou;
            public DeclarationPart(POU pou) { _pou = pou; }
            public ITextDocument TextDocument => new TextOf(() => _pou.Declaration, v => _pou.Declaration = v);
            public string GetDeclarationSnippet() => _pou.Declaration;
        }

        private class STPart : ISTImplementationObject
        {
            private readonly POU _pou;
            public STPart(POU pou) { _pou = pou; }
            public ITextDocument TextDocument => new TextOf(() => _pou.ImplementationText, v => _pou.ImplementationText = v);
            public IObject OwnerObject { get => _pou; set { } }
            public string GetImplementationSnippet() => _pou.ImplementationText;
            public string GetDeclarationSnippet() => _pou.Declaration;
            public string GetPositionText(long nPosition) => _pou.GetPositionText(nPosition);
            public string GetContentString(ref long nPosition, ref int nLength, bool bWord) => null;
        }
    }
}
