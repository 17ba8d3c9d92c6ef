using System;
using System.Resources;
using System.Runtime.CompilerServices;

namespace CountryCodes
{
	internal class LocalizedStrings
	{
		private static ResourceManager resourceMan;

		/// <summary>
		/// Created lazily on first use. Resource keys are looked up case-insensitively.
		/// </summary>
		private static ResourceManager ResourceManager
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				bool flag = LocalizedStrings.resourceMan == null;
				if (flag)
				{
					LocalizedStrings.resourceMan = new ResourceManager(typeof(LocalizedStrings));
					LocalizedStrings.resourceMan.IgnoreCase = true;
				}
				return LocalizedStrings.resourceMan;
			}
		}

		/// <summary>
		/// Returns DefaultValue when the lookup throws, finds nothing, or finds an empty string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string GetStringOrDefault(string key, string DefaultValue)
		{
			string @string = string.Empty;
			try
			{
				@string = LocalizedStrings.ResourceManager.GetString(key);
			}
			catch (Exception)
			{
			}
			bool flag = @string != null && @string != string.Empty;
			if (flag)
			{
				return @string;
			}
			return DefaultValue;
		}
	}
}
