using System;

namespace Twaddle.Interface
{
	/// <summary>
	/// A control that holds an ordered list of items.
	/// </summary>
	public interface IContainerControl<T>
	{
		void AddItem(T item);
		void AddItems(T[] items);
		int CountItems();
		T ItemAt(int index);
		bool RemoveItemAt(int index);
		bool Contains(Predicate<T> match);
	}
}
