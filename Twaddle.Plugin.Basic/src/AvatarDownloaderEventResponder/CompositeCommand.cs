using System;
using System.Collections.Generic;
using System.Text;
using Twaddle.Interface;

namespace Twaddle.Plugin.Basic.AvatarDownloaderEventResponder
{
	/// <summary>
	/// Runs its child commands in turn as one queued command and returns the results of those
	/// that succeeded.
	/// </summary>
	public class CompositeCommand<T> : ICommand<List<T>>
	{
		private List<ICommand<T>> fChildren = new List<ICommand<T>>();

		public void AddChild(ICommand<T> child)
		{
			fChildren.Add(child);
		}

		#region ICommand<List<T>> Members

		/// <summary>
		/// Built from the children's Ids, e.g. "CompositeCommand_A_B_".
		/// </summary>
		public string Id
		{
			get
			{
				StringBuilder sb = new StringBuilder("CompositeCommand_");

				foreach (ICommand<T> child in fChildren)
				{
					sb.Append(String.Format("{0}_", child.Id));
				}

				return sb.ToString();
			}
		}

		/// <summary>
		/// A child that fails is left out of the result; the other children still run.
		/// </summary>
		public bool Perform(out List<T> result)
		{
			result = new List<T>();

			foreach (ICommand<T> child in fChildren)
			{
				T item;
				if (child.Perform(out item))
				{
					result.Add(item);
				}
			}

			return true;
		}

		public bool RequiresNetwork
		{
			get
			{
				bool requires = false;

				foreach (ICommand<T> child in fChildren)
				{
					requires |= child.RequiresNetwork;
				}

				return requires;
			}
		}

		#endregion
	}
}
