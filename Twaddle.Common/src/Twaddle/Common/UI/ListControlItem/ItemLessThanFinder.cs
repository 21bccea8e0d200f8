/*
 * Stores a single tag of a self-comparable type, given to the constructor or set later through
 * Tag; the parameterless constructor leaves it at default(T).
 */
namespace Twaddle.Common.UI.ListControlItem
{
    using System;

    public class ItemLessThanFinder<T> where T: System.IComparable<T>
    {
        private T fTag;

        public ItemLessThanFinder() 
        {
            fTag = default(T);
        }

        public ItemLessThanFinder(T tag) 
        { 
            fTag = tag; 
        }

        public T Tag
        {
            set { fTag = value; }
            get { return fTag; }
        }
    }
}
