using System;
using System.Collections.Generic;
using ShareFolder.UI.Providers;

namespace Connections
{
	/// <summary>
	/// The page that shows the providers, as the file transfers drive it.
	/// </summary>
	public interface IProviderView
	{
		void SetSelectedProvider(BaseProviderUI provider);

		BaseProviderUI GetSelectedProvider();

		IEnumerable<BaseProviderUI> GetProviders();

		void Reload();

		void SetBusy(bool showFileCommands);

		void AttachHandlers(EventHandler confirmHandler, EventHandler cancelHandler);

		void DetachHandler(EventHandler cancelHandler);

		void ClearItems();

		void SetTitle(string message);

		void SetStatus(string message);

		void ShowLoading();

		void HideLoading();

		void Close();

		void NavigateTo(Uri uri);
	}
}
