/*
 * Makes the inherited id generator usable as an IUniqueIdGenerator by implementing six of its
 * members explicitly, each forwarding to the inherited method of the same name.
 */
using PELTELOR.ElreVia.Core.Objects;

namespace PELTELOR.ElreVia.TransitionObject
{
	class LocalUniqueIdGenerator : DefaultUniqueIdGenerator, IUniqueIdGenerator
	{
		#region IUniqueIdGenerator Members
		void IUniqueIdGenerator.Reset()
		{
			// this.Reset() binds to the inherited method, not to this explicit implementation, so
			// the call does not recurse.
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
			return this.StoreToString();
		}
		#endregion
	}
}
