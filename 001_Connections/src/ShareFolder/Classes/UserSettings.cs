using System.Collections.Generic;

namespace ShareFolder.Classes
{
	/// <summary>
	/// The kind of account the user signed in with.
	/// </summary>
	public enum AccountType
	{
		None,
		Sky
	}

	/// <summary>
	/// The user's settings for this run of the app, by key; a key never set reads as the type's
	/// default.
	/// </summary>
	public static class UserSettings
	{
		private static readonly Dictionary<string, object> settings = new Dictionary<string, object>();

		public static T GetSetting<T>(string key)
		{
			object value;
			return settings.TryGetValue(key, out value) ? (T)value : default(T);
		}
	}
}
