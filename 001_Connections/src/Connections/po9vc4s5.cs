/*
 * Defines the XML shapes used to persist connection lists and the helper that protects the
 * credential fields stored in them. Each record class is a public type with a parameterless
 * constructor and read/write properties, which is what XmlSerializer needs to read and write it.
 * User and Password are byte arrays, which XmlSerializer writes as base64 text. SecretProtector
 * converts between a plain string and those byte arrays with ProtectedData, and both of its
 * methods pass null through, so a record can carry no user or password at all.
 */
using System;
using System.IO.IsolatedStorage;
using System.Security.Cryptography;

namespace Connections
{
    /// <summary>
    /// Stored form of one ConnectionSettings2 entry in dav_con.xml: an identifier, a display name,
    /// a host and a numeric port, plus protected user and password bytes.
    /// </summary>
    public sealed class LegacyConnectionRecord
    {
        private string guid;

        private string name;

        private string host;

        private int port;

        /// <summary>
        /// Bytes from SecretProtector.ProtectText, or null when the user name was null or empty;
        /// the same holds for password.
        /// </summary>
        private byte[] user;

        private byte[] password;

        public LegacyConnectionRecord()
        {
        }

        public string Guid
        {
            get
            {
                return guid;
            }

            set
            {
                guid = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        public string Host
        {
            get
            {
                return host;
            }

            set
            {
                host = value;
            }
        }

        public int Port
        {
            get
            {
                return port;
            }

            set
            {
                port = value;
            }
        }

        public byte[] User
        {
            get
            {
                return user;
            }

            set
            {
                user = value;
            }
        }

        public byte[] Password
        {
            get
            {
                return password;
            }

            set
            {
                password = value;
            }
        }
    }

    /// <summary>
    /// Stored form of one ConnectionSettings entry in sbm_con.xml. It has a Service string where
    /// LegacyConnectionRecord has a Port number.
    /// </summary>
    public sealed class ServiceConnectionRecord
    {
        private string guid;

        private string name;

        private string host;

        private string service;

        /// <summary>
        /// Holds protected bytes or null, filled by ProtectText and read back through
        /// UnprotectText, as are the password bytes.
        /// </summary>
        private byte[] user;

        private byte[] password;

        public ServiceConnectionRecord()
        {
        }

        public string Guid
        {
            get
            {
                return guid;
            }

            set
            {
                guid = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        public string Host
        {
            get
            {
                return host;
            }

            set
            {
                host = value;
            }
        }

        public string Service
        {
            get
            {
                return service;
            }

            set
            {
                service = value;
            }
        }

        public byte[] User
        {
            get
            {
                return user;
            }

            set
            {
                user = value;
            }
        }

        public byte[] Password
        {
            get
            {
                return password;
            }

            set
            {
                password = value;
            }
        }
    }

    /// <summary>
    /// Adds an SSL flag and a path to the identifier, name, host, port and protected credential
    /// fields found in LegacyConnectionRecord.
    /// </summary>
    public sealed class WebLocationRecord
    {
        private string guid;

        private string name;

        private string host;

        private int port;

        private bool ssl;

        private string path;

        private byte[] user;

        private byte[] password;

        public WebLocationRecord()
        {
        }

        public string Guid
        {
            get
            {
                return guid;
            }

            set
            {
                guid = value;
            }
        }

        public string Name
        {
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        public string Host
        {
            get
            {
                return host;
            }

            set
            {
                host = value;
            }
        }

        public int Port
        {
            get
            {
                return port;
            }

            set
            {
                port = value;
            }
        }

        public bool SSL
        {
            get
            {
                return ssl;
            }

            set
            {
                ssl = value;
            }
        }

        public string Path
        {
            get
            {
                return path;
            }

            set
            {
                path = value;
            }
        }

        public byte[] User
        {
            get
            {
                return user;
            }

            set
            {
                user = value;
            }
        }

        public byte[] Password
        {
            get
            {
                return password;
            }

            set
            {
                password = value;
            }
        }
    }

    /// <summary>
    /// Wraps ProtectedData for credential fields. Text is UTF-8 encoded before it is protected and
    /// decoded the same way after it is unprotected, and no extra entropy is passed.
    /// </summary>
    internal sealed class SecretProtector
    {
        public static byte[] ProtectText(string text)
        {
            // Null and empty strings both yield null, so no protected data is stored for them. For
            // example, ProtectText("") returns null, and UnprotectText(null) later returns null,
            // so "" round-trips as null.
            if (!string.IsNullOrEmpty(text))
            {
                return ProtectedData.Protect(System.Text.Encoding.UTF8.GetBytes(text), null);
            }
            return null;
        }

        public static string UnprotectText(byte[] data)
        {
            if (data != null)
            {
                // Unprotect throws if the data is corrupted or cannot be unprotected in the
                // current context. Nothing here catches that, so a load that reaches this point
                // fails with the exception.
                var bytes = ProtectedData.Unprotect(data, null);
                return System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
            }
            return null;
        }
    }
}
