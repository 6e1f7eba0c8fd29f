// Stand-in for the phone platform: namespaces of Silverlight that the app imports without calling
// into them (System.Windows.Documents, Ink, Automation.Peers), each with one of its types, empty,
// so that the namespace exists.
namespace System.Windows.Documents
{
    public abstract class TextElement : DependencyObject
    {
    }
}

namespace System.Windows.Ink
{
    public sealed class Stroke : DependencyObject
    {
    }
}

namespace System.Windows.Automation.Peers
{
    public abstract class AutomationPeer : DependencyObject
    {
    }
}
