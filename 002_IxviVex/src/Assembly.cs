/*
 * Reads identity metadata from a reflection assembly: the caller's, or by default the one
 * containing this class. The constructor fills every value once through private setters: the
 * GuidAttribute value, the simple name and a four-part version string. That string is then split
 * into numeric major, minor and third components, and all values are read-only afterwards. Two
 * static helpers return the location and directory of the executing assembly without building an
 * instance.
 */
using System;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Runtime;
using System.Runtime.CompilerServices;

namespace IxviVex
{
    public class Assembly
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int major;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int minor;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int revision;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string version;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private Guid id;

        /// <summary>
        /// Source of all metadata; set once in the constructor and never null afterwards.
        /// </summary>
        private System.Reflection.Assembly myAssembly;


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetExecutingFilename()
        {
            // Location is an empty string for assemblies loaded from a byte array rather than a
            // file.
            return System.Reflection.Assembly.GetExecutingAssembly().Location;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetExecutingPath()
        {
            return Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        }

        public int Major {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.major; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { this.major = value; }
        }
        public int Minor {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.minor; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { this.minor = value; }
        }
        public int Revision {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.revision; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { this.revision = value; }
        }
        public string Version {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.version; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { this.version = value; }
        }
        public string Name {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.name; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { this.name = value; }
        }
        public Guid Id {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.id; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { this.id = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Assembly(System.Reflection.Assembly assembly = null)
        {
            // A null argument falls back to the assembly holding this class, because
            // GetExecutingAssembly is called from here.
            this.myAssembly = (assembly == null ? System.Reflection.Assembly.GetExecutingAssembly() : assembly);

            this.Id = getAssemblyGuid(this.myAssembly);
            this.Name = getAssemblyName(this.myAssembly);
            // Version must be assigned before SeparateVersion runs, since that method parses
            // this.Version rather than the assembly.
            this.Version = getFileVersion(this.myAssembly);
            SeparateVersion();
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SeparateVersion()
        {
            this.Major = getVersion_Major(this.Version);
            this.Minor = getVersion_Minor(this.Version);
            this.Revision = getVersion_Release(this.Version);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int getVersion_Major(string versionStr)
        {
            string[] strParts;

            // RemoveEmptyEntries drops empty segments, so "1..2" splits into "1" and "2" and its
            // Minor becomes 2; int.Parse throws on any non-numeric part.
            strParts = versionStr.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

            // An empty version string yields no parts, so every component falls back to 0.
            return strParts != null && strParts.Length > 0 ? int.Parse(strParts[0]) : 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int getVersion_Minor(string versionStr)
        {
            string[] strParts;

            strParts = versionStr.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

            // The length check guards the index: "5" alone gives Major 5 and Minor 0.
            return strParts != null && strParts.Length > 1 ? int.Parse(strParts[1]) : 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int getVersion_Release(string versionStr)
        {
            string[] strParts;

            strParts = versionStr.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

            return strParts != null && strParts.Length > 2 ? int.Parse(strParts[2]) : 0;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getAssemblyName(System.Reflection.Assembly assembly)
        {
            var assemblyName = assembly.GetName();

            return assemblyName.Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Guid getAssemblyGuid(System.Reflection.Assembly assembly)
        {
            object[] attributes;
            bool isContains;
            Guid assemblyGuid;

            // Derleme özelliklerinden Guid al
            attributes =
                   assembly.GetCustomAttributes(
                           typeof(System.Runtime.InteropServices.GuidAttribute),
                           false);

            // Only the first GuidAttribute is used; the false argument skips inherited attributes,
            // and a missing attribute gives Guid.Empty.
            if ((isContains = attributes.Length > 0))
                assemblyGuid = new Guid(((GuidAttribute)attributes[0]).Value);
            else
                assemblyGuid = Guid.Empty;

            return assemblyGuid;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        private string getFileVersion(System.Reflection.Assembly assembly)
        {
            Version fileVersion;
            string versionStr;
            bool hasAssembly;

            // A null assembly yields an empty string, which the version parsers turn into zeros.
            if ((hasAssembly = assembly != null))
            {
                fileVersion = assembly.GetName().Version;
                versionStr = fileVersion.ToString(4);
            }
            else
                versionStr = string.Empty;

            return versionStr;
        }
    }
}
