// Stand-in for the IDE's structured-text implementation object (PELTELOR.ElreVia.STObject): the
// ST body of an object that embeds it (a transition, an action ...), stored with its owner. Its
// positions are line numbers as position ids with the column as offset; find and replace go
// through its text.
using System;
using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Components;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.TextDocument;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.STObject
{
    [TypeGuid("{895209BB-699D-457E-95F3-555534E6FA6D}")]
    [StorageVersion("3.3.0.0")]
    public class STImplementationObject : GenericObject2, ISTImplementationObject, IFindReplace2
    {
        [DefaultSerialization("Text")] private string _stText = string.Empty;

        public STImplementationObject()
        {
        }

        public STImplementationObject(string stText)
        {
            _stText = stText ?? string.Empty;
        }

        public ITextDocument TextDocument => new Document(this);

        public IObject OwnerObject { get; set; }

        public string GetImplementationSnippet() => _stText;

        public string GetDeclarationSnippet() => null;

        public string GetPositionText(long nPosition)
        {
            PositionHelper.SplitPosition(nPosition, out long nLine, out short nColumn);
            return "line " + (nLine + 1) + ", column " + (nColumn + 1);
        }

        /// <summary>The nLength characters at the position, or the rest of its line.</summary>
        public string GetContentString(ref long nPosition, ref int nLength, bool bWord)
        {
            int nIndex = IndexOf(nPosition);
            if (nIndex < 0)
                return null;
            int nEnd = nLength > 0 ? Math.Min(_stText.Length, nIndex + nLength) : _stText.IndexOf('\n', nIndex) < 0 ? _stText.Length : _stText.IndexOf('\n', nIndex);
            return _stText.Substring(nIndex, nEnd - nIndex);
        }

        public SearchableTextBlock[] GetSearchableTextBlocks() => GetSearchableTextBlocks(0, -1);

        /// <summary>One block with the text from the position, nLength characters (all for a negative length).</summary>
        public SearchableTextBlock[] GetSearchableTextBlocks(long nPosition, int nLength)
        {
            int nStart = IndexOf(nPosition);
            if (nStart < 0)
                return new SearchableTextBlock[0];
            int nEnd = nLength < 0 ? _stText.Length : Math.Min(_stText.Length, nStart + nLength);
            var ids = new List<long>();
            var offsets = new List<int>();
            long nLine = 0;
            int nLineStart = 0;
            for (int i = 0; i < nEnd; i++)
            {
                if (i >= nStart)
                {
                    ids.Add(nLine);
                    offsets.Add(i - nLineStart);
                }
                if (_stText[i] == '\n')
                {
                    nLine++;
                    nLineStart = i + 1;
                }
            }
            return new[] { new SearchableTextBlock { Text = _stText.Substring(nStart, nEnd - nStart), PositionIds = ids.ToArray(), PositionOffsets = offsets.ToArray() } };
        }

        public void Replace(long nPosition, int nLength, string stReplacement)
        {
            int nIndex = IndexOf(nPosition);
            if (nIndex < 0 || nIndex + nLength > _stText.Length)
                throw new ArgumentOutOfRangeException(nameof(nPosition));
            _stText = _stText.Substring(0, nIndex) + stReplacement + _stText.Substring(nIndex + nLength);
        }

        /// <summary>The index in the text of a position (line, column), or -1.</summary>
        private int IndexOf(long nPosition)
        {
            PositionHelper.SplitPosition(nPosition, out long nLine, out short nColumn);
            int nIndex = 0;
            for (long l = 0; l < nLine; l++)
            {
                nIndex = _stText.IndexOf('\n', nIndex) + 1;
                if (nIndex <= 0)
                    return -1;
            }
            return nIndex + nColumn <= _stText.Length ? nIndex + nColumn : -1;
        }

        private class Document : ITextDocument
        {
            private readonly STImplementationObject _owner;

            public Document(STImplementationObject owner) { _owner = owner; }

            public void SetUniqueIdGenerator(Core.Objects.IUniqueIdGenerator idGenerator) { }

            public string Text
            {
                get { return _owner._stText; }
                set { _owner._stText = value ?? string.Empty; }
            }
        }
    }
}
