using System;

namespace Twaddle.Common.UI.Utilities
{
    /// <summary>
    /// Dispose of multipe disposable objects.
    /// </summary>
    public class CompositeDisposable : IDisposable
    {
        private IDisposable[] fTargets;

        /// <summary>
        /// Initializes a new instance of the CompositeDisposable class.
        /// </summary>
        /// <param name="targets">Objects to dispose of.</param>
        public CompositeDisposable(params IDisposable[] targets)
        {
            fTargets = targets;
        }

        /// <summary>
        /// Destructor.
        /// </summary>
        ~CompositeDisposable()
        {
            Dispose(false);
        }

        /// <summary>
        /// Dispose of all owned objects.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (fTargets == null)
            {
                return;
            }

            foreach (var target in fTargets)
            {
                // Targets are disposed in the order given; if one throws, the rest are skipped.
                target.Dispose();
            }

            // Clearing the array makes later calls return at the null check, so each target is
            // disposed at most once.
            fTargets = null;
        }
    }
}
