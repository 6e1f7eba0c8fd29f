// Stand-in for Telerik's phone controls (Telerik.Windows.Controls): plain state, no rendering.
// The controls derive from the Silverlight stand-ins they extend. Message boxes print their text
// and answer with their first button.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using Microsoft.Phone.Shell;
using Telerik.Windows.Controls.Primitives;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    public class RadTextBox : TextBox
    {
        public Visibility ActionButtonVisibility { get; set; } = Visibility.Collapsed;

        public event EventHandler ActionButtonTap;

        public void RaiseActionButtonTap()
        {
            ActionButtonTap?.Invoke(this, EventArgs.Empty);
        }
    }

    public class RadPasswordBox : PasswordBox
    {
    }

    public enum ImageButtonType { Basic, Text, Custom }

    public enum ImageButtonShape { Rectangle, Ellipse, RoundCornered }

    public class RadImageButton : Button
    {
        public ImageButtonType ButtonType { get; set; }

        public ImageButtonShape ButtonShape { get; set; }

        public ImageSource RestStateImageSource { get; set; }

        public ImageSource PressedStateImageSource { get; set; }
    }

    public class RadBusyIndicator : ContentControl
    {
        public bool IsRunning { get; set; }
    }

    public class RadModalWindow : ContentControl
    {
        public bool IsOpen { get; set; }
    }

    public class RadListPicker : Selector
    {
    }

    public enum DataVirtualizationMode { None, OnDemandAutomatic, OnDemandManual, Automatic, Manual }

    public enum ScrollState { NotScrolling, Scrolling, TopStretch, BottomStretch, Flicking }

    public class ScrollStateChangedEventArgs : EventArgs
    {
        public ScrollStateChangedEventArgs(ScrollState oldState, ScrollState newState)
        {
            OldState = oldState;
            NewState = newState;
        }

        public ScrollState OldState { get; }

        public ScrollState NewState { get; }
    }

    public class ListBoxItemTapEventArgs : EventArgs
    {
        public ListBoxItemTapEventArgs(RadDataBoundListBoxItem item)
        {
            Item = item;
        }

        public RadDataBoundListBoxItem Item { get; }
    }

    /// <summary>An item shown by a list: its DataContext and AssociatedDataItem are the data item.</summary>
    public class RadVirtualizingDataControlItem : ContentControl
    {
        public IDataSourceItem AssociatedDataItem { get; set; }
    }

    public class RadDataBoundListBoxItem : RadVirtualizingDataControlItem
    {
    }

    /// <summary>
    /// SelectedItem and SelectionChanged come from Selector. <see cref="RaiseItemTap"/> does what a
    /// tap on an item does: selects the data item and raises ItemTap.
    /// </summary>
    public class RadDataBoundListBox : RadVirtualizingDataControl
    {
        private DataVirtualizationMode dataVirtualizationMode;

        public bool IsCheckModeActive { get; set; }

        /// <summary>Setting a mode other than None makes the list ask for its items: it raises DataRequested.</summary>
        public DataVirtualizationMode DataVirtualizationMode
        {
            get { return dataVirtualizationMode; }
            set
            {
                dataVirtualizationMode = value;
                if (value != DataVirtualizationMode.None)
                {
                    DataRequested?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public event EventHandler DataRequested;

        public System.Collections.IList SelectedItems { get; } = new System.Collections.Generic.List<object>();

        /// <summary>The items on screen: with no screen here, one for every item shown.</summary>
        public RadVirtualizingDataControlItem[] ViewportItems
        {
            get { return Shown.Select((dataItem, index) => (RadVirtualizingDataControlItem)ItemFor(dataItem, index)).ToArray(); }
        }

        public event EventHandler<ListBoxItemTapEventArgs> ItemTap;

        public event EventHandler<ScrollStateChangedEventArgs> ScrollStateChanged;

        public void RaiseItemTap(object dataItem)
        {
            SelectedItem = dataItem;
            ItemTap?.Invoke(this, new ListBoxItemTapEventArgs(ItemFor(dataItem, SelectedIndex)));
        }

        /// <summary>
        /// Each call builds a new item, so the item passed to ItemTap is never the same instance as
        /// an entry of ViewportItems, unlike Telerik's list, which hands out the container it has
        /// already realized for that data item.
        /// </summary>
        private RadDataBoundListBoxItem ItemFor(object dataItem, int index)
        {
            RadDataBoundListBoxItem item = Adopt(this, new RadDataBoundListBoxItem { Content = ItemTemplate?.LoadContent() ?? dataItem, AssociatedDataItem = new DataSourceItem(dataItem, index) });
            item.DataContext = dataItem;
            return item;
        }

        public void RaiseScrollStateChanged(ScrollStateChangedEventArgs e)
        {
            ScrollStateChanged?.Invoke(this, e);
        }
    }

    public class ContextMenuOpeningEventArgs : CancelEventArgs
    {
        public ContextMenuOpeningEventArgs(UIElement focusedElement)
        {
            FocusedElement = focusedElement;
        }

        public UIElement FocusedElement { get; }
    }

    public class ContextMenuItemSelectedEventArgs : EventArgs
    {
        public ContextMenuItemSelectedEventArgs(RadContextMenuItem selectedItem)
        {
            SelectedItem = selectedItem;
        }

        public RadContextMenuItem SelectedItem { get; }
    }

    /// <summary>A long-press menu: Opening may cancel it; items raise Tapped when chosen.</summary>
    public class RadContextMenu : ItemsControl
    {
        public static readonly DependencyProperty ContextMenuProperty = DependencyProperty.RegisterAttached("ContextMenu", typeof(RadContextMenu), typeof(RadContextMenu), new PropertyMetadata(null));

        /// <summary>The menu that a long press on the element opens.</summary>
        public static RadContextMenu GetContextMenu(DependencyObject element)
        {
            return (RadContextMenu)element.GetValue(ContextMenuProperty);
        }

        public static void SetContextMenu(DependencyObject element, RadContextMenu value)
        {
            element.SetValue(ContextMenuProperty, value);
        }

        public event EventHandler<ContextMenuOpeningEventArgs> Opening;

        /// <summary>Opens on the element pressed; false when an Opening handler cancelled.</summary>
        public bool RaiseOpening(UIElement focusedElement)
        {
            ContextMenuOpeningEventArgs e = new ContextMenuOpeningEventArgs(focusedElement);
            Opening?.Invoke(this, e);
            return !e.Cancel;
        }
    }

    public class RadContextMenuItem : ContentControl
    {
        public event EventHandler<ContextMenuItemSelectedEventArgs> Tapped;

        public void RaiseTapped()
        {
            Tapped?.Invoke(this, new ContextMenuItemSelectedEventArgs(this));
        }
    }

    /// <summary>Controls whose taps get the tilt effect.</summary>
    public static class InteractionEffectManager
    {
        public static IList<Type> AllowedTypes { get; } = new List<Type>();
    }

    public static class ElementTreeHelper
    {
        /// <summary>The element's descendants (children of panels, contents) that are a T.</summary>
        public static IEnumerable<T> ChildrenOfType<T>(this DependencyObject element)
        {
            foreach (DependencyObject child in System.Windows.Markup.XamlLoader.ChildrenOf(element).OfType<DependencyObject>())
            {
                if (child is T match)
                {
                    yield return match;
                }
                foreach (T descendant in child.ChildrenOfType<T>())
                {
                    yield return descendant;
                }
            }
        }

        /// <summary>The nearest parent of the element (not itself) that is a T and meets the condition.</summary>
        public static T FindVisualAncestor<T>(DependencyObject element, Func<T, bool> condition = null) where T : class
        {
            for (DependencyObject parent = VisualTreeHelper.GetParent(element); parent != null; parent = VisualTreeHelper.GetParent(parent))
            {
                if (parent is T match && (condition == null || condition(match)))
                {
                    return match;
                }
            }
            return null;
        }
    }

    public class RadFlipTileData : StandardTileData
    {
        public UIElement VisualElement { get; set; }

        public bool IsTransparencySupported { get; set; }
    }

    /// <summary>Pins tiles through the phone's ShellTile stand-in.</summary>
    public static class LiveTileHelper
    {
        public static ShellTile GetTile(Uri navigationUri)
        {
            return ShellTile.ActiveTiles.FirstOrDefault(tile => tile.NavigationUri.OriginalString == navigationUri.OriginalString);
        }

        public static void CreateTile(ShellTileData tileData, Uri navigationUri, bool supportsWideTile)
        {
            // supportsWideTile is ignored in this stub. Telerik's helper uses it to decide whether
            // the pinned tile may be wide.
            ShellTile.Create(navigationUri, tileData);
        }
    }

    public enum MessageBoxButtons { OK, OKCancel, YesNo, YesNoCancel }

    public class MessageBoxClosedEventArgs : EventArgs
    {
        public int ButtonIndex { get; set; }
    }

    /// <summary>Prints the message instead of showing it, and answers with the first button.</summary>
    public static class RadMessageBox
    {
        public static Task<MessageBoxClosedEventArgs> ShowAsync(IEnumerable<object> buttonsContent, string title = null, string message = null,
            string checkBoxContent = null, bool isCheckBoxChecked = false, bool vibrate = true,
            HorizontalAlignment horizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment verticalAlignment = VerticalAlignment.Top)
        {
            // checkBoxContent, isCheckBoxChecked, vibrate and both alignments are ignored here.
            // Telerik's message box shows the check box, vibrates on request and completes only
            // when the user picks a button.
            Console.WriteLine("RadMessageBox: " + title + ": " + message + " [" + string.Join(" | ", buttonsContent) + "]");
            return Task.FromResult(new MessageBoxClosedEventArgs { ButtonIndex = 0 });
        }

        public static Task<MessageBoxClosedEventArgs> ShowAsync(string title = null, MessageBoxButtons buttons = MessageBoxButtons.OK, string message = null,
            string checkBoxContent = null, bool isCheckBoxChecked = false, bool vibrate = true,
            HorizontalAlignment horizontalAlignment = HorizontalAlignment.Stretch, VerticalAlignment verticalAlignment = VerticalAlignment.Top)
        {
            Console.WriteLine("RadMessageBox: " + title + ": " + message + " [" + buttons + "]");
            return Task.FromResult(new MessageBoxClosedEventArgs { ButtonIndex = 0 });
        }
    }

    public class RadRateApplicationReminder
    {
        public int? RecurrencePerUsageCount { get; set; }

        public bool AllowUsersToSkipFurtherReminders { get; set; }

        public MessageBoxInfoModel MessageBoxInfo { get; } = new MessageBoxInfoModel();

        public event EventHandler<CancelEventArgs> Showing;

        /// <summary>Raises Showing; unless a handler cancels, prints the reminder.</summary>
        public void Notify()
        {
            CancelEventArgs e = new CancelEventArgs();
            Showing?.Invoke(this, e);
            // Every call shows the reminder in this stub. RecurrencePerUsageCount and
            // AllowUsersToSkipFurtherReminders are never read. Telerik's reminder counts
            // application usages and shows itself only when that count is reached, unless the user
            // chose to skip further reminders.
            if (!e.Cancel)
            {
                Console.WriteLine("RadRateApplicationReminder: " + MessageBoxInfo.Title + ": " + MessageBoxInfo.Content);
            }
        }
    }

    public class MessageBoxInfoModel
    {
        public string Title { get; set; }

        public object Content { get; set; }

        public string SkipFurtherRemindersMessage { get; set; }
    }

    public class RadTrialApplicationReminder
    {
        public int? OccurrenceUsageCount { get; set; }

        public TimeSpan? AllowedTrialPeriod { get; set; }

        /// <summary>What is left of the allowed period, counted from the installation date.</summary>
        public TimeSpan? RemainingTrialPeriod
        {
            get { return AllowedTrialPeriod - (DateTime.Now - ApplicationUsageHelper.InitialInstallationDate); }
        }

        public MessageBoxInfoModel TrialReminderMessageBoxInfo { get; } = new MessageBoxInfoModel();

        public MessageBoxInfoModel TrialExpiredMessageBoxInfo { get; } = new MessageBoxInfoModel();

        public bool IsTrialExpired
        {
            get { return RemainingTrialPeriod <= TimeSpan.Zero; }
        }

        /// <summary>Prints the trial reminder, or the expiry message once the period is over.</summary>
        public void Notify()
        {
            MessageBoxInfoModel info = IsTrialExpired ? TrialExpiredMessageBoxInfo : TrialReminderMessageBoxInfo;
            Console.WriteLine("RadTrialApplicationReminder: " + info.Content);
        }
    }

    public static class ApplicationUsageHelper
    {
        public static DateTime InitialInstallationDate { get; private set; }

        /// <summary>
        /// The installation date is kept only in memory and applicationVersion is ignored, so each
        /// run of the program starts the trial period again. Telerik's helper stores its usage data
        /// in isolated storage across launches.
        /// </summary>
        public static void Init(string applicationVersion)
        {
            if (InitialInstallationDate == default(DateTime))
            {
                InitialInstallationDate = DateTime.Now;
            }
        }
    }
}

namespace Telerik.Windows.Controls.Primitives
{
    /// <summary>The base of Telerik's data-bound lists.</summary>
    public abstract class RadVirtualizingDataControl : Selector
    {
    }
}

namespace Telerik.Windows.Controls.SlideView
{
    public enum ImageZoomMode { None, Free, FitScreen }

    public class PanAndZoomImage : FrameworkElement
    {
        public ImageZoomMode ZoomMode { get; set; }

        public double MaximumZoom { get; set; }

        public ImageSource Source { get; set; }
    }
}

namespace Telerik.Windows.Data
{
    /// <summary>The data item a list shows in one of its items.</summary>
    public interface IDataSourceItem
    {
        object Value { get; }

        int Index { get; }
    }

    internal sealed class DataSourceItem : IDataSourceItem
    {
        public DataSourceItem(object value, int index)
        {
            Value = value;
            Index = index;
        }

        public object Value { get; }

        public int Index { get; }
    }
}
