/*
 * Holds the client-side state of a monitoring session: watched expressions, forced values and
 * queued changes. Add, remove, suspend and resume requests are only queued. UpdateWatchList later
 * applies them, marks newly added expressions as forced when the ForceList has an entry for their
 * address, and empties the queues. Clear unregisters watched and queued expressions from the
 * Monitoring object before emptying the lists. The static helpers size a string force value to its
 * target variable and check a read result's length.
 */
using System;
using System.Diagnostics;
using PELTELOR.ElreVia.Core.Online;
using PELTELOR.ElreVia.Utilities;
using PELTELOR.ElreVia.Core.LanguageModel;

namespace PELTELOR.ElreVia.OnlineManager
{
	internal class MonitoringHelper
	{
		private readonly WatchList _watchList = new WatchList();
		private readonly ForceList _forceList;
		private readonly LList<MonitoringExpressionAction> _watchChanges = new LList<MonitoringExpressionAction>();
		private readonly LList<IMonitoringExpression> _stateChangedList = new LList<IMonitoringExpression>();
		private IAsyncResult _asyncResult;
		private DateTime _timeStamp = DateTime.Now;
		/// <summary>
		/// Terminator bytes of a single-byte STRING; GetPreparedRawValue uses 2 for WSTRING.
		/// </summary>
		private const int STRING_NULL_TERMINATOR = 1;
		#region class MonitoringExpressionAction
		private class MonitoringExpressionAction
		{
			private readonly IMonitoringExpression _monexp;
			private readonly bool _bAdd;

			public MonitoringExpressionAction(IMonitoringExpression monexp, bool bAdd)
			{
				_monexp = monexp;
				_bAdd = bAdd;
			}

			public IMonitoringExpression MonitoringExpression
			{
				get { return _monexp; }
			}

			public bool AddExpression
			{
				get { return _bAdd; }
			}
		}
		#endregion class MonitoringExpressionAction
		public MonitoringHelper(TargetByteOrder bo)
		{	
			_forceList = new ForceList(bo);
		}

		public void AddMonitoringExpression(IMonitoringExpression monexp)
		{
			_watchChanges.Add(new MonitoringExpressionAction(monexp, true));
		}
		public void RemoveMonitoringExpression(IMonitoringExpression monexp)
		{
			_watchChanges.Add(new MonitoringExpressionAction(monexp, false));
		}

		/// <summary>
		/// Suspend and resume only record a state change, which makes the next UpdateWatchList
		/// report a change even when no additions or removals are queued.
		/// </summary>
		public void SuspendFlowExpression(IMonitoringExpression monexp)
		{
			_stateChangedList.Add(monexp);
		}
		public void ResumeFlowExpression(IMonitoringExpression monexp)
		{
			_stateChangedList.Add(monexp);
		}

		public void Clear(Monitoring monitor)
		{
			// Removal failures are ignored so that one unregistered expression does not stop the
			// cleanup of the rest.
			foreach (IMonitoringExpression monexp in _watchList.GetExpressions())
			{
				try
				{
					monitor.RemoveVarRef(monexp.VarRef);
				}
                catch { }  // expression not registered at target
			}
			foreach (MonitoringExpressionAction mea in _watchChanges)
			{
				try
				{
					monitor.RemoveVarRef(mea.MonitoringExpression.VarRef);
				}
                catch { }  // expression not registered at target
			}
			_watchChanges.Clear();
			_watchList.Clear();
			_forceList.Reset();
		}

