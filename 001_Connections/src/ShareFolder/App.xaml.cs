/*
 * The application class. Its constructor wires up the frame, language, settings, trial state and
 * usage tracking in order. Static properties hold state that pages share: settings, the selected
 * provider and media, the share operation and a lazily built view model. Frame navigation handlers
 * set the root visual on the first navigation and clear the back stack after a reset. The handler
 * for unhandled exceptions breaks into an attached debugger; otherwise it shows a message and
 * marks the exception handled.
 */
using Connections;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using ShareFolder.Resources;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Navigation;
using Telerik.Windows.Controls;
using Windows.ApplicationModel.DataTransfer.ShareTarget;

namespace ShareFolder
{
	public class App : Application
	{
		private bool phoneApplicationInitialized;
		private bool contentLoaded;
		public static PhoneApplicationFrame RootFrame
		{
			get
			{
				return rootFrame;
			}
			private set
			{
				rootFrame = value;
			}
		}
		public static RadTrialApplicationReminder Reminder
		{
			get
			{
				return App.reminder;
			}
			set
			{
				App.reminder = value;
			}
		}
		public static DateTime InstallationDate
		{
			get
			{
				return App.installationDate;
			}
			set
			{
				App.installationDate = value;
			}
		}
		public static bool ReminderShowed
		{
			get
			{
				return App.reminderShowed;
			}
			set
			{
				App.reminderShowed = value;
			}
		}
		public static IStorageProvider SelectedProvider
		{
			get
			{
				return App.selectedProvider;
			}
			set
			{
				App.selectedProvider = value;
			}
		}
		public static List<FileEntry2> SelectedImages
		{
			get
			{
				return App.selectedImages;
			}
			set
			{
				App.selectedImages = value;
			}
		}
		public static FileEntry2 SelectedVideo
		{
			get
			{
				return App.selectedVideo;
			}
			set
			{
				App.selectedVideo = value;
			}
		}
		public static ProviderConfig Settings
		{
			get
			{
				return App.settings;
			}
			private set
			{
				App.settings = value;
			}
		}
		public static bool NeedToReloadProviders
		{
			get
			{
				return App.needToReloadProviders;
			}
			set
			{
				App.needToReloadProviders = value;
			}
		}
		public static ShareOperation ShareOperation
		{
			get
			{
				return App.shareOperation;
			}
			set
			{
				App.shareOperation = value;
			}
		}
		/// <summary>
		/// Built on the first read and kept afterwards, so every caller shares one instance.
		/// </summary>
		public static ConnectionViewModel ViewModel
		{
			get
			{
				if (App.viewModel == null)
				{
					App.viewModel = new ConnectionViewModel();
				}
				return App.viewModel;
			}
		}
		/// <summary>
		/// The order matters. InitializeLanguage sets properties on RootFrame, so
		/// InitializePhoneApplication must create the frame first or RootFrame would still be null.
		/// </summary>
		public App()
		{
			base.UnhandledException += new EventHandler<ApplicationUnhandledExceptionEventArgs>(this.Application_UnhandledException);
			this.InitializeComponent();
			this.InitializePhoneApplication();
			this.InitializeLanguage();
			App.Settings = ProviderConfig.Load();
			PackageFiles.LoadFilesAsync();
			TrialState.RefreshTrialStatus();
			string text = Assembly.GetExecutingAssembly().FullName.Split(new char[]
			{
				','
			})[1].Split(new char[]
			{
				'='
			})[1];
			ApplicationUsageHelper.Init(text);
			App.InstallationDate = ApplicationUsageHelper.InitialInstallationDate;
			if (TrialState.IsTrial)
			{
				// The reminder exists only in trial mode, so App.Reminder stays null for full
				// versions.
				App.Reminder = new RadTrialApplicationReminder();
				App.Reminder.OccurrenceUsageCount = new int?(1);
				App.Reminder.AllowedTrialPeriod = new TimeSpan?(new TimeSpan(14, 0, 0, 0));
				// The message shows whole remaining days, so 10 days and 5 hours appear as 10.
				App.Reminder.TrialReminderMessageBoxInfo.Content = string.Format(AppResources.TrialReminderText, App.Reminder.RemainingTrialPeriod.Value.Days);
				App.Reminder.TrialExpiredMessageBoxInfo.Content = AppResources.TrialExpiredText;
			}
			if (Debugger.IsAttached)
			{
				Application.Current.Host.Settings.EnableFrameRateCounter = true;
				PhoneApplicationService.Current.UserIdleDetectionMode = IdleDetectionMode.Disabled;
			}
		}

