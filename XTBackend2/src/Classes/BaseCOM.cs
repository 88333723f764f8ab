using System;
using System.Threading;
using XTBackend2.Helper;

namespace XTBackend2.Classes
{
	/// <summary>
	/// Defines the <see cref="BaseCOM" />
	/// </summary>
	public abstract class BaseCOM
	{
		/// <summary>
		/// Defines the _refCounter
		/// </summary>
		private static int _refCounter;

		/// <summary>
		/// Defines the RefCountZero
		/// </summary>
		public static event EventHandler RefCountZero;
		/// <summary>
		/// Gets the RefCount
		/// </summary>
		public static int RefCount
		{
			get { return _refCounter; }
		}
		/// <summary>
		/// Initializes a new instance of the <see cref="BaseCOM"/> class.
		/// </summary>
		protected BaseCOM()
		{
			// Counts every live instance across all subclasses, not COM references.
			Interlocked.Increment(ref _refCounter);
		}

		/// <summary>
		/// Finalizes an instance of the <see cref="BaseCOM"/> class.
		/// </summary>
		~BaseCOM()
		{
			// Decrement happens on the finalizer thread, so RefCountZero fires at
			// garbage-collection time rather than on release, and on that thread.
			if (Interlocked.Decrement(ref _refCounter) == 0)
			{
				EventHandler handler = RefCountZero;
				if (handler != null) handler.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
