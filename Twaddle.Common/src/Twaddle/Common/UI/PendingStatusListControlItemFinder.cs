/*
 * Matches list items against one pending-item Guid fixed at construction; MatchTag expects an
 * already typed control, while MatchItem first checks the item's type.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Twaddle.Interface.Twitter;

namespace Twaddle.Common.UI
{
    public class PendingStatusListControlItemFinder
    {
        private Guid fId;

        public PendingStatusListControlItemFinder(Guid id)
        {
            fId = id;
        }

        public bool MatchTag(ITaggedControl<PendingItemInfo> potential)
        {
            return potential.Tag.Id == fId;
        }

        public bool MatchItem(IStatusListControlItem potential)
        {
            bool result = false;
            // An item that is not tagged with PendingItemInfo gives false instead of throwing.
            ITaggedControl<PendingItemInfo> typedPotential = potential as ITaggedControl<PendingItemInfo>;
            if (typedPotential != null)
            {
                result = typedPotential.Tag.Id == fId;
            }
            return result;
        }
    }
}
