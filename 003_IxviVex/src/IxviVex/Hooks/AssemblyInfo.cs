using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using Microsoft.VisualBasic.CompilerServices;

using IxviVex;

namespace IxviVex.Hooks {
    // ***** Help support for assembly version information
    public class AssemblyInfo {
        // ***** Current assembly type, to obtain version information from
        private Type m_asmType;

        // ***** The assemblies full name (with version)
        public string AsmFQName {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                string arg = m_asmType.Assembly.GetName().FullName.ToString();
                return arg;
            }
        }

        // ***** Assembly Simple Name
        public string AsmName {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                string arg = m_asmType.Assembly.GetName().Name.ToString();
                return arg;
            }
        }

        public bool BetaRelease {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                bool arg = true;
                return arg;
            }
        }

        public string CodeBase {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                string arg = m_asmType.Assembly.CodeBase;
                return arg;
            }
        }

        // ***** AssemblyCompanyAttribute
        public string Company {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                Type type_lc = default(Type);
                AssemblyCompanyAttribute attrib_lc = default(AssemblyCompanyAttribute);
                string ReturnValue = default(string);
                type_lc = typeof(AssemblyCompanyAttribute);
                object[] attribs_lc = m_asmType.Assembly.GetCustomAttributes(type_lc, false);
                attrib_lc = (AssemblyCompanyAttribute)attribs_lc[0];
                ReturnValue = attrib_lc.Company;
                return ReturnValue;
            }
        }

        // ***** AssemblyCopyrightAttribute
        public string Copyright {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                Type type_lc = default(Type);
                AssemblyCopyrightAttribute attrib_lc = default(AssemblyCopyrightAttribute);
                string ReturnValue = default(string);
                type_lc = typeof(AssemblyCopyrightAttribute);
                object[] attribs_lc = m_asmType.Assembly.GetCustomAttributes(type_lc, false);
                attrib_lc = (AssemblyCopyrightAttribute)attribs_lc[0];
                ReturnValue = attrib_lc.Copyright;
                return ReturnValue;
            }
        }

        // ***** AssemblyDescriptionAttribute
        public string Description {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                Type type_lc = default(Type);
                AssemblyDescriptionAttribute attrib_lc = default(AssemblyDescriptionAttribute);
                string ReturnValue = default(string);
                type_lc = typeof(AssemblyDescriptionAttribute);
                attrib_lc = (AssemblyDescriptionAttribute)m_asmType.Assembly.GetCustomAttributes(type_lc, false)[0];
                ReturnValue = attrib_lc.Description;
                return ReturnValue;
            }
        }

        public string FileVersion {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                string arg = FileVersionInfo.GetVersionInfo(Events.HookAssemblyDetails.GetType().Assembly.Location).FileVersion.ToString();
                return arg;
            }
        }

        public string NetworkVersion {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                string arg = Conversions.ToString(false);
                return arg;
            }
        }

        // ***** AssemblyProductAttribute
        public string Product {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                Type type_lc = default(Type);
                AssemblyProductAttribute attrib_lc = default(AssemblyProductAttribute);
                string ReturnValue = default(string);
                type_lc = typeof(AssemblyProductAttribute);
                object[] attribs_lc = m_asmType.Assembly.GetCustomAttributes(type_lc, false);
                attrib_lc = (AssemblyProductAttribute)attribs_lc[0];
                ReturnValue = attrib_lc.Product;
                return ReturnValue;
            }
        }

        public string ProductDescription {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                string arg = Resources.GetString("ProductDescription");
                return arg;
            }
        }

        public string RegisterFile {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                string arg = Resources.GetString("RegisterFile");
                return arg;
            }
        }

        public string SKU {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                string arg = Resources.GetString("SKU");
                return arg;
            }
        }

        // ***** AssemblyTitleAttribute
        public string Title {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                Type type_lc = default(Type);
                AssemblyTitleAttribute attrib_lc = default(AssemblyTitleAttribute);
                type_lc = typeof(AssemblyTitleAttribute);
                attrib_lc = (AssemblyTitleAttribute)m_asmType.Assembly.GetCustomAttributes(type_lc, false)[0];
                return attrib_lc.Title;
            }
        }

        // ***** the assemblies version
        public string Version {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                string arg = m_asmType.Assembly.GetName().Version.ToString();
                return arg;
            }
        }

        // ***** Web about page URL
        public string WebAboutPage {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get {
                string WebAboutPage = "";
                return WebAboutPage;
            }
        }
    }
}
