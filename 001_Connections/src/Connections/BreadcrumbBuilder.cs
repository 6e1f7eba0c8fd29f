/*
 * Keeps a stack of pushed path segments and joins them into one breadcrumb string, oldest first,
 * swapping the separator resource for another when IsWeb is set.
 */
namespace Connections
{
    using System.Collections.Generic;

    public sealed class BreadcrumbBuilder {
        private bool isWeb;
        private Stack<string> segments = new Stack<string>();

        public bool IsWeb {
            get { return this.isWeb; }
            set { this.isWeb = value; }
        }

        public void PushSegment(string segment)
        {
            this.segments.Push(segment);
        }

        /// <summary>
        /// Push must come before pop, since Pop on an empty Stack throws InvalidOperationException.
        /// </summary>
        public void PopSegment()
        {
            this.segments.Pop();
        }

        /// <summary>
        /// Stack enumeration runs newest first, so each older segment is prepended: pushing A then
        /// B yields A, separator, B; an empty stack returns null.
        /// </summary>
        public string BuildPath()
        {
            string result = null;
            foreach (string s in segments)
            {
                result = s + ((result == null) ? (string.Empty) : (ResourceStrings.GetString(1709))) + result;
            }
            if (IsWeb)
            {
                if (!string.IsNullOrEmpty(result))
                {
                    result = result.Replace(ResourceStrings.GetString(1709), ResourceStrings.GetString(1712));
                }
            }
            return result;
        }

        public void ClearSegments()
        {
            segments.Clear();
        }

        public string CurrentSegment()
        {
            // Returns the top segment only when the count exceeds the stored threshold.
            if (segments.Count > EmbeddedDataReader.ReadInt32(2904))
            {
                return segments.Peek();
            }
            return ResourceStrings.GetString(11313);
        }
    }
}
