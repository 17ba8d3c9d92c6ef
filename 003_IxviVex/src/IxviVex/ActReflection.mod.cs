/*
 * Static helpers create an object through a chosen constructor and read, write or call instance
 * fields, properties and methods by name, public or not. Each accessor is a single
 * Type.InvokeMember call. The plain variants look the name up on the object's runtime type. The
 * Base variants look it up on the direct base type, which also finds private members declared
 * there. A name that matches nothing makes InvokeMember throw rather than return null.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace IxviVex {
	public class ActClass_Reflection {

		/// <summary>
		/// Matches argumentTypes exactly against public and non-public instance constructors; a
		/// null argumentTypes array makes GetConstructor throw.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object invokeConstructor(Type objectType, Type[] argumentTypes, object[] argumentValues) {
			object returnValue = null;

			// Create
			ConstructorInfo _ConstructorInfo = objectType.GetConstructor(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance, null, argumentTypes, null);

			// Check if the constructor exists
			if (_ConstructorInfo != null)
			{
				// An exception thrown inside the constructor comes back wrapped in a
				// TargetInvocationException.
				returnValue = _ConstructorInfo.Invoke(argumentValues);
			}
			else {
				// Get constructors
				ConstructorInfo[] arrConstructors = objectType.GetConstructors();

				// Check
				bool blnValue = arrConstructors.Length > 0;
				if (blnValue == true) {
					// Fallback to the first public constructor with the same argumentValues;
					// GetConstructors has no guaranteed order, and if that constructor's
					// parameters don't fit the values, for example one value for an (int, int)
					// constructor, Invoke throws.
					returnValue = arrConstructors[0].Invoke(argumentValues);
				}
				else {
					// Reached only when no constructor matched argumentTypes and the type has no
					// public constructor.
					returnValue = null;
				}
			}

			return returnValue;
		}

		/// <summary>
		/// Looking up on BaseType finds private fields declared by the direct base class, which a
		/// lookup on the derived type does not return.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object getBaseMember(object instance, string MemberName) {
			object returnValue = instance.GetType().BaseType.InvokeMember(MemberName, BindingFlags.GetField | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, instance, new object[] { });

			return returnValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object getBaseProperty(object instance, string MemberName) {
			object returnValue = instance.GetType().BaseType.InvokeMember(MemberName, BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, instance, new object[] { });

			return returnValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object getMember(object instance, string MemberName) {
			// Private fields declared by base classes are not found from the runtime type;
			// getBaseMember covers those. An unknown name throws MissingFieldException.
			object returnValue = instance.GetType().InvokeMember(MemberName, BindingFlags.GetField | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy, null, instance, new object[] { });

			return returnValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object getProperty(object instance, string PropertyName) {
			object returnValue = instance.GetType().InvokeMember(PropertyName, BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, instance, new object[] { });

			return returnValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object invokeBaseMethod(object instance, string MemberName, object[] arguments) {
			object returnValue = instance.GetType().BaseType.InvokeMember(MemberName, BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, instance, arguments);

			return returnValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object invokeMethod(object instance, string MemberName, object[] arguments) {
			// Overloads are chosen by the default binder from the runtime types of arguments;
			// exceptions from the called method arrive wrapped in TargetInvocationException.
			object returnValue = instance.GetType().InvokeMember(MemberName, BindingFlags.InvokeMethod | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy, null, instance, arguments);

			return returnValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object setMember(object instance, string MemberName, object value) {
			// SetField takes the new value as the single element of the argument array; the binder
			// must be able to assign it to the field's type or the call throws.
			object returnValue = instance.GetType().InvokeMember(MemberName, BindingFlags.FlattenHierarchy | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetField, null, instance, new object[] { value });

			return returnValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object setBaseMember(object instance, string MemberName, object value) {
			object returnValue = instance.GetType().BaseType.InvokeMember(MemberName, BindingFlags.SetField | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, instance, new object[] { value });

			return returnValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object setProperty(object instance, string PropertyName, object value) {
			object returnValue = instance.GetType().InvokeMember(PropertyName, BindingFlags.SetProperty | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, instance, new object[] { value });

			return returnValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static object setBaseProperty(object instance, string MemberName, object value) {
			object returnValue = instance.GetType().BaseType.InvokeMember(MemberName, BindingFlags.SetProperty | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public, null, instance, new object[] { value });

			return returnValue;
		}
	}
}
