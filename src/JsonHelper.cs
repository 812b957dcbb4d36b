/*
 * Parses a top-level JSON array into a typed array, and lets callers choose the element type at
 * runtime, by name or by Type, through reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class JsonHelper
{
	public static object[] GetJsonArray(string json, string typeName)
	{
		return GetJsonArray(json, Type.GetType(typeName));
	}

	public static object[] GetJsonArray(string json, Type type)
	{
		var helperType = typeof(JsonHelper);
		var methodInfo = helperType.GetMethod("JsonToArray");
		var method = methodInfo.MakeGenericMethod(type);
		var result = method.Invoke(null, new object[] { json });
		return ((System.Collections.IEnumerable)result).Cast<object>().ToArray();
	}

	public static T[] JsonToArray<T>(string json)
	{
		// JsonUtility cannot read a bare array, so the text is wrapped in an object whose array
		// field matches Wrapper<T>.
		string newJson = "{ \"array\": " + json + "}";
		var wrapper = JsonUtility.FromJson<Wrapper<T>>(newJson);
		return wrapper.array;
	}

	[Serializable]
	private class Wrapper<T>
	{
		public T[] array;
	}
}
