using System.Collections.Generic;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.OnlineManager
{
	/// <summary>
	/// The expressions watched in one online session, in the order they were added. An expression
	/// added twice is watched once.
	/// </summary>
	internal class WatchList
	{
		private readonly LList<IMonitoringExpression> _expressions = new LList<IMonitoringExpression>();
		private IMonitoringExpression[] _cache;

		public void Add(IMonitoringExpression monexp)
		{
			if (!_expressions.Contains(monexp))
			{
				_expressions.Add(monexp);
				_cache = null;
			}
		}

		public void Remove(IMonitoringExpression monexp)
		{
			if (_expressions.Remove(monexp))
				_cache = null;
		}

		public void Clear()
		{
			_expressions.Clear();
			_cache = null;
		}

		/// <summary>Drops the array GetExpressions handed out, so the next call builds it anew.</summary>
		public void ResetCache()
		{
			_cache = null;
		}

		public IMonitoringExpression[] GetExpressions()
		{
			return _cache ?? (_cache = _expressions.ToArray());
		}

		public IEnumerable<IMonitoringExpression> AllExpressions => GetExpressions();

		public int Length => _expressions.Count;
	}
}
