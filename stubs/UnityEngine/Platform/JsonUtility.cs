// Unity の JsonUtility の代役. Unity と同じく public と [SerializeField] のフィールド (配列, List<T>, [Serializable] クラス, enum は数値) を読み書きする.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		const int MaxDepth = 10;

		public static string ToJson(object obj)
		{
			if (obj == null) return "";
			var stream = new MemoryStream();
			using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
				WriteObject(writer, obj, 0);
			return Encoding.UTF8.GetString(stream.ToArray());
		}

		public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			using var doc = JsonDocument.Parse(json);
			if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
			return ReadObject(doc.RootElement, type, 0);
		}

		// 基底クラスのフィールドから順に
		static IEnumerable<FieldInfo> Fields(Type type)
		{
			var chain = new List<Type>();
			for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
			return chain.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				.Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsNotSerialized && IsSerializable(f.FieldType, true));
		}

		static bool IsSerializable(Type t, bool allowCollection)
		{
			if (t.IsPrimitive || t == typeof(string) || t.IsEnum) return t != typeof(IntPtr) && t != typeof(UIntPtr);
			if (ElementType(t) is Type e) return allowCollection && IsSerializable(e, false);
			// Fields holding a UnityEngine.Object are left out here, whereas Unity writes them as
			// an instance ID.
			return !t.IsAbstract && !typeof(Object).IsAssignableFrom(t) && !typeof(IEnumerable).IsAssignableFrom(t) && (t.Attributes & TypeAttributes.Serializable) != 0;
		}

		static Type ElementType(Type t) => t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType()
			: t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

		static object Create(Type t) => t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) == null
			? RuntimeHelpers.GetUninitializedObject(t) : Activator.CreateInstance(t, true);

		static void WriteObject(Utf8JsonWriter w, object obj, int depth)
		{
			w.WriteStartObject();
			foreach (var f in Fields(obj.GetType()))
			{
				if (depth >= MaxDepth && !IsLeaf(f.FieldType)) continue;
				w.WritePropertyName(f.Name);
				WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
			}
			w.WriteEndObject();
		}

		static bool IsLeaf(Type t) => t.IsPrimitive || t == typeof(string) || t.IsEnum;

		static void WriteValue(Utf8JsonWriter w, object value, Type type, int depth)
		{
			if (type == typeof(string)) w.WriteStringValue((string)value ?? "");
			else if (type == typeof(bool)) w.WriteBooleanValue((bool)value);
			else if (type == typeof(float) || type == typeof(double))
			{
				var d = Convert.ToDouble(value);
				if (double.IsFinite(d)) { if (type == typeof(float)) w.WriteNumberValue((float)value); else w.WriteNumberValue(d); }
				else w.WriteStringValue(d.ToString(System.Globalization.CultureInfo.InvariantCulture));
			}
			else if (type == typeof(ulong)) w.WriteNumberValue((ulong)value);
			else if (type.IsPrimitive || type.IsEnum) w.WriteNumberValue(Convert.ToInt64(value));
			else if (ElementType(type) is Type e)
			{
				w.WriteStartArray();
				foreach (var item in (IEnumerable)value ?? Array.Empty<object>()) WriteValue(w, item, e, depth);
				w.WriteEndArray();
			}
			else WriteObject(w, value ?? Create(type), depth);
		}

		static object ReadObject(JsonElement json, Type type, int depth)
		{
			var obj = Create(type);
			if (depth >= MaxDepth) return obj;
			foreach (var f in Fields(type))
				if (json.TryGetProperty(f.Name, out var v) && v.ValueKind != JsonValueKind.Null)
					f.SetValue(obj, ReadValue(v, f.FieldType, depth + 1) ?? f.GetValue(obj));
			return obj;
		}

		// 型の合わない値は null (フィールドはそのまま)
		static object ReadValue(JsonElement v, Type type, int depth)
		{
			var k = v.ValueKind;
			if (type == typeof(string)) return k == JsonValueKind.String ? v.GetString() : k == JsonValueKind.Number ? v.GetRawText() : null;
			if (type == typeof(bool)) return k == JsonValueKind.True || k == JsonValueKind.False ? v.GetBoolean() : k == JsonValueKind.Number ? v.GetDouble() != 0 : null;
			if (type.IsPrimitive || type.IsEnum)
			{
				double d;
				if (k == JsonValueKind.String && (type == typeof(float) || type == typeof(double))) d = double.Parse(v.GetString(), System.Globalization.CultureInfo.InvariantCulture);
				else if (k != JsonValueKind.Number) return null;
				else if (type == typeof(float) || type == typeof(double)) d = v.GetDouble();
				else return v.TryGetInt64(out var l) ? (type.IsEnum ? Enum.ToObject(type, l) : Convert.ChangeType(l, type)) : Convert.ChangeType(v.GetDouble(), type);
				return Convert.ChangeType(d, type);
			}
			if (ElementType(type) is Type e)
			{
				if (k != JsonValueKind.Array) return null;
				var items = v.EnumerateArray().Select(x => ReadValue(x, e, depth) ?? (e.IsValueType ? Create(e) : e == typeof(string) ? "" : null)).ToList();
				if (type.IsArray)
				{
					var array = Array.CreateInstance(e, items.Count);
					for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
					return array;
				}
				var list = (IList)Activator.CreateInstance(type);
				foreach (var item in items) list.Add(item);
				return list;
			}
			return k == JsonValueKind.Object ? ReadObject(v, type, depth) : null;
		}
	}
}
