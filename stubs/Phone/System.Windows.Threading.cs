// Stand-in for the phone platform (Silverlight's System.Windows.Threading): one dispatcher that
// runs what it is given at once, on the caller's thread.
namespace System.Windows.Threading
{
    public class Dispatcher
    {
        internal static Dispatcher Current { get; } = new Dispatcher();

        /// <summary>Runs the action now (the phone would queue it on the UI thread).</summary>
        public DispatcherOperation BeginInvoke(Action a)
        {
            a();
            return new DispatcherOperation();
        }
    }

    public class DispatcherOperation
    {
    }
}
