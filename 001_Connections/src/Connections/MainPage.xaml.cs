/*
 * Code-behind for a page. Its constructor loads the XAML and shows a version string built from the
 * assembly's full name, taking the second comma-separated part and then the text after '='. The
 * upgrade button is shown only while TrialState.IsTrial is true. Each button handler opens a phone
 * task for feedback mail, the store page, a web page or a review.
 */
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using ShareFolder;
using ShareFolder.UI.Providers;
using System;
using System.Windows;

namespace Connections
{
	public sealed class MainPage : PhoneApplicationPage
	{
		public MainPage()
		{
			this.InitializeComponent();
			this.HeaderText.Text = "v" + System.Reflection.Assembly.GetExecutingAssembly().FullName.Split(new char[]
			{
				','
			})[1].Split(new char[]
			{
				'='
			})[1];
			// The button is left in whatever state the XAML gives it, so a full version only hides
			// it if the markup does.
			if (TrialState.IsTrial)
			{
				this.UpgradeButton.Visibility = Visibility.Visible;
			}
		}

		private void btnFeedBack_Click(object sender, RoutedEventArgs e)
		{
			new EmailComposeTask
			{
				To = "feedback@mail.example", 
				Subject = "Cloud Manager Android Тtem : "
			}.Show();
		}

		private void btnUpgrade_Click(object sender, RoutedEventArgs e)
		{
			new MarketplaceDetailTask().Show();
		}

		private void btnFollow_Click(object sender, RoutedEventArgs e)
		{
			new WebBrowserTask
			{
				Uri = new Uri("https://social.example/app-page", UriKind.Absolute)
			}.Show();
		}

		private void btnRate_Click(object sender, RoutedEventArgs e)
		{
			new MarketplaceReviewTask().Show();
		}

		[System.Diagnostics.DebuggerNonUserCode]
		public void InitializeComponent()
		{
			if (this.contentLoaded)
			{
				return;
			}
			this.contentLoaded = true;
			System.Windows.Application.LoadComponent(this, new System.Uri("/ShareFolder;component/Main/MainPage.xaml", UriKind.Relative));
			this.RootGrid = (System.Windows.Controls.Grid)base.FindName("cl1");
			this.ContentGrid = (System.Windows.Controls.Grid)base.FindName("c8af7ae22f6e0b1bc7fddca890e24b596");
			this.HeaderText = (System.Windows.Controls.TextBlock)base.FindName("cff7e44dd33b1bc594a01920dcb8c1d42");
			this.UpgradeButton = (System.Windows.Controls.Button)base.FindName("UpgradeAppBar");
			this.FeedBackButton = (System.Windows.Controls.Button)base.FindName("FeedBackAppBar");
			this.FollowButton = (System.Windows.Controls.Button)base.FindName("WebSite");
			this.RateButton = (System.Windows.Controls.Button)base.FindName("RateAppBar");
		}

		internal System.Windows.Controls.Grid RootGrid;

		internal System.Windows.Controls.Grid ContentGrid;

		internal System.Windows.Controls.TextBlock HeaderText;

		internal System.Windows.Controls.Button UpgradeButton;

		internal System.Windows.Controls.Button FeedBackButton;

		internal System.Windows.Controls.Button FollowButton;

		internal System.Windows.Controls.Button RateButton;

		private bool contentLoaded;
	}

	/// <summary>
	/// The constructor discards its string, so the attribute carries no data at run time.
	/// </summary>
	internal class AssemblyInfoAttribute : System.Attribute
	{
		public AssemblyInfoAttribute(string str)
		{
		}
	}
}