		/// <summary>
		/// applies the pending additions and removals to the internal watchlist
		/// </summary>
		/// <returns>true if changes are detected</returns>
		public bool UpdateWatchList()
		{
			try
			{
				_watchList.ResetCache();
				if (_watchChanges.Count == 0 && _stateChangedList.Count == 0)
				{
					return false;
				}
				// Actions run in queue order, so an add followed by a remove of the same
				// expression leaves it unwatched.
				foreach (MonitoringExpressionAction mea in _watchChanges)
				{
					if (mea.AddExpression)
					{
						// Add Action
                        IMonitoringExpression monexp = mea.MonitoringExpression;
                        _watchList.Add(monexp);
                        if (_forceList.GetForceItem(monexp.VarRef.AddressInfo) != null)
                        {
							monexp.Forced = true;
						}
					}
					else
					{
                        _watchList.Remove(mea.MonitoringExpression);
                    }
				}
				_watchChanges.Clear();
				_stateChangedList.Clear();
				return true; 
			}
			catch(Exception ex)
			{
				// If an action throws, neither queue is cleared, so the next call replays the
				// whole queue on top of the partial update.
				Debug.WriteLine(ex);
				return false;
			}
		}

		internal WatchList WatchList
		{
			get { return _watchList; }
		}

		internal ForceList ForceList
		{
			get { return _forceList; }
		}

		internal IAsyncResult AsyncResult
		{
			get { return _asyncResult; }
			set { _asyncResult = value; }
		}

		internal DateTime TimeStamp
		{
			get { return _timeStamp; }
			set { _timeStamp = value; }
		}

		/// <summary>
		/// Only when forcing a string variable with an absolute address of known size does this
		/// return a zero-filled buffer of the full variable size holding the content without its
		/// terminator. The remaining target bytes are therefore written as zeros. Example: a STRING
		/// of Size 81 gives 80 usable bytes; a 6-byte prepared value copies 5 bytes into an 81-byte
		/// buffer. Otherwise, including a value longer than the usable length, the prepared value
		/// is returned unchanged.
		/// </summary>
		internal static byte[] GetPreparedRawValue(IMonitoringExpression var, bool bForce)
		{
			Debug.Assert(var != null);
			if (bForce && var.PreparedRawValue != null && var.VarRef != null && var.VarRef.WatchExpression != null)
			{
				int nTerminators = STRING_NULL_TERMINATOR;
				int nManipulatableLength = -1;
				bool bManipulateForce = false;
				if (var.VarRef.WatchExpression.Type is IStringType || var.VarRef.WatchExpression.Type is IWStringType) {
					if (var.VarRef.WatchExpression.Type is IWStringType)
					{
						nTerminators = 2;
					}
					if (var.VarRef.AddressInfo is IAbsoluteAddressInfo && var.VarRef.AddressInfo.Size > 0)
					{
						bManipulateForce = true;
						nManipulatableLength = var.VarRef.AddressInfo.Size - nTerminators;
					}
				}
				if (bManipulateForce)
				{
					try
					{
						int nContentSize = var.PreparedRawValue.Length;
						if (nContentSize <= nManipulatableLength)
						{
							// clear up the string bytes
							byte[] newForceVal = new byte[nManipulatableLength + nTerminators];
							System.Buffer.BlockCopy(var.PreparedRawValue, 0, newForceVal, 0, nContentSize - nTerminators);
							return newForceVal;
						}
					}
					catch (Exception ex)
					{
						// A prepared value shorter than the terminator count gives BlockCopy a
						// negative length, which throws; that lands here and the original value is
						// returned.
						Trace.WriteLine(ex.Message);
						// just continue without changing the prepared raw value
					}
				}
			}
			return var.PreparedRawValue;
		}
		/// <summary>
		/// Strings may come back shorter than the size the reader expects for the address; every
		/// other type must match it exactly.
		/// </summary>
		internal static bool UnexpectedValueSize(MonitoringReadResult mrr, IMonitoringServiceReader ms, IMonitoringExpression watch)
		{
			IExpression exp = watch.VarRef.WatchExpression;
			TypeClass tc = exp?.Type?.Class ?? TypeClass.None;
			int nValueSizeExpected = ms.GetResultValueSize(watch.VarRef.AddressInfo);
			if (tc == TypeClass.String || tc == TypeClass.WString)
            {
				return (mrr.Value.Length > nValueSizeExpected);
            }
			else
            {
				return (mrr.Value.Length != nValueSizeExpected);
            }
		}
	}
}
