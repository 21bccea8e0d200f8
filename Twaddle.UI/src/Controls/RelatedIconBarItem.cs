/*
 * Decorates an icon bar item with a typed tag, so the bar can draw the item while its owner reads
 * back the related object. Every IIconBarItem call, including Dispose, is forwarded unchanged to
 * the wrapped source.
 */
using System;
using Twaddle.Interface;
using System.Drawing;
using Twaddle.Common.UI;

namespace Twaddle.UI.Controls
{
	/// <summary>
	/// Wraps an icon bar item and a tag together
	/// </summary>
	public class RelatedIconBarItem<TRelated> : IIconBarItem, ITaggedControl<TRelated>
	{
		private IIconBarItem fSource;
		private TRelated fTag;

		/// <summary>
		/// The source must not be null, since every forwarded member dereferences it; the tag may
		/// be null.
		/// </summary>
		public RelatedIconBarItem(IIconBarItem source, TRelated tag)
		{
			fSource = source;
			fTag = tag;
		}


		#region IIconBarItem Members

		public void Draw(IIconBar parent, IFontRepository fontRepo, Graphics gfx, Rectangle bounds,
			IIconBarItemDrawFlags flags)
		{
			fSource.Draw(parent, fontRepo, gfx, bounds, flags);
		}

		public System.Drawing.Size RequiredSize(IIconBar parent, System.Drawing.Graphics gfx, System.Drawing.Rectangle totalArea)
		{
			return fSource.RequiredSize(parent, gfx, totalArea);
		}

		public void Init(IIconBar parent)
		{
			fSource.Init(parent);
		}

		public void Pulse()
		{
			fSource.Pulse();
		}

		#endregion

		#region IDisposable Members

		/// <summary>
		/// Disposing the wrapper disposes the wrapped item, so the wrapper owns its source. The tag
		/// is left alone.
		/// </summary>
		public void Dispose()
		{
			fSource.Dispose();
		}

		#endregion

		#region ITaggedControl<TRelated> Members

		public TRelated Tag
		{
			get
			{
				return fTag;
			}

			set
			{
				fTag = value;
			}
		}

		#endregion
	}
}
