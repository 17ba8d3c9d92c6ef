/*
 * Resolves metadata tokens to runtime type and field handles within the first module of the
 * assembly that declares this class. The static constructor stores that module's handle once, so
 * both resolve methods rely on it having run before they are called. The remaining helpers return
 * fixed true or false values, and the NoInlining attribute on each member keeps every call as a
 * real call.
 */
using static HiddenStrings.ObfuscatorRuntime;
using System;
using System.Windows.Forms;
using System.Runtime.CompilerServices;

namespace MetadataSupport
{
	internal partial class MetadataTokenResolver
	{
		internal static ModuleHandle moduleHandle;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static RuntimeTypeHandle ResolveTypeHandle(int token)
		{
			return moduleHandle.GetRuntimeTypeHandleFromMetadataToken(token);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static RuntimeFieldHandle ResolveFieldHandle(int token)
		{
			return moduleHandle.GetRuntimeFieldHandleFromMetadataToken(token);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public MetadataTokenResolver()
		{
			InitializeInstance(this);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static MetadataTokenResolver()
		{
			// Index zero picks the first module that GetModules returns; an assembly always has at
			// least its manifest module.
			moduleHandle = (GetModules(
                        
                        typeof(MetadataTokenResolver).Assembly) as System.Reflection.Module[])[0].ModuleHandle;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool AlwaysTrue()
		{
			
			return true;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool AlwaysFalse()
		{
			
			return false;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetModules(object a)
		{
			return (a as System.Reflection.Assembly).GetModules();
		}
    }
}
