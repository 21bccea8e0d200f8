/*
 * Runs task plugins on a schedule from a single static timer. The static constructor creates the
 * task list, subscribes to settings changes and starts a repeating LargeIntervalTimer.
 * RegisterTasks then adds one AsyncTask for each enabled task plugin. ScheduleUpdate sets the
 * timer to the whole minutes left until the next pending task. On each tick, every ready task is
 * started, all of them are waited on, each is rescheduled, and the timer is set again. All access
 * to fTasks is under its lock, because ticks and settings changes can arrive on other threads.
 * Finish stops the timer and waits for a running tick before disposing the tasks.
 */
using System;
using System.Collections.Generic;
using Twaddle.Interface;
using Twaddle.UI.Utilities;
using OpenNETCF;
using System.Threading;

namespace Twaddle.UI.PeriodicUpdater
{
    public class Manager
    {
        static Manager()
        {
            fTasks = new List<AsyncTask>();

            // A settings change whose key matches a task's name changes that task's interval and
            // moves the timer.
            AppSettings.SettingsChanged += new AppSettings.SettingsChangedHandler(AppSettings_SettingsChanged);

            fUpdate = new OpenNETCF.WindowsCE.LargeIntervalTimer();
            fUpdate.OneShot = false;
            fUpdate.Tick += new EventHandler(fUpdate_Tick);
            // The timer starts before any task is registered. A tick before RegisterTasks finds an
            // empty list and does nothing but recompute the schedule.
            fUpdate.Enabled = true;
        }

        public static void Init()
        {
        }

        public static void Finish()
        {
            fUpdate.Enabled = false;
            fUpdate.Tick -= new EventHandler(fUpdate_Tick);

            // fIsTicking is cleared only when a tick ends, thrown or not, so this spins until the
            // last batch has run and been rescheduled.
            while (fIsTicking)
            {
                Thread.Sleep(200);
            }

            Thread.Sleep(2000);
            lock (fTasks)
            {
                foreach (AsyncTask task in fTasks)
                {
                    task.Dispose();
                }

                fTasks.Clear();
            }

            fUpdate.Dispose();

        }

        public static void RegisterTasks()
        {
            MiniDI.Container.Resolver.Resolve<UI.Events.IEventRaiser>();
            IAppSettings settings = MiniDI.Container.Resolver.Resolve<IAppSettings>();

            lock (fTasks)
            {
                foreach (Utilities.Plugin info in PluginFinder.Plugins<ITaskPlugin>())
                {
                    // A plugin with no stored enable flag counts as enabled.
                    if (settings.Get<bool>(Constants.Settings.Plugins.EnableKey(info), true) == true)
                    {
                        string intervalKey = Constants.Settings.Plugins.Task.IntervalKey(info);
                        ITaskPlugin plugin = info.CreateInstance<ITaskPlugin>();
                        IDependencyResolver resolver = MiniDI.Container.ResolverFor(info, plugin);
                        plugin.Initialise(resolver);
                        // The task is named by its interval key, which is what lets
                        // AppSettings_SettingsChanged find it when that key changes. Without a
                        // stored interval, the plugin's DefaultInterval is used.
                        fTasks.Add(new AsyncTask(
                            intervalKey,
                            plugin.InstantiateTask(),
                            settings.Get<int>(intervalKey, plugin.DefaultInterval)));
                    }
                }
            }

            ScheduleUpdate();
        }

        private static void ScheduleUpdate()
        {
            lock (fTasks)
            {
                // Sorting uses AsyncTask's own ordering. After sorting, the tick's log message
                // treats fTasks[0] as the next task due.
                fTasks.Sort();

                AsyncTask next = fTasks.Find(new AsyncTaskNextFinder().Match);
                if (next != null)
                {
                    // Rounding up means the timer never fires before the task is due. For example,
                    // 2.1 minutes away gives a 3 minute interval. A task already overdue by 0.5
                    // minutes rounds to 0 minutes.
                    int minutes = (int)Math.Ceiling(next.NextUpdate.Subtract(DateTime.Now).TotalMinutes);

                    fUpdate.Interval = new TimeSpan(0, minutes, 0);
                    fUpdate.Enabled = true;
                }
                else
                {
                    OpenNETCF.Diagnostics.Trace2.WriteLine(string.Format("Manager::ScheduleUpdate: No task is configured to fire - disabling timer"));
                    fUpdate.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Only the key is used. The new interval is read back from AppSettings, and a key that
        /// names no task is ignored.
        /// </summary>
        private static void AppSettings_SettingsChanged(string key, Type type, object oldValue)
        {
            lock (fTasks)
            {
                AsyncTask task = fTasks.Find(new AsyncTaskNameFinder(key).Match);
                if (task != null)
                {
                    task.Interval = AppSettings.Get<int>(key);
                    task.Reschedule();
                    ScheduleUpdate();
                }
            }
        }

        private static void fUpdate_Tick(object state, EventArgs args)
        {
            // Finish polls this flag, and the finally block below clears it.
            fIsTicking = true;
            try
            {
            ILogger logger = MiniDI.Container.Resolver.Resolve<ILogger>();
            using (Common.Power.UnattendedMode unattendedMode = new Common.Power.UnattendedMode())
            {
                // Unattended mode and the two device power requirements are held for the whole
                // tick, and the using blocks release them in reverse order when it ends.
                using (Common.Power.DevicePowerRequirement disk = new Common.Power.DevicePowerRequirement("IPD0:", Common.Power.DevicePowerRequirement.PowerLevel.FullPower, true))
                {
                    using (Common.Power.DevicePowerRequirement tcp = new Common.Power.DevicePowerRequirement("TCP0:", Common.Power.DevicePowerRequirement.PowerLevel.FullPower, true))
                    {
                        List<AsyncTask> toFire;
                        lock (fTasks)
                        {
                            // Ready tasks are copied out under the lock, so performing and waiting
                            // happen without blocking settings changes.
                            toFire = fTasks.FindAll(new AsyncTaskReadyFinder().Match);
                            if (toFire.Count == 0 && fTasks.Count > 0)
                            {
                                logger.WriteMessage("Fired but no matching tasks - Next task at {0}", fTasks[0].NextUpdate.ToString("yyyy-MM-dd HH:mm:ss"));
                            }
                        }
                        foreach (AsyncTask task in toFire)
                        {
                            task.Perform();
                        }

                        // Every ready task is started before any is waited on, so the tasks run
                        // together and the tick lasts about as long as the slowest one.
                        foreach (AsyncTask task in toFire)
                        {
                            task.Wait();
                        }

                        foreach (AsyncTask task in toFire)
                        {
                            task.Reschedule();
                        }

                        // After rescheduling, the timer is set from the new earliest due time, or
                        // turned off when no task remains due.
                        ScheduleUpdate();
                    }
                }
            }
            }
            finally
            {
                // Cleared on every path, so Finish does not wait forever after a tick that threw.
                fIsTicking = false;
            }
        }

        private static bool fIsTicking;
        private static List<AsyncTask> fTasks;
        private static OpenNETCF.WindowsCE.LargeIntervalTimer fUpdate;
    }
}
