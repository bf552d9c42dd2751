/*
 * Puts a set of structured view nodes in an order where shallower levels come first and siblings
 * follow their child index. The constructor wraps each node with its input position and links each
 * wrapper to its parent's wrapper when that parent is also in the set. It then sorts once.
 * Afterwards the list can be read by index, copied to an ArrayList or shortened with RemoveAt.
 */
using System;
using System.Collections;
using PELTELOR.ElreVia.Core.Objects;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.ObjectManager
{
    internal class SortedSVNodeListAdapter
    {
        public SortedSVNodeListAdapter(System.Collections.Generic.IEnumerable<ISVNode> nodes) : this((IEnumerable)nodes)
        {
        }

        public SortedSVNodeListAdapter(IEnumerable nodes)
        {
            if (nodes == null)
            {
                // A null input leaves an empty list instead of throwing.
                return;
            }
            int iPosition = 0;
            LDictionary<Guid, SVNodeAndPosition> mapGuidToNode = new LDictionary<Guid, SVNodeAndPosition>();
            foreach (ISVNode svNode in nodes)
            {
                SVNodeAndPosition snap = new SVNodeAndPosition(svNode, iPosition);
                _list.Add(snap);
                iPosition++;

                // The map lets the second pass find parent wrappers by object guid. A repeated
                // guid keeps only the last wrapper in the map, but every wrapper stays in the
                // list.
                mapGuidToNode[svNode.ObjectGuid] = snap;
            }

            foreach (SVNodeAndPosition snap in _list)
            {
                if (snap.Node.Parent != null)
                {
                    SVNodeAndPosition parentNode;
                    mapGuidToNode.TryGetValue(snap.Node.Parent.ObjectGuid, out parentNode);
                    if (parentNode != null)
                    {
                        snap.Parent = parentNode;
                    }
                }
            }

            _list.Sort();
        }

        public ArrayList ToArrayList()
        {
            ArrayList tmpList = new ArrayList();
            foreach (SVNodeAndPosition svNodeAndPosition in _list)
            {
                tmpList.Add(svNodeAndPosition.Node);
            }
            return tmpList;
        }

        public int Count
        {
            get { return _list.Count; }
        }

        public ISVNode this[int index]
        {
            get 
            {
                return _list[index].Node;
            }
        }

        public void RemoveAt(int index)
        {
            _list.RemoveAt(index);
        }

        private readonly LList<SVNodeAndPosition> _list = new LList<SVNodeAndPosition>();

        private class SVNodeAndPosition : IComparable<SVNodeAndPosition>
        {
            public ISVNode Node { get; private set; }
            public int Index { get; private set; }
            public SVNodeAndPosition Parent { get; set; }
            public int Level { get; private set; }
            public int Position { get; private set; }

            public SVNodeAndPosition(ISVNode node, int position)
            {
                Node = node;
                Index = node.Index;
                // Nodes that are not SVNode instances get level 0 and so sort with the top level.
                Level = (node is SVNode) ? ((SVNode) node).Level : 0;
                Position = position;
            }

            /// <summary>
            /// Orders by level first. Nodes under the same parent guid come next: those with a
            /// negative index come first, in input order, and the rest follow by index. Otherwise
            /// their parent wrappers are compared, and a node with no parent wrapper comes first.
            /// For example, siblings with indexes 3 and -1 put the -1 node first.
            /// </summary>
            public int CompareTo(SVNodeAndPosition other)
            {
                if (this == other)
                {
                    return 0;
                }
                if (Level != other.Level)
                {
                    return Level - other.Level;
                }

                Guid snapNodeGuid = (Node.Parent != null) ? Node.Parent.ObjectGuid : Guid.Empty;
                Guid otherNodeGuid = (other.Node.Parent != null) ? other.Node.Parent.ObjectGuid : Guid.Empty;
                if (snapNodeGuid == otherNodeGuid)
                {
                    if (Index < 0 && other.Index < 0)
                    {
                        return Position - other.Position;
                    }
                    if (Index < 0)
                    {
                        return -1;
                    }
                    if (other.Index < 0)
                    {
                        return 1;
                    }
                    return Index - other.Index;
                }

                if (Parent != null && other.Parent != null)
                {
                    int cmpRes = Parent.CompareTo(other.Parent);
                    if (cmpRes != 0)
                    {
                        return cmpRes;
                    }
                }
                else if (Parent == null && other.Parent != null)
                {
                    return -1;
                }
                else if (Parent != null && other.Parent == null)
                {
                    return 1;
                }

                // Nodes with different parents whose parent wrappers compare equal, or that both
                // lack one, count as equal, so the sort decides their relative order.
                return 0;
            }
        }
    }
}
