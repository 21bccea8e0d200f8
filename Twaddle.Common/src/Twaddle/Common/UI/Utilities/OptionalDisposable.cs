/*
 * Wraps a disposable target so that a using block either disposes it or leaves it alive, as set by
 * the flag given at construction; the implicit conversion hands back the target itself.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Twaddle.Common.UI.Utilities
{
    public class OptionalDisposable<TTarget> : IDisposable where TTarget : IDisposable
    {
        private bool fReallyDispose = false;
        private TTarget fTarget;

        public OptionalDisposable(TTarget target, bool reallyDispose)
        {
            fTarget = target;
            fReallyDispose = reallyDispose;
        }

        public static implicit operator TTarget(OptionalDisposable<TTarget> wrapper)
        {
            return wrapper.fTarget;
        }

        public TTarget Target
        {
            get { return fTarget; }
        }

        public void Dispose()
        {
            // When the flag is false, the target is left undisposed.
            if (fReallyDispose)
                fTarget.Dispose();
        }
    }
}
