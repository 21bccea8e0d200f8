using Twaddle.Interface;
using Twaddle.UI.Utilities;

namespace Twaddle.UI.PeriodicUpdater
{
    /// <summary>
    /// Wraps a Task inside a Command whilst ensuring thread safety
    /// </summary>
    /// <remarks>
    /// Note that lock is needed for the actual duration of the task
    /// since we can't know when a task finishes.
    /// </remarks>
    class TaskCommand : ICommand<int>
    {
        private ITask fTask;
        private ILock fLock;

        public TaskCommand(ITask task, ILock locker)
        {
            fTask = task;
            fLock = locker;
        }

        public string Id
        {
            get { return string.Format("PeriodicUpdate_{0}", fTask.GetType().Name); }
        }

        /// <summary>
        /// The lock is held until the task returns, so tasks sharing this lock never overlap.
        /// Always reports success with result 0.
        /// </summary>
        public bool Perform(out int result)
        {
            result = 0;

            using (new LockBlock(fLock))
            {
                fTask.Perform();
            }

            return true;
        }

        public bool RequiresNetwork
        {
            get { return false; }
        }
    }
}
