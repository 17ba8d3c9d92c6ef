/*
 * Reads, writes and invokes members of an object by name through Type.InvokeMember, reaching
 * non-public members as well as public ones. Most operations come in two forms. The plain form
 * searches the object's runtime type. The Base form searches its immediate base type, which lets
 * it see private members that the parent class declares. invokeConstructor instead looks up a
 * non-public instance constructor by parameter types and calls it.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace IxviVex
{
    public class Reflection
    {
        /// <summary>
        /// Only non-public instance constructors are searched, because the flags omit Public. For
        /// argumentTypes { typeof(string) }, a private or internal ctor(string) is found, and
        /// argumentValues must line up with those types.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object invokeConstructor(Type objectType, Type[] argumentTypes, object[] argumentValues)
        {
            object result = null;
            ConstructorInfo ctorInfo = objectType.GetConstructor(
                BindingFlags.Instance
                | BindingFlags.NonPublic,
                null,
                argumentTypes,
                null);
            // When no constructor matches argumentTypes, null is returned rather than an exception
            // thrown.
            if (ctorInfo == null)
            {
                ConstructorInfo[] ctorInfos = objectType.GetConstructors();
                result = null;
            }
            else
            {
                // An exception thrown inside the constructor reaches the caller wrapped in a
                // TargetInvocationException.
                result = ctorInfo.Invoke(argumentValues);
            }
            return result;
        }
        /// <summary>
        /// Searching BaseType finds a private field declared by the parent class, which a lookup on
        /// the derived type would miss. An unknown name makes InvokeMember throw rather than return
        /// null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object getBaseMember(object instance, string MemberName)
        {
            return instance.GetType().BaseType
                .InvokeMember(
                    MemberName,
                    BindingFlags.Instance
                    | BindingFlags.NonPublic
                    | BindingFlags.Public
                    | BindingFlags.GetField,
                    null,
                    instance,
                    new object[0] { });
        }
        /// <summary>
        /// Same base-type search for a property getter; the empty argument array means only
        /// non-indexed properties can be read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object getBaseProperty(object instance, string MemberName)
        {
            return instance.GetType().BaseType
                .InvokeMember(
                    MemberName,
                    BindingFlags.Instance
                    | BindingFlags.NonPublic
                    | BindingFlags.Public
                    | BindingFlags.GetProperty,
                    null,
                    instance,
                    new object[0] { });
        }
        /// <summary>
        /// Searches the runtime type, so inherited public and protected fields are found but
        /// private fields of ancestors are not; getBaseMember reaches the parent's private fields.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object getMember(object instance, string MemberName)
        {
            return instance.GetType().InvokeMember(
                MemberName,
                System.Reflection.BindingFlags.Instance
                | System.Reflection.BindingFlags.NonPublic
                | System.Reflection.BindingFlags.Public
                | System.Reflection.BindingFlags.FlattenHierarchy
                | System.Reflection.BindingFlags.GetField,
                null,
                instance,
                new object[0] { });
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object getProperty(object instance, string PropertyName)
        {
            return instance.GetType().InvokeMember(
                PropertyName,
                System.Reflection.BindingFlags.Instance
                | System.Reflection.BindingFlags.NonPublic
                | System.Reflection.BindingFlags.Public
                | System.Reflection.BindingFlags.GetProperty,
                null,
                instance,
                new object[0] { });
        }
        /// <summary>
        /// The lookup on BaseType only widens which declarations are visible. Invoking a virtual
        /// method this way still dispatches to the runtime type's override. The default binder
        /// picks the overload from the runtime types of the values in arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object invokeBaseMethod(object instance, string MemberName, object[] arguments)
        {
            return instance.GetType().BaseType.InvokeMember(
                MemberName,
                BindingFlags.Instance
                | BindingFlags.Public
                | BindingFlags.NonPublic
                | BindingFlags.InvokeMethod,
                null,
                instance,
                arguments);
        }
        /// <summary>
        /// The overload is chosen from the argument values; if more than one fits equally,
        /// InvokeMember throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object invokeMethod(object instance, string MemberName, object[] arguments)
        {
            return instance.GetType().InvokeMember(
                MemberName,
                System.Reflection.BindingFlags.Instance
                | System.Reflection.BindingFlags.NonPublic
                | System.Reflection.BindingFlags.Public
                | System.Reflection.BindingFlags.FlattenHierarchy
                | System.Reflection.BindingFlags.InvokeMethod,
                null,
                instance,
                arguments);
        }
        /// <summary>
        /// value must be assignable to the field's type; otherwise InvokeMember throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object setMember(object instance, string MemberName, object value)
        {
            return instance.GetType().InvokeMember(
                MemberName,
                System.Reflection.BindingFlags.Instance
                | System.Reflection.BindingFlags.NonPublic
                | System.Reflection.BindingFlags.Public
                | System.Reflection.BindingFlags.FlattenHierarchy
                | System.Reflection.BindingFlags.SetField,
                null,
                instance,
                new object[1] { value });
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object setBaseMember(object instance, string MemberName, object value)
        {
            return instance.GetType().BaseType
                .InvokeMember(
                    MemberName,
                    BindingFlags.Instance
                    | BindingFlags.NonPublic
                    | BindingFlags.Public
                    | BindingFlags.SetField,
                    null,
                    instance,
                    new object[1] { value });
        }
        /// <summary>
        /// Calls the property's setter, so a read-only property makes the call throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object setProperty(object instance, string PropertyName, object value)
        {
            return instance.GetType().InvokeMember(
                PropertyName,
                System.Reflection.BindingFlags.Instance
                | System.Reflection.BindingFlags.NonPublic
                | System.Reflection.BindingFlags.Public
                | System.Reflection.BindingFlags.SetProperty,
                null,
                instance,
                new object[1] { value });
        }
        /// <summary>
        /// Base-type counterpart of setProperty, reaching a private property declared by the
        /// parent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object setBaseProperty(object instance, string MemberName, object value)
        {
            return instance.GetType().BaseType
                .InvokeMember(
                    MemberName,
                    BindingFlags.Instance
                    | BindingFlags.NonPublic
                    | BindingFlags.Public
                    | BindingFlags.SetProperty,
                    null,
                    instance,
                    new object[1] { value });
        }
    }
}
