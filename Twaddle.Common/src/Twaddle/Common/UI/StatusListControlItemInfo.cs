/*
 * Pairs a status key with its creation time; instances are ordered by time alone but are equal
 * only when both key and time match.
 */
using System;

namespace Twaddle.Common.UI
{
    public class StatusListControlItemInfo : IComparable<StatusListControlItemInfo>
    {
        private long fKey;
        private DateTime fCreated;

        public StatusListControlItemInfo(long key, DateTime created)
        {
            fKey = key;
            fCreated = created;
        }

        #region Properties

        public Int64 Key
        {
            get { return fKey; }
            set { fKey = value; }
        }

        public DateTime Created
        {
            get { return fCreated; }
            set { fCreated = value; }
        }

        #endregion

        #region Override

        public override bool Equals(object obj)
        {
            StatusListControlItemInfo rhs = obj as StatusListControlItemInfo;

            bool equal = false;
            if (rhs != null)
            {
                // Two entries with the same time and different keys compare as 0 in CompareTo yet
                // are not equal here.
                equal = fKey == rhs.Key && fCreated == rhs.Created;
            }
            else
            {
                // For null or an object of another type this is reference equality, so the result
                // is false.
                equal = base.Equals(obj);
            }

            return equal;
        }

        public override int GetHashCode()
        {
            // Built from the same key and time that Equals compares, so equal instances hash
            // alike.
            return fKey.GetHashCode() ^ fCreated.GetHashCode();
        }

        #endregion

        #region IComparable<StatusListControlItemInfo> Members

        public int CompareTo(StatusListControlItemInfo other)
        {
            // Sorting with this puts the oldest first; a null other throws because its Created is
            // read.
            return Created.CompareTo(other.Created);
        }

        #endregion
    }
}
