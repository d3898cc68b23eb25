using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace SELTEZA.UnityUtils
{
    /// <summary>
    /// Provides utility extension methods for commonly-used reflection methods using generic types
    /// <br></br>
    /// Add `using SELTEZA.UnityUtils;` to import these methods
    /// </summary>
    public static class ReflectionHelper
    {
        /// <summary>
        /// Find all methods flagged with the given attribute
        /// </summary>
        public static IEnumerable<MethodInfo> GetMethodsWithAttribute<TAttribute>(this Type type, BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance) where TAttribute : Attribute
        {
            // Inherited attributes count because GetCustomAttributes is called with inherit set to
            // true. Only methods reachable with the given binding flags are searched, so static
            // methods are skipped unless the caller adds BindingFlags.Static.
            return type.GetMethods(bindingFlags)
                .Where(methodInfo => methodInfo.GetCustomAttributes(typeof(TAttribute), true).Length > 0);
        }

        /// <summary>
        /// Find all methods using the given attribute type
        /// </summary>
        public static IEnumerable<MethodInfo> GetMethodsWithAttribute(this Type type, Type attributeType, BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
        {
            // Same filter as the generic overload, for when the attribute type is only known at
            // runtime. An attributeType that is not an Attribute makes GetCustomAttributes throw.
            return type.GetMethods(bindingFlags)
                .Where(methodInfo => methodInfo.GetCustomAttributes(attributeType, true).Length > 0);
        }

        /// <summary>
        /// Find all members/properties/methods flagged with the given attribute
        /// </summary>
        public static IEnumerable<MemberInfo> GetMembersWithAttribute<TAttribute>(this Type type, BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance) where TAttribute : Attribute
        {
            // GetMembers returns fields, properties, methods, events, constructors and nested
            // types together, so any kind of member carrying the attribute matches.
            return type.GetMembers(bindingFlags)
                .Where(memberInfo => memberInfo.GetCustomAttributes(typeof(TAttribute), true).Length > 0);
        }

        /// <summary>
        /// Find all members/properties/methods using the given attribute type
        /// </summary>
        public static IEnumerable<MemberInfo> GetMembersWithAttribute(this Type type, Type attributeType, BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
        {
            return type.GetMembers(bindingFlags)
                .Where(memberInfo => memberInfo.GetCustomAttributes(attributeType, true).Length > 0);
        }

        /// <summary>
        /// Find all fields flagged with the given attribute
        /// </summary>
        public static IEnumerable<FieldInfo> GetFieldsWithAttribute<TAttribute>(this Type type, BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance) where TAttribute : Attribute
        {
            // Inherited attribute usages count here too. Backing fields of auto-properties are
            // private instance fields, so the default flags include them.
            return type.GetFields(bindingFlags)
                .Where(fieldInfo => fieldInfo.GetCustomAttributes(typeof(TAttribute), true).Length > 0);
        }

        /// <summary>
        /// Find all fields with the given attribute type
        /// </summary>
        public static IEnumerable<FieldInfo> GetFieldsWithAttribute(this Type type, Type attributeType, BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
        {
            return type.GetFields(bindingFlags)
                .Where(fieldInfo => fieldInfo.GetCustomAttributes(attributeType, true).Length > 0);
        }

        /// <summary>
        /// Returns a given Member from an input, otherwise returns null.
        /// </summary>
        public static MemberInfo GetMember(this Type type, string memberName, MemberTypes memberType, BindingFlags bindingFlags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
        {
            // GetMember can return several members with one name, such as method overloads or a
            // field and a nested type. The loop picks the first whose kind matches memberType.
            MemberInfo[] members = type.GetMember(memberName, bindingFlags);
            int length = members.Length;

            for (int i = 0; i < length; i++)
            {
                MemberInfo memberInfo = members[i];

                if (memberInfo.MemberType == memberType)
                {
                    return memberInfo;
                }
            }

            // A name with no match, or matches of the wrong kind, both end here.
            return null;
        }

        /// <summary>
        /// Returns an enumerable list of all types with the given attribute for an assembly (if it has any, otherwise an empty list)
        /// <br></br><br></br>
        /// Wrapped in a try/catch for non-C# assemblies (such as Unity's Boo script) that may throw exceptions, which stops
        /// iteration. Therefore, this fails gracefully for those assemblies and iteration can continue without interruption.
        /// </summary>
        public static IEnumerable<Type> GetTypesWithAttribute<TAttribute>(this Assembly assembly) where TAttribute : Attribute
        {
            Type[] types = null;

            // GetTypes can throw for some loaded assemblies. Such an assembly yields nothing
            // rather than ending a caller's loop over many assemblies.
            try
            {
                types = assembly.GetTypes();
            }
            // We want to disregard this assembly, so just continue iteration
            catch
            {
                // Because this is an iterator, the exception is caught when enumeration starts,
                // not when the method is called.
                yield break;
            }

            foreach (Type type in types)
            {
                if (type.GetCustomAttributes(typeof(TAttribute), true).Length > 0)
                {
                    yield return type;
                }
            }
        }

        /// <summary>
        /// Return the attribute of the given type on the field (returns null if no attribute found)
        /// </summary>
        public static TAttribute GetAttribute<TAttribute>(this FieldInfo fieldInfo) where TAttribute : Attribute
        {
            // FirstOrDefault returns null when there are no matches, and the pattern test then
            // fails, so the method returns null. With several matches, only the first in
            // reflection order is returned.
            if (fieldInfo.GetCustomAttributes(typeof(TAttribute), true).FirstOrDefault() is TAttribute attribute) return attribute;
            return default;
        }

        /// <summary>
        /// Return all attributes of the given type on the field as a list (returns empty list if no attributes found)
        /// </summary>
        public static List<TAttribute> GetAttributes<TAttribute>(this FieldInfo fieldInfo) where TAttribute : Attribute
        {
            // OfType drops nothing in practice, since GetCustomAttributes already filters by
            // TAttribute. It only gives the result its element type.
            return fieldInfo.GetCustomAttributes(typeof(TAttribute), true).OfType<TAttribute>().ToList();
        }

        /// <summary>
        /// Return the attribute of the given type on the method (returns null if no attribute found)
        /// </summary>
        public static TAttribute GetAttribute<TAttribute>(this MethodInfo methodInfo) where TAttribute : Attribute
        {
            if (methodInfo.GetCustomAttributes(typeof(TAttribute), true).FirstOrDefault() is TAttribute attribute) return attribute;
            return default;
        }

        /// <summary>
        /// Return all attributes of the given type on the method as a list (returns empty list if no attributes found)
        /// </summary>
        public static List<TAttribute> GetAttributes<TAttribute>(this MethodInfo methodInfo) where TAttribute : Attribute
        {
            return methodInfo.GetCustomAttributes(typeof(TAttribute), true).OfType<TAttribute>().ToList();
        }

        /// <summary>
        /// Return the attribute of the given type on the member (returns null if no attribute found)
        /// </summary>
        public static TAttribute GetAttribute<TAttribute>(this MemberInfo memberInfo) where TAttribute : Attribute
        {
            if (memberInfo.GetCustomAttributes(typeof(TAttribute), true).FirstOrDefault() is TAttribute attribute) return attribute;
            return default;
        }

        /// <summary>
        /// Return the attribute of the given type on the parameter (returns null if no attribute found)
        /// </summary>
        public static TAttribute GetAttribute<TAttribute>(this ParameterInfo parameterInfo) where TAttribute : Attribute
        {
            if (parameterInfo.GetCustomAttributes(typeof(TAttribute), true).FirstOrDefault() is TAttribute attribute) return attribute;
            return default;
        }

        /// <summary>
        /// Try to Fetch Type attributes for a given type
        /// </summary>
        public static bool TryGetAttribute<TAttribute>(this Type type, out TAttribute attribute) where TAttribute : Attribute
        {
            // The "as" cast yields null when no attribute is present, which drives the false
            // return.
            attribute = type.GetCustomAttributes(typeof(TAttribute), true).FirstOrDefault() as TAttribute;
            return attribute != null;
        }

        /// <summary>
        /// Try to Fetch Field attributes for a given method
        /// </summary>
        public static bool TryGetAttribute<TAttribute>(this MethodInfo methodInfo, out TAttribute attribute) where TAttribute : Attribute
        {
            attribute = methodInfo.GetAttribute<TAttribute>();
            return attribute != null;
        }

        /// <summary>
        /// Try to Fetch Field attributes for a given FieldInfo
        /// </summary>
        public static bool TryGetAttribute<TAttribute>(this FieldInfo fieldInfo, out TAttribute attribute) where TAttribute : Attribute
        {
            attribute = fieldInfo.GetAttribute<TAttribute>();
            return attribute != null;
        }

        /// <summary>
        /// Try to Fetch Field attributes for a given MemberInfo
        /// </summary>
        public static bool TryGetAttribute<TAttribute>(this MemberInfo memberInfo, out TAttribute attribute) where TAttribute : Attribute
        {
            attribute = memberInfo.GetAttribute<TAttribute>();
            return attribute != null;
        }

        /// <summary>
        /// Try to Fetch Field attributes for a given ParameterInfo
        /// </summary>
        public static bool TryGetAttribute<TAttribute>(this ParameterInfo parameterInfo, out TAttribute attribute) where TAttribute : Attribute
        {
            attribute = parameterInfo.GetAttribute<TAttribute>();
            return attribute != null;
        }

        /// <summary>
        /// Returns TRUE or FALSE if an attribute exists or not
        /// </summary>
        public static bool HasAttribute<TAttribute>(this MethodInfo methodInfo) where TAttribute : Attribute
            => methodInfo.GetCustomAttributes(typeof(TAttribute), true).FirstOrDefault() as TAttribute != null;

        /// <summary>
        /// Returns TRUE or FALSE if an attribute exists or not
        /// </summary>
        public static bool HasAttribute<TAttribute>(this MemberInfo memberInfo) where TAttribute : Attribute
            => memberInfo.GetCustomAttributes(typeof(TAttribute), true).FirstOrDefault() as TAttribute != null;

        /// <summary>
        /// Returns TRUE or FALSE if an attribute exists or not
        /// </summary>
        public static bool HasAttribute<TAttribute>(this ParameterInfo parameterInfo) where TAttribute : Attribute
            => parameterInfo.GetCustomAttributes(typeof(TAttribute), true).FirstOrDefault() as TAttribute != null;

        /// <summary>
        /// Returns a member value using a type attribute
        /// </summary>
        public static TValue GetAttributeValue<TAttribute, TValue>(this MethodInfo methodInfo, Func<TAttribute, TValue> valueSelector) where TAttribute : Attribute
        {
            // The selector runs only when the attribute exists. Otherwise the caller gets
            // default(TValue), such as 0 for int, which cannot be told apart from a selector that
            // returns 0.
            if (methodInfo.GetCustomAttributes(typeof(TAttribute), true).FirstOrDefault() is TAttribute attribute)
                return valueSelector.Invoke(attribute);
            return default;
        }

        /// <summary>
        /// Creates a new instance of the given type, including for Strings and Enums
        /// </summary>
        public static object CreateObjectFromType(this Type type)
        {
            // Workaround for types that leave Unity trying to create assets/objects that can't have them created
            if (type.IsPrimitive || type.IsEnum || type == typeof(string))
            {
                // Strings have no parameterless constructor, so the empty string is used.
                // Primitives and enums go through Activator, which gives their zero value, for
                // example 0 for int or the enum member with value 0.
                return type == typeof(string) ? "" : Activator.CreateInstance(type);
            }

            // The first public constructor found is used, and reflection does not promise any
            // order. A type with no public constructor falls back to a non-public one, and one with
            // none declared, such as a struct, to its default value.
            ConstructorInfo constructor = type.GetConstructors().FirstOrDefault() ?? type.GetConstructors(BindingFlags.Instance | BindingFlags.NonPublic).FirstOrDefault();
            if (constructor == null)
                return Activator.CreateInstance(type);
            ParameterInfo[] parameters = constructor.GetParameters();
            int length = parameters.Length;
            object[] parameterValues = new object[length];

            // Each argument gets a neutral value: zero or default for structs, null for reference
            // types. Example: a constructor (int, string, Vector3) is called with (0, null,
            // Vector3.zero).
            for (int i = 0; i < length; i++)
            {
                Type parameterType = parameters[i].ParameterType;
                if (parameterType.IsValueType)
                {
                    parameterValues[i] = Activator.CreateInstance(parameterType);
                }
                else
                {
                    parameterValues[i] = null;
                }
            }

            return constructor.Invoke(parameterValues);
        }

        /// <summary>
        /// Returns if the given object is null or set to the default value of its type
        /// </summary>
        public static bool IsNullOrDefault<T>(T obj)
        {
            // The null check comes first so a null reference type returns true without calling
            // Equals. For value types, the comparison with default(T) makes 0 or false count as
            // default.
            return obj == null || Equals(obj, default(T));
        }

        /// <summary>
        /// Returns whether 2 objects are the same
        /// </summary>
        public static bool AreEqual<T>(T obj1, T obj2) => EqualityComparer<T>.Default.Equals(obj1, obj2);

        /// <summary>
        /// Checks every type in the Assembly for references to the targetType
        /// <br></br><br></br>
        /// Populates a lookup to references found in other MonoBehaviours so editors can be set up
        /// <br></br>
        /// Populates a lookup to references found in nested types
        /// </summary>
        public static void BuildReferenceLookups(Type targetType, HashSet<Type> nestedTypeReferenceLookup, HashSet<Type> monoBehavioursWithReferencesToType)
        {
            // Every loaded assembly is scanned, including engine and system assemblies, so this is
            // costly and should not run every frame.
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;

                // Some assemblies may throw when reflecting, such as anything other than a C# script within the Assets folder
                // Basically this just fails in grace so it can continue iterating through assemblies like normal!
                try
                {
                    types = assembly.GetTypes();
                }
                catch
                {
                    continue;
                }

                foreach (var type in types)
                {
                    FieldInfo[] fields = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);

                    foreach (var field in fields)
                    {
                        Type referenceType = field.FieldType;

                        // For list fields, such as arrays and List<T>, the element type is treated
                        // as the referenced type. Example: a List<Foo> field counts as a reference
                        // to Foo.
                        if (typeof(IList).IsAssignableFrom(field.FieldType))
                        {
                            var genericArgs = field.FieldType.GetGenericArguments();

                            referenceType = genericArgs.Length == 0 ? field.FieldType.GetElementType() : genericArgs[0];
                        }

                        // Only non-abstract targets are matched, and only declaring types that are
                        // neither generic nor nested.
                        if (targetType == referenceType
                            && !targetType.IsAbstract
                            && !type.IsGenericType
                            && type.DeclaringType is null)
                        {
                            // A plain class or struct holding the target is recorded, and its own
                            // referrers are then searched. This lets a MonoBehaviour that reaches
                            // the target through an intermediate type be found. A type already
                            // in the set has been searched, so a cycle of such types ends.
                            if (!typeof(MonoBehaviour).IsAssignableFrom(type))
                            {
                                if (nestedTypeReferenceLookup.Add(type))
                                    BuildReferenceLookups(type, nestedTypeReferenceLookup, monoBehavioursWithReferencesToType);
                            }
                            else
                            {
                                // MonoBehaviours end the chain, and the HashSet keeps each one
                                // only once.
                                monoBehavioursWithReferencesToType.Add(type);
                            }
                        }
                    }
                }
            }
        }
    }
}
