/*
 * Matches strings equal to a fixed target, ignoring case under the invariant culture; a null
 * candidate gives false.
 */
namespace Twaddle.Common.Utilities
{
    using System;

    public class CaseInsensitiveComparer
    {
        private string fTarget;

        public CaseInsensitiveComparer(string target)
        {
            fTarget = target;
        }

        public bool Match(string potential)
        {
            return fTarget.Equals(potential, StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
