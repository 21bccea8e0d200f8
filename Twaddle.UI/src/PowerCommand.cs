/*
 * Wraps another command so that, while it runs, the device can be kept in unattended mode and two
 * network devices held at full power, each chosen by a constructor flag. Perform opens the
 * unattended-mode scope, then the network scope, runs the wrapped command inside both, and returns
 * its success flag and result. Any scope that was not requested is filled with a do-nothing
 * disposable, so the nesting stays the same either way.
 */
using System;
using Twaddle.Interface;
using Twaddle.Common.UI.Utilities;

namespace Twaddle.UI
{
    /// <summary>
    /// Decorator wrapper around any Command that allows the disabling
    /// of the devices power management and/or keeping the network adapters powered
    /// </summary>
    public class PowerCommand<T> : ICommand<T>
    {
        private ICommand<T> fCommand;
        private bool fUnattendedMode;
        private bool fRequireNetwork;

        public PowerCommand(ICommand<T> command, bool unattendedMode, bool requireNetwork)
        {
            fCommand = command;
            fUnattendedMode = unattendedMode;
            fRequireNetwork = requireNetwork;
        }

        /// <summary>
        /// Returns an unattended-mode scope that is released when disposed, or a no-op when the
        /// flag is off.
        /// </summary>
        private IDisposable UnattendedMode()
        {
            IDisposable blocker = null;

            if (fUnattendedMode)
            {
                blocker = new Common.Power.UnattendedMode();
            }
            else
            {
                blocker = new NopDisposable();
            }

            return blocker;
        }

        /// <summary>
        /// Both device requirements go into one composite, so a single Dispose releases both.
        /// </summary>
        private IDisposable Network()
        {
            IDisposable blocker = null;

            if (fRequireNetwork)
            {
                blocker = new CompositeDisposable(
                    new Common.Power.DevicePowerRequirement("IPD0:",
                    Common.Power.DevicePowerRequirement.PowerLevel.FullPower,
                    true),
                    new Common.Power.DevicePowerRequirement("TCP0:",
                    Common.Power.DevicePowerRequirement.PowerLevel.FullPower,
                    true));
            }
            else
            {
                blocker = new NopDisposable();
            }

            return blocker;
        }

        public string Id
        {
            get { return string.Format("PowerCommand_{0}", fCommand.Id); }
        }

        public bool Perform(out T result)
        {
            bool success = false;

            // The using blocks release the network requirement first, then unattended mode, even
            // if the wrapped command throws.
            using (UnattendedMode())
            {
                using (Network())
                {
                    success = fCommand.Perform(out result);
                }
            }

            return success;
        }

        /// <summary>
        /// Passes through the wrapped command's value and does not depend on fRequireNetwork.
        /// </summary>
        public bool RequiresNetwork
        {
            get
            {
                return fCommand.RequiresNetwork;
            }
        }

        private class NopDisposable : IDisposable
        {
            public void Dispose()
            {}
        }
    }
}
