/*
 * Loads and saves the user's provider list as XML in the application's isolated storage, then tops
 * it up with any built-in providers it lacks. Load falls back to an empty list when the file
 * cannot be read, and Save rewrites the file with the current list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Xml.Serialization;

namespace Connections
{
	public sealed class ProviderConfig
	{
		private List<ProviderSetting> _providerSettings;

	
		public List<ProviderSetting> ProviderSettings
		{
			get
			{ return _providerSettings; }
			set
			{ _providerSettings = value;}
		}
			
		public static ProviderConfig Load()
		{
			ProviderConfig xmlSettings = null;
			try
			{
				using (IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream("settingsP.xml", FileMode.Open, IsolatedStorageFile.GetUserStoreForApplication()))
				{
					XmlSerializer serializer = new XmlSerializer(typeof(ProviderConfig));
					xmlSettings = (ProviderConfig)serializer.Deserialize(isoStream);
				}
			}		
			catch (Exception)
			{
				// Any failure opening or deserializing lands here, such as FileMode.Open finding
				// no file or malformed XML, and the load starts from an empty list.
				xmlSettings = new ProviderConfig();
				xmlSettings.ProviderSettings = new List<ProviderSetting>();
			}
			
			foreach(ProviderSetting S in DefaultProviders.GetProviders())
			{
				if (!xmlSettings.ProviderSettings.Exists(xm1 => xm1.ClassName == S.ClassName))
				{
					// A missing default is appended with Order set to the list's current count.
					// For example, four saved entries lacking only the FTP and WebDAV connectors
					// give them Order 4 and 5.
					S.Order = xmlSettings.ProviderSettings.Count;
					xmlSettings.ProviderSettings.Add(S);
				}
			}
			
			return xmlSettings;
			
		}

		public void Save()
		{
			// Create replaces an existing file, so every Save writes the whole list anew.
			using (IsolatedStorageFileStream isoStream = new IsolatedStorageFileStream("settingsP.xml", FileMode.Create, IsolatedStorageFile.GetUserStoreForApplication()))
			{
				XmlSerializer serializer = new XmlSerializer(typeof(ProviderConfig));
				serializer.Serialize(isoStream, this);
				isoStream.Flush();

			}
		}
	}
}
