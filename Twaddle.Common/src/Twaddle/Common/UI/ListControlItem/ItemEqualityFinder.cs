/*
 * Serves as a predicate over list items: Match accepts only items implementing ITaggedControl<T>
 * whose tag equals the stored one under object.Equals, so two null tags also match.
 */
namespace Twaddle.Common.UI.ListControlItem
{
    public class ItemEqualityFinder<T>
    {
        private T fTag;

        public ItemEqualityFinder() 
        {
            fTag = default(T);
        }

        public ItemEqualityFinder(T tag) 
        { 
            fTag = tag; 
        }

        public T Tag
        {
            set { fTag = value; }
            get { return fTag; }
        }

        public bool Match(IStatusListControlItem potential)
        {
            ITaggedControl<T> tagged = potential as ITaggedControl<T>;
            return tagged != null && object.Equals(tagged.Tag, fTag);
        }
    }
}
