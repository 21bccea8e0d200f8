using System;
using System.Threading;
using System.Collections.Generic;

using Twaddle.Interface;

namespace Twaddle.UI.PeriodicUpdater
{
	/// <summary>
	/// Just looks for AsyncTasks that are ready to be run.
	/// </summary>
	class AsyncTaskReadyFinder
	{
		/// <summary>
		/// If, after 2 minutes the given AsyncTask is to be ran,
		/// the task is considered Ready.
		/// </summary>
		/// <param name="task"></param>
		/// <returns></returns>
		public bool Match(AsyncTask task)
		{
			// A task with an interval of zero or less is never ready and never next.
			if (task.Interval > 0)
			{
				DateTime nextUpdate = task.NextUpdate;
				DateTime now = DateTime.Now;

				// Overdue tasks give a negative difference, so they count as ready. A task due in
				// 90 seconds gives 1.5, which is under 2, so it is ready.
				return (nextUpdate.Subtract(now).TotalMinutes < kTimeBuffer);
			}

			return false;
		}

		private int kTimeBuffer = 2;
	}

	/// <summary>
	/// Just looks for AsyncTasks that are not ready to be run.
	/// </summary>
	class AsyncTaskNextFinder
	{
		/// <summary>
		/// If after 2 minutes the given AsyncTask is not to be ran,
		/// the task is considered to be Next.
		/// </summary>
		/// <param name="task"></param>
		/// <returns></returns>
		public bool Match(AsyncTask task)
		{
			if (task.Interval > 0)
			{
				DateTime nextUpdate = task.NextUpdate;
				DateTime rangeEnd = DateTime.Now.AddMinutes(kTimeBuffer);

				// This is the complement of the ready check: a task matches only if it is due more
				// than 2 minutes from now.
				return (nextUpdate > rangeEnd);
			}

			return false;
		}

		private int kTimeBuffer = 2;
	}

	/// <summary>
	/// Matches any AsyncTask that has the given name.
	/// </summary>
	class AsyncTaskNameFinder
	{
		public AsyncTaskNameFinder(string name)
		{
			fName = name;
		}

		public bool Match(AsyncTask task)
		{
			// The match is exact and case-sensitive.
			return task.Name == fName;
		}

		private string fName;
	}

	/// <summary>
	/// Holds on to an ITask instance, it's current configured interval and when the next update should occur.
	/// </summary>
	class AsyncTask : IComparable<AsyncTask>, IDisposable, ILock
	{
		public AsyncTask(string name, ITask task, int interval)
		{
			fName = name;
			fWait = new ManualResetEvent(false);
			fTask = task;
			fInterval = interval;

			// Scheduling starts here, so the first run comes one interval after construction, not
			// immediately.
			Reschedule();
		}

		/// <summary>
		/// Allows us to sort a list of AsyncTask instances by their next update date.
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public int CompareTo(AsyncTask other)
		{
			// Tasks with equal NextUpdate compare as 0, so their order after a sort is not fixed.
			return fNextUpdate.CompareTo(other.fNextUpdate);
		}

		#region Properties

		public string Name
		{
			get { return fName; }
		}

		public DateTime NextUpdate
		{
			get { return fNextUpdate; }
		}

		public int Interval
		{
			get { return fInterval; }
			// Changing the interval does not move NextUpdate until Reschedule is called.
			set { fInterval = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Adds DateTime.Now with the number of minutes that this task will sleep and stores
		/// it into NextUpdate.
		/// </summary>
		public void Reschedule()
		{
			// The next run is counted from now, not from the previous NextUpdate. With an interval
			// of 15, the next run is now plus 15 minutes, so run times drift by however long
			// execution took.
			fNextUpdate = DateTime.Now.AddMinutes(fInterval);
		}

		/// <summary>
		/// Queues the contained task on the command queue. This execution will block
		/// the further execution of the work queue, meaning there is only ever one
		/// task running at any one time.
		/// </summary>
		public void Perform()
		{
			// The event is reset before queueing, so a Wait issued after this blocks until Set is
			// called.
			this.Reset();

			MiniDI.Container.Resolver.Resolve<ICommandQueue>().Queue<int>(new TaskCommand(
				fTask,
				this));
		}

		/// <summary>
		/// Tidies up the held task and wait instance and suppresses finalization.
		/// </summary>
		public void Dispose()
		{
			// After Dispose, fWait is null, so Set, Reset and Wait throw a NullReferenceException.
			fTask = null;

			fWait.Close();
			fWait = null;

			GC.SuppressFinalize(this);
		}

		#endregion

		#region ILock Members

		public void Set()
		{
			fWait.Set();
		}

		public void Reset()
		{
			fWait.Reset();
		}

		public void Wait()
		{
			fWait.WaitOne();
		}

		#endregion

		#region Fields

		private string fName;
		private ManualResetEvent fWait;
		private ITask fTask;
		private DateTime fNextUpdate;
		private int fInterval;		

		#endregion
	}
}
