// Stand-in for the phone that hosts the app: it does the phone's part of the start and no more.
// It creates ShareFolder.App, raises Launching, navigates the root frame to the start page
// (/MainPage.xaml) and prints what happens.
using System;
using Microsoft.Phone.Shell;
using ShareFolder;

try
{
    Console.WriteLine("Creating ShareFolder.App");
    new App();
    Console.WriteLine("Launching");
    PhoneApplicationService.Current.RaiseLaunching(new LaunchingEventArgs());
    Console.WriteLine("Navigating to /MainPage.xaml");
    App.RootFrame.Navigate(new Uri("/MainPage.xaml", UriKind.Relative));
    Console.WriteLine("Started: " + App.RootFrame.Content);
    return 0;
}
catch (Exception ex)
{
    if (App.Settings != null)
    {
        Console.WriteLine("Settings loaded: " + App.Settings.ProviderSettings.Count + " providers");
    }
    Console.WriteLine("The start stopped: " + ex.GetType().FullName + ": " + ex.Message);
    for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
    {
        Console.WriteLine("  caused by " + inner.GetType().FullName + ": " + inner.Message);
    }
    Console.WriteLine(ex.StackTrace);
    return 1;
}
