/*
 * Typed settings stored by key: Get reads a value, optionally with a fallback, Set writes one, and
 * Save and Load persist and reload them. SettingsChanged passes the key, type and previous value.
 */
using System;
using System.Collections.Generic;

namespace Twaddle.Interface
{
	public static class AppSettingsHandlers
	{
		public delegate void SettingsChangedHandler(string key, Type type, object oldValue);
	}

	public interface IAppSettings : IDependency
	{
		event AppSettingsHandlers.SettingsChangedHandler SettingsChanged;

		T Get<T>(string key);
		T Get<T>(string key, T defaultValue);
		ICollection<string> Keys { get; }
		void Set<T>(string key, T value) where T : IEquatable<T>;
		void Save();
		void Load();
	}
}