		private void Application_Launching(object sender, LaunchingEventArgs e)
		{
			// ShareOperation is stored only for share-target launches. A normal launch leaves it
			// unchanged, which is null unless it was set earlier.
			ShareLaunchingEventArgs shareLaunchingEventArgs = e as ShareLaunchingEventArgs;
			if (shareLaunchingEventArgs != null)
			{
				App.ShareOperation = shareLaunchingEventArgs.ShareTargetActivatedEventArgs.ShareOperation;
			}
		}

		private void Application_Activated(object sender, ActivatedEventArgs e)
		{
		}

		private void Application_Deactivated(object sender, DeactivatedEventArgs e)
		{
		}

		private void Application_Closing(object sender, ClosingEventArgs e)
		{
		}

		private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
		{
			if (Debugger.IsAttached)
			{
				Debugger.Break();
			}
		}

		private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
		{
			if (Debugger.IsAttached)
			{
				Debugger.Break();
				return;
			}
			// The message box result is not used. Setting Handled keeps the application running
			// after the exception.
			MessageBoxResult messageBoxResult = MessageBox.Show(ResourceStrings.GetString(490));
			e.Handled = true;
		}

		private void InitializePhoneApplication()
		{
			// The flag makes repeat calls do nothing, so the frame and its handlers are created
			// once.
			if (this.phoneApplicationInitialized)
			{
				return;
			}
			App.RootFrame = new TransitionFrame();
			App.RootFrame.Navigated += new NavigatedEventHandler(this.CompleteInitializePhoneApplication);
			App.RootFrame.NavigationFailed += new NavigationFailedEventHandler(this.RootFrame_NavigationFailed);
			App.RootFrame.Navigated += new NavigatedEventHandler(this.CheckForResetNavigation);
			this.phoneApplicationInitialized = true;
		}

		private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
		{
			// RootVisual is assigned on the first completed navigation. The handler then
			// unsubscribes itself, so later navigations skip this step.
			if (base.RootVisual != App.RootFrame)
			{
				base.RootVisual = App.RootFrame;
			}
			App.RootFrame.Navigated -= new NavigatedEventHandler(this.CompleteInitializePhoneApplication);
		}

		private void CheckForResetNavigation(object sender, NavigationEventArgs e)
		{
			if (e.NavigationMode == NavigationMode.Reset)
			{
				// A Reset navigation arms ClearBackStackAfterReset for the next navigation only.
				App.RootFrame.Navigated += new NavigatedEventHandler(this.ClearBackStackAfterReset);
			}
		}

		private void ClearBackStackAfterReset(object sender, NavigationEventArgs e)
		{
			// The handler unsubscribes first, so it runs once for each reset, even when it returns
			// early below.
			App.RootFrame.Navigated -= new NavigatedEventHandler(this.ClearBackStackAfterReset);
			if (e.NavigationMode != NavigationMode.New && e.NavigationMode != NavigationMode.Refresh)
			{
				return;
			}
			// RemoveBackEntry returns null once the back stack is empty, which ends the loop.
			while (App.RootFrame.RemoveBackEntry() != null)
			{
			}
		}

		private void InitializeLanguage()
		{
			try
			{
				App.RootFrame.Language = XmlLanguage.GetLanguage(AppResources.ResourceLanguage);
				FlowDirection flowDirection = (FlowDirection)Enum.Parse(typeof(FlowDirection), AppResources.ResourceFlowDirection);
				App.RootFrame.FlowDirection = flowDirection;
			}
			catch
			{
				if (Debugger.IsAttached)
				{
					Debugger.Break();
				}
				// Rethrowing makes a bad language or flow-direction resource stop startup rather
				// than leave the frame half configured.
				throw;
			}
		}

		[DebuggerNonUserCode]
		public void InitializeComponent()
		{
			if (this.contentLoaded)
			{
				return;
			}
			this.contentLoaded = true;
			Application.LoadComponent(this, new Uri("/ShareFolder;component/App.xaml", UriKind.Relative));
		}

		private static bool reminderShowed;

		private static ConnectionViewModel viewModel;

		private static ProviderConfig settings;

		private static bool needToReloadProviders;

		private static ShareOperation shareOperation;

		private static List<FileEntry2> selectedImages;

		private static IStorageProvider selectedProvider;

		private static FileEntry2 selectedVideo;

		private static PhoneApplicationFrame rootFrame;

		private static RadTrialApplicationReminder reminder;

		private static DateTime installationDate;
	}
}
