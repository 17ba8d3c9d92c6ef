/*
 * Reports identity details of the assembly that contains this class and builds a default license
 * file path from them. The GUID comes from the assembly's GuidAttribute, or Guid.Empty when there
 * is none. The name is the assembly's simple name, which getDefaultLicenseFileName joins to the
 * installpath read through the ac field.
 */
using System;
using System.Runtime.CompilerServices;
using System.Reflection;

namespace IxviVex
{
    public class ActClass_Licensing
    {
        private ActClass2 ac;
        private Act.Framework.ActFramework actfwk;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Guid getCurrentAssemblyGuid()
        {
            // Get the System.Runtime.InteropServices.GuidAttribute associated with the
            // currently executing assembly.
            var attributes = Assembly.GetExecutingAssembly()
                .GetCustomAttributes(typeof(System.Runtime.InteropServices.GuidAttribute), false);

            // Check if a GuidAttribute was found.
            if (attributes != null && attributes.Length > 0)
                return new Guid(((System.Runtime.InteropServices.GuidAttribute)attributes[0]).Value);
            else
                return Guid.Empty;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string getCurrentAssemblyName()
        {
            // GetExecutingAssembly returns the assembly holding this code, not the caller's
            // assembly.
            var assembly = Assembly.GetExecutingAssembly();
            var asmName = assembly.GetName();
            return asmName.Name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string getDefaultLicenseFileName()
        {
            // Always inserts a backslash and adds no extension; for example, installpath C:\App
            // and name IxviVex give C:\App\IxviVex.
            return string.Format("{0}\\{1}", ac.installpath, getCurrentAssemblyName());
        }
    }
}
