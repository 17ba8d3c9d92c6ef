/*
 * Keeps a private initialized flag that nothing here sets. Initialize and the static constructor
 * are empty, and the instance constructor passes the new object to InitializeInstance.
 */
using static HiddenStrings.ObfuscatorRuntime;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Act.Framework;

namespace RuntimeSupport
{
	internal partial class StartupHelper
	{
		private static bool initialized;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Initialize()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public StartupHelper()
		{
			InitializeInstance(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static StartupHelper()
		{
		}
	}
}
