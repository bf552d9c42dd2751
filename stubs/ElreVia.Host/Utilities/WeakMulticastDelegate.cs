// Stand-in for the IDE's weak multicast delegate: handlers are held by weak reference to their
// target, so a subscriber can be collected without unsubscribing.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PELTELOR.ElreVia.Utilities
{
    public sealed class WeakMulticastDelegate
    {
        private readonly List<Entry> _entries;

        private WeakMulticastDelegate(List<Entry> entries) { _entries = entries; }

        private sealed class Entry
        {
            public WeakReference Target;
            public MethodInfo Method;
            public bool IsStatic;

            public bool Matches(Delegate d) => Method == d.Method && (IsStatic ? d.Target == null : ReferenceEquals(Target.Target, d.Target));
        }

        private static IEnumerable<Entry> EntriesOf(Delegate d)
        {
            foreach (Delegate single in d.GetInvocationList())
                yield return new Entry { Target = single.Target == null ? null : new WeakReference(single.Target), Method = single.Method, IsStatic = single.Target == null };
        }

        public static WeakMulticastDelegate CombineUnique(WeakMulticastDelegate weak, Delegate d)
        {
            if (d == null)
                return weak;
            var entries = weak == null ? new List<Entry>() : new List<Entry>(weak._entries);
            foreach (Entry e in EntriesOf(d))
                if (!entries.Any(x => x.Method == e.Method && (e.IsStatic ? x.IsStatic : ReferenceEquals(x.Target?.Target, e.Target.Target))))
                    entries.Add(e);
            return new WeakMulticastDelegate(entries);
        }

        public static WeakMulticastDelegate Remove(WeakMulticastDelegate weak, Delegate d)
        {
            if (weak == null || d == null)
                return weak;
            var entries = weak._entries.Where(e => !d.GetInvocationList().Any(e.Matches)).ToList();
            return entries.Count == 0 ? null : new WeakMulticastDelegate(entries);
        }

        /// <summary>Calls every handler whose target is still alive; the result of the last one.</summary>
        public object Invoke(params object[] args)
        {
            object result = null;
            foreach (Entry e in _entries.ToArray())
            {
                object target = e.IsStatic ? null : e.Target.Target;
                if (!e.IsStatic && target == null)
                    continue;
                try { result = e.Method.Invoke(target, args); }
                catch (TargetInvocationException ex) { throw ex.InnerException ?? ex; }
            }
            return result;
        }
    }
}
