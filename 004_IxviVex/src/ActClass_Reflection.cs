using System;
using System.Linq;

using System.Reflection;

using Act.Framework;

namespace IxviVex
{
    /// <summary>
    /// Static helpers that reach members by name at runtime, including non-public ones. Misspelled
    /// names fail only at run time.
    /// </summary>
    public class ActClass_Reflection
    {
 
        //============================================================
        //============================================================
        //============================================================

        /// <summary>
        /// Returns an object of the given classType, using the supplied argument types and values.
        /// For now, there is no way to set by name...
        /// If the argument types are null, will try to invoke a zero parameter constructor.
        /// If no constructor matches the argument types, the first public constructor is invoked with the values.
        /// Returns null if the type has no public constructors.
        /// REFERENCE: https://stackoverflow.com/questions/1978030/instantiating-a-c-sharp-class-from-its-name
        /// </summary>
        /// <param name="objectType"></param>
        /// <param name="argumentTypes"></param>
        /// <param name="argumentValues"></param>
        /// <returns></returns>
        public static object invokeConstructor(
        Type objectType,
        Type[] argumentTypes,
        object[] argumentValues)
        {
            // A null argumentTypes array means the parameterless constructor is looked up.
            ConstructorInfo constructor;
            ConstructorInfo[] constructors;
            Boolean flag;
            object result;

            // get the constructor based on the passed in argument types
            constructor = objectType.GetConstructor(
                BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
                null,
                argumentTypes ?? Type.EmptyTypes,
                null);

            while (true)
            {

                // check for success ...
                flag = (constructor != null);
                if (flag)
                {

                    // if success, invoke the constructor with the values
                    result = constructor.Invoke(argumentValues);
                    break;

                }

                // otherwise, get the constructors for the objectType ...
                constructors = objectType.GetConstructors();
                // The fallback takes constructors[0], whose order reflection does not guarantee.
                // The same values are passed, so a mismatch throws and does not return null.
                flag = (constructors.Length != 0);
                if (flag)
                {
                    // use the first one with the values
                    result = constructors[0].Invoke(argumentValues);
                }
                else
                {
                    // else return null
                    result = null;
                }

                // Runs once; the loop only gives the success path a place to break out early.
                break;
            }
            return result;
        }


        //============================================================
        //============================================================
        //============================================================

        /// <summary>
        /// Returns an object that is the value of the named base class field...
        /// REFERENCE: https://stackoverflow.com/questions/6208727/how-to-read-a-private-field-in-a-base-class-from-a-subclass-using-reflection
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="MemberName"></param>
        /// <returns></returns>
        public static object getBaseMember(object instance, string MemberName)
        {
            // Looks only in the immediate base type, one level up. A field declared higher in the
            // chain, or on the instance's own type, is not found here.
            return instance.GetType().BaseType.InvokeMember(
                MemberName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetField,
                null,
                instance,
                new object[] { });
        }

        /// <summary>
        /// Gets the named base class property
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="MemberName"></param>
        /// <returns></returns>
        public static object getBaseProperty(object instance, string MemberName)
        {
            // Reads a property declared or inherited on the immediate base type, including
            // non-public ones. A null instance throws before any lookup.
            return instance.GetType().BaseType.InvokeMember(
                MemberName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty,
                null,
                instance,
                new object[] { });
        }

        /// <summary>
        /// Returns an object that is the value of the named class field...
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="MemberName"></param>
        /// <returns></returns>
        public static object getMember(object instance, string MemberName)
        {
            // FlattenHierarchy affects only static members, so with Instance this finds the type's
            // own fields and inherited non-private fields. A private field declared in a base
            // class is not found.
            return instance.GetType().InvokeMember(
                MemberName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy | BindingFlags.GetField,
                null,
                instance,
                new object[] { });
        }

        /// <summary>
        /// Returns an object that is the value of the named class property...
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="PropertyName"></param>
        /// <returns></returns>
        public static object getProperty(object instance, string PropertyName)
        {
            // Getting an indexed property throws, because no index arguments are passed.
            return instance.GetType().InvokeMember(
                PropertyName,
                BindingFlags.GetProperty | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null,
                instance,
                new object[] { });
        }

        /// <summary>
        /// Returns an object from a named base class method
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="MemberName"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public static object invokeBaseMethod(object instance, string MemberName, Object[] arguments)
        {
            // Overload resolution uses the runtime types of the arguments, so a null argument can
            // make the match ambiguous.
            return instance.GetType().BaseType.InvokeMember(
                MemberName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod,
                null,
                instance,
                arguments);
        }

        /// <summary>
        /// Returns an object by invoking the named class method with the supplied arguments. 
        /// Notice that all methods are "object methods"...
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="MemberName"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        public static object invokeMethod(object instance, string MemberName, Object[] arguments)
        {
            // The arguments must match a method by count and type, or InvokeMember throws
            // MissingMethodException.
            return instance.GetType().InvokeMember(
                MemberName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy | BindingFlags.InvokeMethod,
                null,
                instance,
                arguments);
    }

        /// <summary>
        /// Sets an object in the named class field
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="MemberName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Object setMember(object instance, string MemberName, object value)
        {
            // Returns what InvokeMember gives for a field set, not the field's new value.
            return instance.GetType().InvokeMember(
                MemberName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy | BindingFlags.SetField,
                null,
                instance,
                new object[] { value });
    }

        /// <summary>
        /// Sets an object in the named class field from the base type
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="MemberName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Object setBaseMember(object instance, string MemberName, object value)
        {
            // Sets a field on the immediate base type only, as getBaseMember reads one.
            return instance.GetType().BaseType.InvokeMember(
                MemberName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetField,
                null,
                instance,
                new object[] { value });
        }

        /// <summary>
        /// Sets an object in the named class property
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="PropertyName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Object setProperty(object instance, string PropertyName, object value)
        {
            // A property with no setter cannot be written this way; the call throws.
            return instance.GetType().InvokeMember(
                PropertyName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetProperty,
                null,
                instance,
                new object[] { value });
        }

        /// <summary>
        /// Sets an object in the named base class property
        /// </summary>
        /// <param name="instance"></param>
        /// <param name="MemberName"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Object setBaseProperty(object instance, string MemberName, object value)
        {
            // Sets a property on the immediate base type; the value must convert to the property's
            // type.
            return instance.GetType().BaseType.InvokeMember(
                MemberName,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.SetProperty,
                null,
                instance,
                new object[] { value });
        }

    }
}
