/*
 * Wraps .NET reflection so callers can construct objects and read, write or invoke fields,
 * properties and methods by name, including non-public ones. Each helper is a static, stateless
 * call to Type.InvokeMember or a ConstructorInfo. The plain variants look up members starting at
 * the instance's runtime type. The Base variants start at its immediate base type, which is how a
 * private member declared there is reached, since private members of a base class are not found
 * from a derived type.
 */
using System;
using System.Reflection;

namespace IxviVex
{
	// Construct a type with parameters that require their own constructor
	public class ActClass_Reflection
	{

		static public object invokeConstructor(Type objectType, Type[] argumentTypes, Object[] argumentValues){
			// Looks for a public or non-public instance constructor whose parameter types match
			// argumentTypes exactly and in order.
			ConstructorInfo ci = objectType.GetConstructor(
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
				argumentTypes, null);

			if(ci != null){
				return ci.Invoke(argumentValues);
			}else{
				// With no exact match, falls back to the first constructor GetConstructors
				// returns, which lists public ones only, and passes it the same argumentValues; a
				// type with no public constructor gives null.
				ConstructorInfo[] cis = objectType.GetConstructors();
				if(cis.Length>0) {
					return cis[0].Invoke(argumentValues);
				}else{
					return null;
				}
			}
		}

		static public object getBaseMember(object instance, string MemberName){
			// Reads a field by name; the field must be declared on the direct parent type, one
			// level up only.
			return instance.GetType().BaseType.InvokeMember(MemberName,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
				BindingFlags.GetField,
				null,
				instance,
				new object[] {});
		}

		static public object getBaseProperty(object instance, string MemberName){
			return instance.GetType().BaseType.InvokeMember(MemberName,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
				BindingFlags.GetProperty,
				null,
				instance,
				new object[] {});
		}

		/// <summary>
		/// Lookup starts at the runtime type, so public and protected fields inherited from
		/// ancestors are found here as well.
		/// </summary>
		static public object getMember(object instance, string MemberName){
			return instance.GetType().InvokeMember(MemberName,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
				BindingFlags.FlattenHierarchy | BindingFlags.GetField,
				null,
				instance,
				new object[] {});
		}

		static public object getProperty(object instance, string PropertyName){
			return instance.GetType().InvokeMember(PropertyName,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
				BindingFlags.GetProperty,
				null,
				instance,
				new object[] {});
		}

		static public object invokeBaseMethod(object instance, string MemberName, object[] arguments){
			return instance.GetType().BaseType.InvokeMember(MemberName,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
				BindingFlags.InvokeMethod,
				null,
				instance,
				arguments);
		}

		static public object invokeMethod(object instance, string MemberName, object[] arguments){
			return instance.GetType().InvokeMember(MemberName,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
				BindingFlags.FlattenHierarchy |
				BindingFlags.InvokeMethod,
				null,
				instance,
				arguments);
		}

		/// <summary>
		/// A missing or ambiguous name surfaces as the exception InvokeMember throws; none of these
		/// helpers catch it.
		/// </summary>
		static public object setMember(object instance, string MemberName, object value){
			return instance.GetType().InvokeMember(MemberName,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
				BindingFlags.FlattenHierarchy | BindingFlags.SetField,
				null,
				instance,
				new object[] {value});
		}
		static public object setBaseMember(object instance, string MemberName, object value){
			return instance.GetType().BaseType.InvokeMember(MemberName,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
				BindingFlags.SetField,
				null,
				instance,
				new object[] {value});
		}
		static public object setProperty(object instance, string PropertyName, object value){
			return instance.GetType().InvokeMember(PropertyName,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
				BindingFlags.SetProperty,
				null,
				instance,
				new object[] {value});
		}
		static public object setBaseProperty(object instance, string MemberName, object value){
			return instance.GetType().BaseType.InvokeMember(MemberName,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
				BindingFlags.SetProperty,
				null,
				instance,
				new object[] {value});
		}
	}
}
