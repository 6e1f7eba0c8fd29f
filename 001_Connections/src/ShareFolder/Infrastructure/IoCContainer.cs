using System;
using System.Collections.Generic;

namespace ShareFolder.Infrastructure
{
	/// <summary>
	/// Hands out one shared instance of each type, made on first use.
	/// </summary>
	public static class IoCContainer
	{
		private static readonly Dictionary<Type, object> instances = new Dictionary<Type, object>();

		public static T Resolve<T>() where T : new()
		{
			lock (instances)
			{
				object instance;
				if (!instances.TryGetValue(typeof(T), out instance))
				{
					instance = new T();
					instances[typeof(T)] = instance;
				}
				return (T)instance;
			}
		}
	}
}
