/*
 * Search progress shared between threads. Start sets the total and clears the count, Add raises
 * the total as more work appears, Increment counts one finished step and Stop clears Running. Each
 * change is made under the lock, and Updated is raised after the lock is released.
 */
namespace PELTELOR.ElreVia.CrossReferenceView
{
	/// <summary>
	/// Progress of the running search: the number of steps expected and done.
	/// </summary>
	internal class Progress
	{
		private readonly object _lock = new object();

		public int Total { get; private set; }

		public int Current { get; private set; }

		public bool Running { get; private set; }

		public event ProgressUpdated Updated;

		public void Start(int nTotal)
		{
			lock (_lock)
			{
				Total = nTotal;
				Current = 0;
				Running = true;
			}
			Updated?.Invoke();
		}

		public void Stop()
		{
			lock (_lock)
			{
				Running = false;
			}
			Updated?.Invoke();
		}

		public void Add(int nCount)
		{
			lock (_lock)
			{
				Total += nCount;
			}
			Updated?.Invoke();
		}

		public void Increment()
		{
			lock (_lock)
			{
				Current++;
			}
			Updated?.Invoke();
		}
	}
}
