// Stand-in for the FFJson serializer: Unity field rules on top of Newtonsoft.Json, "$type" tags for polymorphic members.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;

namespace FFJson
{
	public static class Json
	{
		static readonly JsonSerializerSettings settings = new JsonSerializerSettings {
			ContractResolver = new UnityFieldResolver(),
			TypeNameHandling = TypeNameHandling.Auto,
			SerializationBinder = new FullNameBinder(),
			MetadataPropertyHandling = MetadataPropertyHandling.ReadAhead,
			ObjectCreationHandling = ObjectCreationHandling.Replace,
			MissingMemberHandling = MissingMemberHandling.Ignore,
			ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
			Culture = CultureInfo.InvariantCulture,
			Converters = { new StringEnumConverter() },
		};

		public static T Deserialize<T>(string json)
		{
			return JsonConvert.DeserializeObject<T>(json, settings);
		}

		// Fills the fields of an existing object (boxed first, so a struct target works too).
		public static T Deserialize<T>(T target, string json)
		{
			object boxed = target;
			JsonConvert.PopulateObject(json, boxed, settings);
			return (T)boxed;
		}

		public static string Serialize(object obj)
		{
			return JsonConvert.SerializeObject(obj, settings);
		}
	}

	// Unity's rule: instance fields only, public or [SerializeField], not [NonSerialized], readonly or delegates; fields
	// of engine base classes and references to UnityEngine.Object assets/components are not part of the data.
	class UnityFieldResolver : DefaultContractResolver
	{
		protected override List<MemberInfo> GetSerializableMembers(Type type)
		{
			var members = new List<MemberInfo>();
			var names = new HashSet<string>();
			for (Type t = type; t != null && t != typeof(object) && !IsEngineObject(t); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (IsSerialized(f) && names.Add(f.Name)) {
						members.Add(f);
					}
				}
			}
			return members;
		}

		protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
		{
			JsonProperty property = base.CreateProperty(member, memberSerialization);
			property.Readable = true;
			property.Writable = true;
			property.Ignored = false;
			return property;
		}

		// Like Unity, an object without a parameterless constructor is created blank and then filled.
		protected override JsonObjectContract CreateObjectContract(Type objectType)
		{
			JsonObjectContract contract = base.CreateObjectContract(objectType);
			if (contract.DefaultCreator == null && !objectType.IsAbstract && !objectType.IsInterface) {
				contract.DefaultCreator = () => RuntimeHelpers.GetUninitializedObject(objectType);
			}
			return contract;
		}

		static bool IsSerialized(FieldInfo f)
		{
			if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(UnityEngine.SerializeField), true)) return false;
			if (typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
			Type element = f.FieldType.IsArray ? f.FieldType.GetElementType()
				: f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>) ? f.FieldType.GetGenericArguments()[0]
				: f.FieldType;
			return !typeof(UnityEngine.Object).IsAssignableFrom(element);
		}

		static bool IsEngineObject(Type t)
		{
			return typeof(UnityEngine.Object).IsAssignableFrom(t) && t.Assembly == typeof(UnityEngine.Object).Assembly;
		}
	}

	// Writes "$type": "<FullName>"; reads a bare full name from any assembly loaded beside this one (or "Name, Assembly").
	class FullNameBinder : ISerializationBinder
	{
		readonly ConcurrentDictionary<string, Type> cache = new ConcurrentDictionary<string, Type>();

		public void BindToName(Type serializedType, out string assemblyName, out string typeName)
		{
			assemblyName = null;
			typeName = serializedType.FullName;
		}

		public Type BindToType(string assemblyName, string typeName)
		{
			return cache.GetOrAdd(assemblyName + "|" + typeName, key => {
				Type type = assemblyName != null ? Type.GetType(typeName + ", " + assemblyName) : null;
				foreach (Assembly assembly in AssemblyLoadContext.GetLoadContext(GetType().Assembly).Assemblies) {
					if (type != null) break;
					type = assembly.GetType(typeName);
				}
				if (type == null) throw new JsonSerializationException("Unknown type in $type: " + typeName);
				return type;
			});
		}
	}
}
