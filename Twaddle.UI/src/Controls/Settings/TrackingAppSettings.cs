/*
 * Holds a copy of another settings object's values, taken at construction, and serves reads and
 * writes from that copy while noting each key that is set. The source is not kept, so nothing is
 * written back to it, and Save and Load do nothing.
 */
using System;
using System.Collections.Generic;
using Twaddle.Interface;

namespace Twaddle.UI.Controls.Settings
{
	public class TrackingAppSettings : IAppSettings
	{
		private Dictionary<string, object> fSettings = new Dictionary<string, object>();
		private List<string> fModified = new List<string>();

		public TrackingAppSettings(IAppSettings source)
		{
			ICollection<string> keys = source.Keys;
			foreach (string key in keys)
			{
				fSettings[key] = source.Get<object>(key);
			}
		}

		public event AppSettingsHandlers.SettingsChangedHandler SettingsChanged;

		public T Get<T>(string key)
		{
			return this.Get<T>(key, default(T));
		}

		public T Get<T>(string key, T defaultValue)
		{
			T result = defaultValue;
			if (fSettings.ContainsKey(key))
			{
				// The stored object is cast to T, so asking for a type that doesn't match the
				// stored value throws rather than returning the default.
				result = (T)fSettings[key];
			}
			return result;
		}

		public ICollection<string> Keys
		{
			get
			{
				Dictionary<string, object>.KeyCollection keys = fSettings.Keys;
				List<string> result = new List<string>();
				foreach (string key in keys)
				{
					result.Add(key);
				}
				return result;
			}
		}

		public void Set<T>(string key, T value) where T : IEquatable<T>
		{
			fModified.Add(key);
			fSettings[key] = value;
		}

		public void Save()
		{
			// no-op
		}

		public void Load()
		{
			// no-op
		}

		public bool IsEmpty
		{
			get
			{
				return fSettings.Count == 0;
			}
		}
	}
}
