/*
 * Reads packed numbers and UTF-16 strings out of two embedded resources, and defines the
 * XML-serializable types for WebDAV PROPFIND requests and multistatus replies, plus two plain
 * holders for listing entries and transfer progress. Each reader class loads its resource once in
 * a static constructor: it Base64-decodes the resource name, opens the manifest stream, and has
 * ResourceDecoder strip a three-byte header and possibly bit-invert the payload. Values are then
 * fetched by byte offset, either as fixed-width numbers or as length-prefixed blocks whose prefix
 * is one, two or four bytes. Deserializing an empty content length reaches into the numeric
 * reader, so that resource is loaded on first use of EmbeddedResourceReader.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using WebDavLib.WebDavProtocol;

namespace WebDavClient
{
    /// <summary>
    /// Plain holder for one listing entry with no validation, so Length and LastModifiedTime stay 0
    /// and DateTime.MinValue until set.
    /// </summary>
    public sealed class FileEntry
    {
        private string name;
        public string Name{get{return name;}set{name = value;}}
        
        private long length;
        public long Length{get{return length;}set{length = value;}}

        private bool isFolder;
        public bool IsFolder{get { return isFolder; }set { isFolder = value; }}

        private DateTime lastModifiedTime;
        public DateTime LastModifiedTime{get { return lastModifiedTime; }set { lastModifiedTime = value; }}

        private string link;
        public string Link{get { return link; }set { link = value; }}
    }

    /// <summary>
    /// The percentage is stored exactly as given, with no clamping to the 0..100 range.
    /// </summary>
    public sealed class TransferProgress
    {
        private int progressPercentage;
        public int ProgressPercentage { get { return progressPercentage; }
            set { progressPercentage = value; }
        }
    }

    /// <summary>
    /// Numeric constants are read from the decoded resource bytes by absolute offset, so callers
    /// must know the layout; the only bounds check is the array's own.
    /// </summary>
    sealed class EmbeddedResourceReader
    {
        /// <summary>
        /// Filled by the static constructor and shared by every reader method below.
        /// </summary>
        internal static byte[] data;

        static EmbeddedResourceReader()
        {
            // Skips loading if data already holds an array; the static constructor itself runs at
            // most once per application domain.
            if (data == null)
            {
                // The resource name is kept Base64-encoded and is turned into a string through
                // UTF-8 before the lookup.
                string resourceName = ("V2ViRGF2TGliJQ==");
                byte[] nameBytes = System.Convert.FromBase64String(resourceName);
                resourceName = System.Text.Encoding.UTF8.GetString(nameBytes, 0, nameBytes.Length);

                    // GetManifestResourceStream returns null when no resource has that name, so
                    // the first ReadByte in DecodeStream would throw and the type initializer
                    // would fail.
                    Stream resourceStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
                    data = ResourceDecoder.DecodeStream(97, resourceStream);
            }
        }
        /// <summary>
        /// BitConverter reads in the machine's byte order, and offset plus 4 must stay within data.
        /// </summary>
        internal static Int32 ReadInt32(Int32 offset)
        {
            return System.BitConverter.ToInt32(data, offset);
        }
        internal static Int64 ReadInt64(Int32 offset)
        {
            return System.BitConverter.ToInt64(data, offset);
        }

        internal static float ReadSingle(Int32 offset)
        {
            return System.BitConverter.ToSingle(data, offset);
        }

        internal static double ReadDouble(Int32 offset)
        {
            return System.BitConverter.ToDouble(data, offset);
        }

        /// <summary>
        /// Reads a length prefix at offset, then copies that many bytes from just after the prefix
        /// into destination, starting at its first byte. Prefix forms: high bit clear means one
        /// byte holding 0..127 (0x05 gives 5); top bits 10 mean two bytes carrying 14 bits (0x81
        /// 0x02 gives 258); top bits 11 mean four bytes carrying 30 bits (0xC0 0x00 0x01 0x00 gives
        /// 256).
        /// </summary>
        internal static void CopyBytes(System.Array destination, Int32 offset)
        {
            Int32 length = 0;

            if ((data[offset] & 0x80) == 0x00) {
                length = data[offset]; offset++; }
            else if ((data[offset] & 0x40) == 0x00) {
                length = (data[offset] & ~0x80) << 8; length |= (data[offset + 1]); offset += 2; }
            else {
                length = (data[offset] & ~0xC0) << 24; length |= (data[offset + 1] << 16); length |= (data[offset + 2] << 8); length |= (data[offset + 3]); offset += 4; }

            // A zero length copies nothing and leaves destination untouched.
            if (length < 1)
                return;

            // BlockCopy counts in bytes, so destination must be a primitive array of at least
            // length bytes; for example, 8 bytes fill two ints.
            System.Buffer.BlockCopy(data, offset, destination, 0, length);
        }

    }
}


namespace WebDavClient
{
    /// <summary>
    /// Uses the same loading scheme as EmbeddedResourceReader, but from a second resource that
    /// holds length-prefixed strings.
    /// </summary>
    sealed class ResourceStrings {

        internal static byte[] data;

        static ResourceStrings() {
            if (data == null)
            {
                string resourceName = ("V2ViRGF2TGliJA==");
                byte[] nameBytes = System.Convert.FromBase64String(resourceName);
                resourceName = System.Text.Encoding.UTF8.GetString(nameBytes, 0, nameBytes.Length);

                    Stream resourceStream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
                    data = ResourceDecoder.DecodeStream(97, resourceStream);
            }
        }

        /// <summary>
        /// Uses the same one-, two- or four-byte prefix as CopyBytes. The length counts bytes, not
        /// characters, so a prefix of 6 yields three UTF-16 characters.
        /// </summary>
        internal static string GetString(Int32 offset)
        {
            Int32 length = 0;
            if ((data[offset] & 0x80) == 0x00) {
                length = data[offset]; offset++; }
            else if ((data[offset] & 0x40) == 0x00) {
                length = (data[offset] & ~0x80) << 8; length |= (data[offset + 1]); offset += 2; }
            else {
                length = (data[offset] & ~0xC0) << 24; length |= (data[offset + 1] << 16); length |= (data[offset + 2] << 8); length |= (data[offset + 3]); offset += 4; }

            // A zero-length entry returns the empty string without decoding.
            if (length < 1)
                return string.Empty;
            
            // Encoding.Unicode is little-endian UTF-16, so each character takes two bytes of the
            // counted length.
            string text = System.Text.Encoding.Unicode.GetString(data, offset, length);
            return text;
        }
    }

    sealed class ResourceDecoder {
        /// <summary>
        /// Reads a one-byte flag, discards the next two header bytes, then reads the rest of the
        /// stream into a buffer. The flag is stored bit-inverted, and when bit 5 of the inverted
        /// value is set every payload byte is inverted as well; for example, a stored 0xDF inverts
        /// to 0x20, which turns payload inversion on.
        /// </summary>
        internal static byte[] DecodeStream(long seed, System.IO.Stream stream)
        {
            byte flags = (byte)stream.ReadByte();
            flags = (byte)~flags;
            for (Int32 headerIndex = 1; headerIndex < 3; headerIndex++)
                stream.ReadByte();

            // The buffer size comes from the stream's remaining length, so the stream must support
            // Length and Position.
            byte[] buffer = new byte[stream.Length - stream.Position];
            
            Int32 bytesRead = stream.Read(buffer, 0, buffer.Length);

            // Applying ~ to a byte yields an int, hence the cast back to byte.
            if ((flags & (1 << 5)) != 0) for (Int32 index = 0, count = buffer.Length; index < count; index++) buffer[index] = (byte)~buffer[index];

            return buffer;
        }

    }
}

namespace WebDavLib.WebDavProtocol
{
    /// <summary>
    /// Root of a DAV: multistatus reply. XmlSerializer fills response with one entry per response
    /// element and leaves it null when there are none.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="DAV:")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="DAV:", IsNullable=false)]
    public class multistatus {
        
        private multistatusResponse[] responseField;
        
        [System.Xml.Serialization.XmlElementAttribute("response")]
        public multistatusResponse[] response {
            get {
                return this.responseField;
            }
            set {
                this.responseField = value;
            }
        }
    }
    
    /// <summary>
    /// One resource in the reply: href names it, and propstat groups its properties by the status
    /// they were returned with.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="DAV:")]
    public class multistatusResponse {
        
        private string hrefField;
        
        private multistatusResponsePropstat[] propstatField;

        public string href {
            get {
                return this.hrefField;
            }
            set {
                this.hrefField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("propstat")]
        public multistatusResponsePropstat[] propstat {
            get {
                return this.propstatField;
            }
            set {
                this.propstatField = value;
            }
        }
    }

    /// <summary>
    /// status holds the raw status-line text, and prop holds the properties that share that status.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="DAV:")]
    public class multistatusResponsePropstat
    {
        
        private multistatusResponsePropstatProp propField;
        
        private string statusField;

        public multistatusResponsePropstatProp prop
        {
            get
            {
                return this.propField;
            }
            set
            {
                this.propField = value;
            }
        }
        
        public string status
        {
            get
            {
                return this.statusField;
            }
            set
            {
                this.statusField = value;
            }
        }
    }
    
    /// <summary>
    /// Receives the properties of one propstat. Any element missing from the reply leaves its
    /// member null, including the nullable length.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="DAV:")]
    public class multistatusResponsePropstatProp
    {
        
        private multistatusResponsePropstatPropCreationdate creationdateField;
        
        private string getcontentlanguageField;
        
        private long? getcontentlengthField;
        
        private string getcontenttypeField;
        
        private multistatusResponsePropstatPropGetlastmodified getlastmodifiedField;
        
        private multistatusResponsePropstatPropResourcetype resourcetypeField;
        
        public multistatusResponsePropstatPropCreationdate creationdate
        {
            get
            {
                return this.creationdateField;
            }
            set
            {
                this.creationdateField = value;
            }
        }

        public string getcontentlanguage
        {
            get
            {
                return this.getcontentlanguageField;
            }
            set
            {
                this.getcontentlanguageField = value;
            }
        }
        
        /// <summary>
        /// Excluded from XML so that LenAsString alone maps the getcontentlength element and can
        /// handle empty text.
        /// </summary>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public long? getcontentlength
        {
            get
            {
                return this.getcontentlengthField;
            }
            set
            {
                this.getcontentlengthField = value;
            }
        }
        
        /// <summary>
        /// Bridges the element text and the nullable length. The getter gives null when no length
        /// is set, and the serializer then writes no element. The setter parses non-empty text with
        /// long.Parse, which throws on non-numeric text, and maps empty text to the 32-bit value
        /// stored at offset 120 of the embedded numeric data.
        /// </summary>
        [System.Xml.Serialization.XmlElementAttribute("getcontentlength")]
        public string LenAsString {
            get {
                return this.getcontentlength == null ? null : this.getcontentlength.ToString();
            }
            set {
                getcontentlength = !string.IsNullOrEmpty(value) ? long.Parse(value) : WebDavClient.EmbeddedResourceReader.ReadInt32(120);
            }
        }
        
        public string getcontenttype
        {
            get
            {
                return this.getcontenttypeField;
            }
            set
            {
                this.getcontenttypeField = value;
            }
        }
        
        public multistatusResponsePropstatPropGetlastmodified getlastmodified
        {
            get
            {
                return this.getlastmodifiedField;
            }
            set
            {
                this.getlastmodifiedField = value;
            }
        }
        
        public multistatusResponsePropstatPropResourcetype resourcetype
        {
            get
            {
                return this.resourcetypeField;
            }
            set
            {
                this.resourcetypeField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="DAV:")]
    public class multistatusResponsePropstatPropCreationdate
    {
        
        private string dtField;
        
        private System.DateTime valueField;
        
        /// <summary>
        /// A namespace-qualified attribute from the given urn namespace rather than from DAV:.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute(Namespace="urn:uuid:c2f41010-65b3-11d1-a29f-00aa00c14882/", Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string dt
        {
            get
            {
                return this.dtField;
            }
            set
            {
                this.dtField = value;
            }
        }
        
        /// <summary>
        /// XmlSerializer parses this text as xs:dateTime, so element text in any other format makes
        /// deserialization throw.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public System.DateTime Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="DAV:")]
    public class multistatusResponsePropstatPropGetlastmodified
    {
        
        private string dtField;
        
        private string valueField;
        
        [System.Xml.Serialization.XmlAttributeAttribute(Namespace="urn:uuid:c2f41010-65b3-11d1-a29f-00aa00c14882/", Form=System.Xml.Schema.XmlSchemaForm.Qualified)]
        public string dt
        {
            get
            {
                return this.dtField;
            }
            set
            {
                this.dtField = value;
            }
        }
        
        /// <summary>
        /// Kept as raw text, so callers must parse the date themselves.
        /// </summary>
        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value
        {
            get
            {
                return this.valueField;
            }
            set
            {
                this.valueField = value;
            }
        }
    }
    
    /// <summary>
    /// collection is typed as object because only the element's presence matters; when the element
    /// is absent the member stays null.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="DAV:")]
    public class multistatusResponsePropstatPropResourcetype
    {

        private object collectionField;
        
        public object collection
        {
            get
            {
                return this.collectionField;
            }
            set
            {
                this.collectionField = value;
            }
        }
    }


    /// <summary>
    /// Request body for PROPFIND, serialized as a DAV: propfind element that names the properties
    /// to fetch.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="DAV:")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="DAV:", IsNullable=false)]
    public class propfind
    {
        
        private propfindProp propField;
        
        public propfindProp prop
        {
            get
            {
                return this.propField;
            }
            set
            {
                this.propField = value;
            }
        }
    }
    
    /// <summary>
    /// Each member left null is omitted on serialization, while a non-null value emits an element
    /// named after the member and so selects that property.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="DAV:")]
    public class propfindProp
    {
        
        private object getlastmodifiedField;
        
        private object getcontentlengthField;
        
        private object getcontenttypeField;
        
        private object resourcetypeField;
        
        private object getetagField;
        
        private object lockdiscoveryField;
        
        public object getlastmodified
        {
            get
            {
                return this.getlastmodifiedField;
            }
            set
            {
                this.getlastmodifiedField = value;
            }
        }
        
        public object getcontentlength
        {
            get
            {
                return this.getcontentlengthField;
            }
            set
            {
                this.getcontentlengthField = value;
            }
        }
        
        public object getcontenttype
        {
            get
            {
                return this.getcontenttypeField;
            }
            set
            {
                this.getcontenttypeField = value;
            }
        }
        
        public object resourcetype
        {
            get
            {
                return this.resourcetypeField;
            }
            set
            {
                this.resourcetypeField = value;
            }
        }
        
        public object getetag
        {
            get
            {
                return this.getetagField;
            }
            set
            {
                this.getetagField = value;
            }
        }
        
        public object lockdiscovery
        {
            get
            {
                return this.lockdiscoveryField;
            }
            set
            {
                this.lockdiscoveryField = value;
            }
        }
    }
}
