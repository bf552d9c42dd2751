/*
 * Runs cross reference searches in the background and reports the current one's outcome on the
 * primary thread. StartSearch cancels any running request, takes a slot from a semaphore of five,
 * and starts progress. It then creates a request whose completion and progress callbacks come back
 * to this class. OnSearchCompleted returns the slot and raises Done with the root nodes, or
 * Cancelled when none are given. Callbacks from a request that is no longer the running one are
 * ignored, so a superseded search cannot replace a newer result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PELTELOR.ElreVia.Core.LanguageModel;
using System.Diagnostics.CodeAnalysis;
using PELTELOR.ElreVia.Core.Messages;
using PELTELOR.ElreVia.Utilities;

namespace PELTELOR.ElreVia.CrossReferenceView
{
	internal class CrossReferenceSearchAgent
	{
		/// <summary>
		/// A slot is taken in StartSearch and returned in OnSearchCompleted, so a cancelled request
		/// keeps its slot until it actually finishes.
		/// </summary>
		private readonly SemaphoreSlim _maxParallelSearches = new SemaphoreSlim(5);

		private CrossReferenceSearchRequest _runningRequest;

		internal Progress Progress { get; } = new Progress();

		/// <summary>
		/// Subscribers to Done and Cancelled are stored in WeakMulticastDelegate fields.
		/// </summary>
		WeakMulticastDelegate _searchDone;
		public event SearchDone Done
		{ 
			add
			{ 
				_searchDone = WeakMulticastDelegate.CombineUnique(_searchDone, value);
			} 
			remove
			{ 
				_searchDone = WeakMulticastDelegate.Remove(_searchDone, value); 
			} 
		}

		WeakMulticastDelegate _searchCancelled;
		public event SearchCancelled Cancelled
		{
			add
			{
				_searchCancelled = WeakMulticastDelegate.CombineUnique(_searchCancelled, value);
			}
			remove
			{
				_searchCancelled = WeakMulticastDelegate.Remove(_searchCancelled, value);
			}
		}

		private void OnSearchCompleted(CrossReferenceSearchRequest source, CrossRefNode[] rootNodes)
		{ 
			_maxParallelSearches.Release();

			WeakMulticastDelegate searchDone = _searchDone;
			WeakMulticastDelegate searchCancelled = _searchCancelled; 
					
			if (null != searchDone
				|| null != _searchCancelled )
			{ 
				Common.InvokeInPrimaryThreadSync(() => 
				{ 
					// Runs synchronously on the primary thread, where the running request is
					// compared and then cleared.
					if ( ReferenceEquals(source, _runningRequest) )
					{
						Progress.Stop();
						if (rootNodes != null)
							searchDone?.Invoke(new object[] { rootNodes });
						else
							searchCancelled?.Invoke();
						_runningRequest = null;
					}
				}); 
			}
		}

		private void OnProgressAdd(CrossReferenceSearchRequest source, int count)
		{ 
			if ( ReferenceEquals(source, _runningRequest) )
			{ 
				Progress.Add(count);
			}
		}

		private void OnProgressIncrement(CrossReferenceSearchRequest source)
		{ 
			if ( ReferenceEquals(source, _runningRequest) )
			{ 
				Progress.Increment();
			}
		}

		public void CancelSearch()
		{
			if ( null != _runningRequest )
			{
				_runningRequest.Cancel();
			}
		}

		public void Search( string searchString )
		{
			StartSearch( searchString, 
						 (request) => 
							{
								var precompileContextList = Common.GetPrecompileContexts();
								// Picks the search by its input. A single matching entry comes
								// first; then a leading "%" means an address such as "%IX0.0";
								// then "*" or "?" means a wildcard search; anything else is a
								// plain symbol search.
								SearchEntry match = CrossReferenceSearcher.TryGetSingleMatchingEntry(searchString);
								IEnumerable<SearchEntry> symbolesList;

								symbolesList = Common.GetSearchEntriesToSearch(match);

								if (null != match)
									return CrossReferenceSearcher.FindCrossReferences(symbolesList, request);
								else if (searchString.StartsWith("%"))
									return CrossReferenceSearcher.FindCrossReferencesForAddress(searchString, request);
								else if ((searchString.Contains("*")) || (searchString.Contains("?")))
									return CrossReferenceSearcher.FindCrossReferencesWithWildcards(searchString, precompileContextList, request);
								else
									return CrossReferenceSearcher.FindCrossReferencesForSymbol(searchString, precompileContextList, request);
							} ); 
		}

		public void SearchCrossReferencesForSymbols( string searchCaption, IEnumerable<SearchEntry> symbols )
		{ 
			// Duplicate entries are removed before the search starts.
			StartSearch( searchCaption, (request) => 
											CrossReferenceSearcher.FindCrossReferences(symbols.Distinct(), request) );
		}

		private void StartSearch( string caption, SearchFunction searchFunction )
		{
			// Forcibly abort a previous search.
			if ( null != _runningRequest )
			{ 
				_runningRequest.Cancel();
			}

			// If no slot frees up within half a second, the new search is not started, though the
			// previous request has already been cancelled.
			if ( !_maxParallelSearches.Wait(TimeSpan.FromSeconds(0.5)) ) return;

			Progress.Start(1);
			_runningRequest = new CrossReferenceSearchRequest( caption, 
															   searchFunction, 
															   OnSearchCompleted, 
															   OnProgressAdd, 
															   OnProgressIncrement );
		}
	}
}
