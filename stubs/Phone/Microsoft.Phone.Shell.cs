// Stand-in for the phone platform (Microsoft.Phone.Shell): the application bar and the Start
// tiles, as plain state. Pinned tiles live in a list for the run of the program.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Phone.Shell
{
    public interface IApplicationBar
    {
        bool IsVisible { get; set; }

        IList Buttons { get; }

        IList MenuItems { get; }
    }

    public class ApplicationBar : IApplicationBar
    {
        public bool IsVisible { get; set; } = true;

        public IList Buttons { get; } = new List<object>();

        public IList MenuItems { get; } = new List<object>();
    }

    public class ApplicationBarMenuItem
    {
        public ApplicationBarMenuItem()
        {
        }

        public ApplicationBarMenuItem(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        public bool IsEnabled { get; set; } = true;

        public event EventHandler Click;

        public void RaiseClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }

    public class ApplicationBarIconButton : ApplicationBarMenuItem
    {
        public ApplicationBarIconButton()
        {
        }

        public ApplicationBarIconButton(Uri iconUri)
        {
            IconUri = iconUri;
        }

        public Uri IconUri { get; set; }
    }

    public abstract class ShellTileData
    {
        public string Title { get; set; }
    }

    public class StandardTileData : ShellTileData
    {
        public Uri BackgroundImage { get; set; }

        public string BackTitle { get; set; }

        public Uri BackBackgroundImage { get; set; }

        public string BackContent { get; set; }
    }

    /// <summary>A tile pinned to Start; the pinned ones are kept in <see cref="ActiveTiles"/>.</summary>
    public sealed class ShellTile
    {
        private static readonly List<ShellTile> Tiles = new List<ShellTile>();

        private ShellTile(Uri navigationUri, ShellTileData data)
        {
            NavigationUri = navigationUri;
            Data = data;
        }

        public static IEnumerable<ShellTile> ActiveTiles
        {
            // Starts empty here, whereas on the phone the first active tile is always the app's
            // primary tile, even when that tile is not pinned.
            get { return Tiles.ToList(); }
        }

        public Uri NavigationUri { get; }

        public ShellTileData Data { get; }

        /// <summary>
        /// Only records the tile; on the phone, creating a tile also leaves the app to show Start.
        /// </summary>
        public static void Create(Uri navigationUri, ShellTileData initialData)
        {
            if (Tiles.Any(tile => tile.NavigationUri.OriginalString == navigationUri.OriginalString))
            {
                throw new InvalidOperationException("A tile for " + navigationUri + " is already pinned.");
            }
            Tiles.Add(new ShellTile(navigationUri, initialData));
        }

        public void Delete()
        {
            Tiles.Remove(this);
        }
    }
}
