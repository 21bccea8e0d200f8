using System;

namespace Twaddle.Interface
{
	/// <summary>
	/// Where a menu entry shows: the item's context menu, the soft key menu, or both. Stored in
	/// the settings as an int and tested as flags, so zero means nowhere.
	/// </summary>
	[Flags]
	public enum MenuLocation : int
	{
		Context = 0x01,
		SoftKey = 0x02,
		Both = Context | SoftKey
	}
}
