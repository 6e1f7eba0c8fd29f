/*
 * Static helpers that empty an application bar and append icon buttons or menu items, each with
 * its click handler attached, in the order they are called.
 */
using System;
using Microsoft.Phone.Shell;

namespace ShareFolder.UI
{
	public class AppBarUtil
	{
		public AppBarUtil()
		{
		}
		/// <summary>
		/// Removes both buttons and menu items, so a caller can rebuild a bar from scratch without
		/// duplicates.
		/// </summary>
		public static void ClearAppBar(IApplicationBar appBar)
		{
			appBar.Buttons.Clear();
			appBar.MenuItems.Clear();
		}

		public static void AddIconButton(IApplicationBar appBar, string imageName, string text, EventHandler clickHandler)
		{
			// The icon is looked up in the Icons folder of the WebdavShare assembly, so imageName
			// is a bare file name such as appbar.save.rest.png.
			var newButton = new ApplicationBarIconButton(new Uri("/WebdavShare;component/Icons/" + imageName, UriKind.Relative));
			newButton.Text = text;
			newButton.Click += clickHandler;
			var retIndx = appBar.Buttons.Add(newButton);
		}

		public static void AddMenuItem(IApplicationBar appBar, string text, EventHandler clickHandler)
		{
			var newButton = new ApplicationBarMenuItem(text);
			newButton.Click += clickHandler;
			var retIndx = appBar.MenuItems.Add(newButton);
		}
	}
}
