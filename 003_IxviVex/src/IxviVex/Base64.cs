/*
 * Converts text to and from Base64 over ASCII bytes, so characters outside ASCII become '?' and do
 * not round-trip.
 */
using System.Runtime.CompilerServices;
namespace IxviVex {
	public static class Base64 {
		/// <summary>
		/// For example, "Hi" encodes to "SGk=".
		/// </summary>
		[ MethodImpl (MethodImplOptions . NoInlining ) ] public static string Encode(string Text) { byte[] bytes=System.Text.Encoding.ASCII.GetBytes(Text);string encoded=System.Convert.ToBase64String(bytes);return encoded; }
		[ MethodImpl (MethodImplOptions . NoInlining ) ] public static string Decode(string Base64Text) { byte[] bytes=System.Convert.FromBase64String(Base64Text);string decoded=System.Text.Encoding.ASCII.GetString(bytes);return decoded; }
	}
}
