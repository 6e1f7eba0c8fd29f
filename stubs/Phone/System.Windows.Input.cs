// Stand-in for the phone platform (Silverlight's System.Windows.Input): plain event data.
namespace System.Windows.Input
{
    public class GestureEventArgs : RoutedEventArgs
    {
    }
}
