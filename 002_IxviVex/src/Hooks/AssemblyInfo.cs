using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic.CompilerServices;

namespace IxviVex.Hooks
{
    public class AssemblyInfo
    {
        private Type myType;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public AssemblyInfo()
          : base()
        {
            myType = typeof(AssemblyInfo);
        }

        public string FileVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return FileVersionInfo.GetVersionInfo(Events.AssemblyInfo.GetType().Assembly.Location).FileVersion.ToString();
            }
        }

        public string Title
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Get all Title attributes on this assembly
                object[] attributes = myType.Assembly.GetCustomAttributes(typeof(AssemblyTitleAttribute), false);
                // Select the first one
                AssemblyTitleAttribute titleAttribute = (AssemblyTitleAttribute)attributes[0];
                return titleAttribute.Title;
            }
        }

        public string Company
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Get all Company attributes on this assembly
                object[] attributes = myType.Assembly.GetCustomAttributes(typeof(AssemblyCompanyAttribute), false);
                // Return the value of the first one
                return ((AssemblyCompanyAttribute)attributes[0]).Company;
            }
        }

        public string Product
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Get all Product attributes on this assembly
                object[] attributes = myType.Assembly.GetCustomAttributes(typeof(AssemblyProductAttribute), false);
                // Return the value of the first one
                return ((AssemblyProductAttribute)attributes[0]).Product;
            }
        }

        public string Description
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Get all Description attributes on this assembly
                object[] attributes = myType.Assembly.GetCustomAttributes(typeof(AssemblyDescriptionAttribute), false);
                // Return the value of the first one
                return ((AssemblyDescriptionAttribute)attributes[0]).Description;
            }
        }

        public string Copyright
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Get all Copyright attributes on this assembly
                object[] attributes = myType.Assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
                // Return the value of the first one
                return ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
            }
        }

        public bool BetaRelease
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return true;
            }
        }

        public string SKU
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
#if STANDARD
                return "Standard";
#elif BETA || BETA1
                return "Trial";
#else
                return "Free";
#endif
            }
        }

        public string RegisterFile
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
#if BETA || BETA1
                return "Trials.txt";
#else
                return "Licenses.txt";
#endif
            }
        }

        public string NetworkVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Conversions.ToString(false);
            }
        }

        public string AsmName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return myType.Assembly.GetName().Name.ToString();
            }
        }

        public string AsmFQName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return myType.Assembly.GetName().FullName.ToString();
            }
        }

        public string ProductDescription
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Cryptor.Decrypt("kFtsajdmc0/Vx52ZiBz7cV7/Wep3BFzKBoE14eOqy9NUlpOdaiwVmrIempQFmGK1");
            }
        }

        public string WebAboutPage
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return "";
            }
        }

        public string Version
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return myType.Assembly.GetName().Version.ToString();
            }
        }

        public string CodeBase
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return myType.Assembly.CodeBase;
            }
        }
    }
}
