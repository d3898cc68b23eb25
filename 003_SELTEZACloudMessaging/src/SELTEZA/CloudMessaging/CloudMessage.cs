/*
 * Converts cloud messages to and from JSON text and compares them by that text. Concrete messages
 * derive from the abstract class and implement Trigger, and they can add work before each
 * serialization by overriding OnSerialize. Each save Unity makes, and each Json read, rebuilds the
 * hidden _json field through the nested converter, which picks members with its own contract
 * rules. Deserialization writes the concrete type name into every object, and a binder checks each
 * named type. Equality and hashing reuse the same serializer but leave out the source field, and
 * they ignore letter case.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace SELTEZA.CloudMessaging
{
    /// <summary>
    /// Unity stores only the _json text and source, so _json must be rebuilt before each save.
    /// </summary>
    [Serializable]
    public abstract class CloudMessage : ISerializationCallbackReceiver
    {
        /// <summary>
        /// JsonIgnore keeps the cached text out of its own JSON, which would otherwise nest the
        /// previous serialization inside each new one.
        /// </summary>
        [JsonIgnore]
        [SerializeField]
        [HideInInspector]
        string _json;

        /// <summary>
        /// Equality and hashing ignore this field, so two messages that differ only in source
        /// compare equal.
        /// </summary>
        [HideInInspector]
        public string source;

        public abstract void Trigger(Delegate callbacks);

        /// <summary>
        /// Every read serializes again, so the result always matches the current field values, at
        /// the cost of one full serialization per read.
        /// </summary>
        public string Json
        {
            get
            {
                Serialize();
                return _json;
            }
        }

        /// <summary>
        /// The concrete type comes from the $type entries in the text, and the binder rejects any
        /// entry that is not allowed. The input text is cached as it is, but the next Json read
        /// replaces it with fresh output.
        /// </summary>
        public static CloudMessage FromJSON(string json)
        {
            var message = CloudMessageJsonConvert.DeserializeMessage(json);
            message._json = json;
            return message;
        }

        /// <summary>
        /// Unity calls this before it writes the object, so the stored _json matches the fields.
        /// </summary>
        public void OnBeforeSerialize()
        {
            Serialize();
        }

        /// <summary>
        /// Runs after Unity restores the fields, rebuilding _json from them rather than keeping the
        /// stored text.
        /// </summary>
        public void OnAfterDeserialize()
        {
            Serialize();
        }

        /// <summary>
        /// OnSerialize runs first so that a subclass can update its fields before they are written.
        /// </summary>
        protected void Serialize()
        {
            OnSerialize();
            _json = CloudMessageJsonConvert.SerializeMessage(this);
        }
        
        protected virtual void OnSerialize() { }

        public static bool operator==(CloudMessage msg1, CloudMessage msg2)
        {
            // The casts to object keep these null checks from calling this operator again. Both
            // null gives true, and only one null gives false.
            if ((object)msg1 == null || (object)msg2 == null)
            {
                return (object)msg1 == (object)msg2;
            }
            else if (msg1.GetType() != msg2.GetType())
            {
                // The type names are written into the JSON, so a check on runtime types first
                // avoids two serializations when the types already differ.
                return false;
            }
            else
            {
                // Both sides are serialized with source hidden and compared without regard to
                // case, so "Ping" and "PING" in a string field count as equal.
                return CloudMessageJsonConvert.SerializeMessageForComparison(msg1).Equals(CloudMessageJsonConvert.SerializeMessageForComparison(msg2), StringComparison.OrdinalIgnoreCase);
            }
        }

        public static bool operator !=(CloudMessage msg1, CloudMessage msg2)
        {
            return !(msg1 == msg2);
        }

        public override bool Equals(object obj)
        {
            // A non-message obj becomes null, and because this is never null the operator then
            // returns false.
            return this == obj as CloudMessage;
        }

        public override int GetHashCode()
        {
            // Uses the same comparison text and the same case-insensitive comparer as the
            // operator, so equal messages get equal hash codes.
            return StringComparer.OrdinalIgnoreCase.GetHashCode(CloudMessageJsonConvert.SerializeMessageForComparison(this));
        }

        private static class CloudMessageJsonConvert
        {
            class ContractResolver : DefaultContractResolver
            {
                protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
                {
                    var property = base.CreateProperty(member, memberSerialization);

                    if (property.PropertyType == null)
                        return property;

                    if (property.UnderlyingName == null)
                        return property;

                    if (property.DeclaringType == null)
                        return property;

                    // Fields have no matching property, so propertyInfo is null and both checks
                    // below return false for them.
                    var propertyInfo = property.DeclaringType.GetProperty(property.UnderlyingName);
                    // Getter-only properties, properties with a non-public setter, and properties
                    // without an auto backing field are never written or read.
                    if (IsReadOnlyProperty(propertyInfo) || IsExpressionBodiedProperty(property, propertyInfo))
                    {
                        property.ShouldSerialize = _ => false;
                        property.ShouldDeserialize = _ => false;
                    }
                    else if (property.PropertyType == typeof(string))
                    {
                        // Null and empty strings are left out of the output.
                        property.ShouldSerialize = instance => !string.IsNullOrEmpty((string)GetValue(instance, property, member));
                    }
                    else if (property.PropertyType == typeof(DateTime))
                    {
                        property.ShouldSerialize = instance => (DateTime)GetValue(instance, property, member) != default(DateTime);
                    }
                    else if (typeof(ICollection).IsAssignableFrom(property.PropertyType))
                    {
                        // The null-conditional gives null for a missing collection, and null > 0
                        // is false, so null and empty collections are both skipped.
                        property.ShouldSerialize = instance => ((ICollection)GetValue(instance, property, member))?.Count > 0;
                    }

                    return property;
                }

                private static object GetValue(object instance, JsonProperty property, MemberInfo member)
                {
                    var declaringType  = property.DeclaringType;
                    var propertyName   = property.UnderlyingName;

                    switch (member.MemberType)
                    {
                        // Reads the current value through reflection each time the serializer
                        // asks, rather than capturing it once.
                        case MemberTypes.Property: return declaringType.GetProperty(propertyName).GetValue(instance);
                        case MemberTypes.Field:    return declaringType.GetField(propertyName).GetValue(instance);
                        default: return null;
                    }
                }

                private static bool IsReadOnlyProperty(PropertyInfo propertyInfo)
                {
                    if (propertyInfo == null)
                        return false;

                    return propertyInfo.SetMethod == null || !propertyInfo.SetMethod.IsPublic;
                }

                private static bool IsExpressionBodiedProperty(JsonProperty property, PropertyInfo propertyInfo)
                {
                    if (propertyInfo == null)
                        return false;

                    // With expression-bodied properties, there will be no corresponding backing field in the class. 
                    return property.DeclaringType.GetField($"<{property.UnderlyingName}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic) == null;
                }
            }
            class ComparisonContractResolver : ContractResolver
            {
                private const String MESSAGE_SOURCE = nameof(CloudMessage.source);

                protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
                {
                    // Calls the base resolver first so that its read-only and empty-value rules
                    // still apply, and then hides source on top of them.
                    var property = base.CreateProperty(member, memberSerialization);

                    if (String.Equals(property.UnderlyingName, MESSAGE_SOURCE, StringComparison.OrdinalIgnoreCase))
                    {
                        property.ShouldSerialize   = _ => false;
                        property.ShouldDeserialize = _ => false;
                    }

                    return property;
                }
            }

            class MessageSerializationBinder : DefaultSerializationBinder
            {
                static readonly ConcurrentDictionary<Assembly, bool> _messageAssemblies = new ConcurrentDictionary<Assembly, bool>();

                /// <summary>
                /// Only the deserializer settings use this binder, so it checks each $type name
                /// read from the incoming JSON.
                /// </summary>
                public override Type BindToType(string assemblyName, string typeName)
                {
                    var type = base.BindToType(assemblyName, typeName);
                    if (!IsAllowed(type))
                        throw new JsonSerializationException($"Type '{typeName}' is not allowed in a cloud message.");
                    return type;
                }

                private static bool IsAllowed(Type type)
                {
                    // Arrays are judged by their element type, so CloudMessage[] is allowed.
                    if (type.IsArray)
                        return IsAllowed(type.GetElementType());

                    if (type.IsGenericType)
                    {
                        foreach (var argument in type.GetGenericArguments())
                            if (!IsAllowed(argument))
                                return false;

                        // A generic collection is allowed once all its type arguments pass, for
                        // example List<int> or Dictionary<string, CloudMessage>. Other generic
                        // types fall through to the checks below.
                        if (typeof(IEnumerable).IsAssignableFrom(type))
                            return true;
                    }

                    if (type.IsValueType || type == typeof(string) || type == typeof(object))
                        return true;

                    // Besides message types, this allows any type from an assembly that declares
                    // at least one CloudMessage subclass.
                    return typeof(CloudMessage).IsAssignableFrom(type) || DeclaresMessages(type.Assembly);
                }

                private static bool DeclaresMessages(Assembly assembly)
                {
                    // The result is cached for each assembly, so scanning GetTypes happens at most
                    // about once per assembly.
                    return _messageAssemblies.GetOrAdd(assembly, a =>
                    {
                        Type[] types;
                        try { types = a.GetTypes(); }
                        catch (ReflectionTypeLoadException e) { types = e.Types; }
                        return types.Any(t => t != null && typeof(CloudMessage).IsAssignableFrom(t));
                    });
                }
            }

            static readonly ContractResolver           _contractResolver           = new ContractResolver();
            static readonly ComparisonContractResolver _comparisonContractResolver = new ComparisonContractResolver();
            static readonly MessageSerializationBinder _serializationBinder        = new MessageSerializationBinder();

            public static string SerializeMessage(CloudMessage message)
            {
                return JsonConvert.SerializeObject(message, message.GetType(), Serializer);
            }

            public static CloudMessage DeserializeMessage(string json)
            {
                return JsonConvert.DeserializeObject<CloudMessage>(json, Deserializer);
            }

            public static string SerializeMessageForComparison(CloudMessage message)
            {
                return JsonConvert.SerializeObject(message, message.GetType(), ComparisonSerializer);
            }

            public static CloudMessage DeserializeMessageForComparison(string json)
            {
                return JsonConvert.DeserializeObject<CloudMessage>(json, ComparisonDeserializer);
            }

            /// <summary>
            /// TypeNameHandling.All writes a $type for every object, which lets
            /// DeserializeObject&lt;CloudMessage&gt; build the right subclass. With
            /// IgnoreAndPopulate, default values are left out when writing and filled back in when
            /// reading, and enums are written as names.
            /// </summary>
            public static JsonSerializerSettings Serializer { get; } = new JsonSerializerSettings()
            {
                ContractResolver       = _contractResolver,
                TypeNameHandling       = TypeNameHandling.All,
                Converters             = { new StringEnumConverter() },
                DefaultValueHandling   = DefaultValueHandling.IgnoreAndPopulate,
                PreserveReferencesHandling = PreserveReferencesHandling.None
            };

            public static JsonSerializerSettings Deserializer { get; } = new JsonSerializerSettings()
            {
                ContractResolver     = _contractResolver,
                TypeNameHandling     = TypeNameHandling.All,
                SerializationBinder  = _serializationBinder,
                Converters           = { new StringEnumConverter() },
                DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate,
                ObjectCreationHandling = ObjectCreationHandling.Auto
            };

            /// <summary>
            /// Copies every serializer setting and swaps only the resolver, so the comparison text
            /// differs from Json only by leaving out source.
            /// </summary>
            public static JsonSerializerSettings ComparisonSerializer { get; } = new JsonSerializerSettings(Serializer)
            {
                ContractResolver = _comparisonContractResolver
            };

            public static JsonSerializerSettings ComparisonDeserializer { get; } = new JsonSerializerSettings(Deserializer)
            {
                ContractResolver = _comparisonContractResolver
            };
        }
    }
}
