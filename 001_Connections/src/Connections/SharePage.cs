/*
 * Hosts a set of provider views, each in its own pivot item with a row of action buttons, and
 * forwards their events to this page's handlers. AddProvider appends to providerViews and
 * LocationPivot.Items together, so both grow in step and SelectedProvider looks a provider up by
 * index. ClearProviders empties both lists, and RefreshProvider refreshes the application bar only
 * when providers exist. InitializeComponent binds the named XAML elements to fields, and other
 * handlers apply a chosen sort and supply pending files to a share request.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Xna.Framework.Media;
using ShareFolder;
using ShareFolder.Resources;
using ShareFolder.UI.Providers;
using Telerik.Windows.Controls;

namespace Connections;

public sealed partial class SharePage : PhoneApplicationPage, IProviderView
{
    public void AddProvider(BaseProviderUI p)
    {
        var pivotItem = new PivotItem();
        var grid = new Grid
                   {
                       Margin = new Thickness(12, 0, 12, 0)
                   };
        grid.RowDefinitions.Add(new RowDefinition()
                                {
                                    Height = GridLength.Auto
                                });
        grid.RowDefinitions.Add(new RowDefinition()
                                {
                                    Height = new GridLength(1, GridUnitType.Star)
                                });
        p.Openning += OnFileSelected;
        p.Renaming += ProviderUI_Renaming;
        p.Ready += ProviderUI_Ready;
        p.Working += ProviderUI_Working;
        p.Deleting += ProviderUI_DeleteFile;
        // The provider goes in the star-sized row 1 so it fills the remaining height. The button
        // panel sets no row, so it lands in the auto-sized row 0 above it.
        p.SetValue(Grid.RowProperty, 1);
        grid.Children.Add(p);
        grid.Children.Add(CreateProviderButtons(p));
        pivotItem.Content = grid;
        pivotItem.Header = p.Title;
        LocationPivot.Items.Add(pivotItem);
        // The provider is added after its pivot item, which keeps its index in providerViews equal
        // to its pivot item's index.
        providerViews.Add(p);
    }
    
    private BitmapImage LoadBitmap(string image)
    {
        var source = new BitmapImage();
        source.SetSource(Application.GetResourceStream(new Uri(image, UriKind.Relative)).Stream);
        return source;
    }

    private RadImageButton CreateImageButton(string text, string icon, RoutedEventHandler onClick)
    {
        var b = new RadImageButton();
        b.ButtonType = ImageButtonType.Text;
        b.ButtonShape = ImageButtonShape.RoundCornered;
        var bi = LoadBitmap(icon);
        b.RestStateImageSource = bi;
        // Both states use the same bitmap, so the icon does not change while the button is
        // pressed.
        b.PressedStateImageSource = bi;
        b.Content = text;
        b.Click += onClick;
        return b;
    }

    private StackPanel CreateProviderButtons(BaseProviderUI p)
    {
        var panel = new StackPanel();
        panel.Orientation = Orientation.Horizontal;
        if (p.HasConnections)
        {
            // The "{0}" placeholder is stripped out for a plain label. This button is the panel's
            // first child, so index 0 refers to it when it is hidden.
            panel.Children.Add(CreateImageButton(AppResources.btnConnections.Replace("{0}", ""), "/Images/connections.png", btnConnections_Click));
            panel.Children[0].Visibility = Visibility.Collapsed;
        }
        panel.Children.Add(CreateImageButton(AppResources.btnCreate, "/Images/add.png", btnAddDirectory_Click));
        panel.Children.Add(CreateImageButton(AppResources.btnSort, "/Images/sort.png", btnSort_Click));
        panel.Children.Add(CreateImageButton(AppResources.btnSelectAll, "/Images/checkAll.png", btnSelectAll_Click));
        panel.Children.Add(CreateImageButton(AppResources.btnNone, "/Images/uncheckAll.png", btnSelectNone_Click));
        if (p.AllowSharing)
        {
            panel.Children.Add(CreateImageButton(AppResources.btnShare.Replace("{0}", ""), "/Images/share.png", (sender, e) => PickAndShare()));
        }
        // AddProvider calls this before adding the new pivot item, so the count equals the item's
        // future index. The first provider's panel is therefore "ProviderButton0", which is the
        // name FindSelectedPanel searches for.
        panel.Name = $"ProviderButton{LocationPivot.Items.Count}";
        return panel;
    }

    public BaseProviderUI SelectedProvider()
    {
        return providerViews[GetSelectedIndex()];
    }

    public IEnumerable<BaseProviderUI> GetProviders()
    {
        return providerViews;
    }

    void IProviderView.SetSelectedProvider(BaseProviderUI p)
    {
        AddProvider(p);
    }

    BaseProviderUI IProviderView.GetSelectedProvider()
    {
        return SelectedProvider();
    }

    void IProviderView.Reload()
    {
        ClearProviders();
    }

    private StackPanel FindSelectedPanel()
    {
        // SingleOrDefault yields null when no panel matches and throws when more than one does.
        return (LocationPivot.SelectedItem as PivotItem)
            .ChildrenOfType<StackPanel>()
            .Where(a => a.Name == $"ProviderButton{LocationPivot.SelectedIndex}")
            .SingleOrDefault();
    }

    private void RefreshProvider()
    {
        // This guard keeps SelectedProvider from indexing an empty providerViews, for example
        // after ClearProviders.
        if (providerViews.Count > 0)
        {
            ActivateAplicationBar(SelectedProvider());
        }
    }

    private void pivotLocation_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        RefreshProvider();
    }

    public void ClearProviders()
    {
        providerViews.Clear();
        LocationPivot.Items.Clear();
    }

    private void listSort_ItemTap(object sender, ListBoxItemTapEventArgs e)
    {
        SortWindow.IsOpen = false;
        // The sort type is the position of the tapped text in providerNames, so the third entry
        // maps to SortType value 2. Text not in the list gives -1.
        SelectedProvider().ApplySort((SortType) Enum.ToObject(typeof(SortType), providerNames.IndexOf(SortList.SelectedItem as string)));
    }

    private void OnDataRequested(Windows.ApplicationModel.DataTransfer.DataTransferManager sender, Windows.ApplicationModel.DataTransfer.DataRequestedEventArgs e)
    {
        e.Request.Data.Properties.Title = "LG_FTP Share";
        // The shared items are whatever pendingShareFiles holds when the request arrives.
        e.Request.Data.SetStorageItems(pendingShareFiles);
    }

    /// <summary>
    /// The isBusy flag makes later calls return at once, so loading and binding run only once per
    /// instance.
    /// </summary>
    public void InitializeComponent()
    {
        if (isBusy)
            return;
        
        isBusy = true;
        Application.LoadComponent(this, new Uri("/ShareFolder;component/MainPage.xaml", UriKind.Relative));
        LayoutGrid = (Grid) FindName("LayoutRoot");
        ContentGrid = (Grid) FindName("LayoutMain");
        TitleText = (TextBlock) FindName("PagesHeadTitle");
        LoadingProgress = (ProgressBar) FindName("ProgressBarPageHead");
        StatusText = (TextBlock) FindName("UploadStatusMessage");
        StatusProgress = (ProgressBar) FindName("UploadProgress");
        FooterGrid = (Grid) FindName("LayoutAskPassword");
        PathTextBox = (TextBox) FindName("UCAskPassword");
        SortGrid = (Grid) FindName("LayoutPath");
        NameTextBox = (TextBox) FindName("DirectoryPath");
        SortWindow = (RadModalWindow) FindName("sortWindow");
        SortList = (RadDataBoundListBox) FindName("listSort");
        ShareWindow = (RadModalWindow) FindName("newDirWindow");
        ProviderPicker = (RadListPicker) FindName("listConnections");
        ProviderList = (RadDataBoundListBox) FindName("listShareFolders");
        PrimaryButton = (Button) FindName("btnNewDir");
        SecondaryButton = (Button) FindName("btnShare");
        LocationPivot = (Pivot) FindName("pivotLocation");
        BusyIndicator = (RadBusyIndicator) FindName("DataTransferIndicator");
        lstSaveAlbums = (ListBox) FindName("lstSaveAlbums");
        pictureImage = (Image) FindName("pictureImage");
        chkClearSharedDir = (CheckBox) FindName("chkClearSharedDir");
        chkConfigReadOnly = (CheckBox) FindName("chkConfigReadOnly");
        chkConfigShowPhotoOnPhone = (CheckBox) FindName("chkConfigShowPhotoOnPhone");
        txtShareLogin = (TextBox) FindName("txtShareLogin");
        txtSharePassword = (PasswordBox) FindName("txtSharePassword");
        shareFileLimit = (Slider) FindName("shareFileLimit");
        smbFileSizeCombobox = (ComboBox) FindName("smbFileSizeCombobox");
        txtShareIP = (TextBox) FindName("txtShareIP");
        chkSetInternetState = (CheckBox) FindName("chkSetInternetState");
    }

    private static void SetReminderShown(object source, CancelEventArgs args)
    {
        // The flag is set whatever the event arguments say, and nothing is cancelled.
        App.ReminderShowed = true;
    }
}
