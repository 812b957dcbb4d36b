/*
 * Parses integers, compares dotted version strings, and round-trips objects through XML with
 * XmlSerializer.
 */
using System;
using System.IO;
using System.Xml.Serialization;

/// <summary>
/// 文字列の変換
/// </summary>
public static class StringExtensions
{
	public static int ToInt(this string self)
	{
		return int.Parse(self);
	}

	/// <summary>
	/// "1.2.10" 形式のバージョンを比べる (足りない桁は 0). self が古ければ負, 新しければ正
	/// </summary>
	public static int CompareVersion(this string self, string other)
	{
		var a = self.Split('.');
		var b = other.Split('.');
		for (int i = 0; i < Math.Max(a.Length, b.Length); i++)
		{
			// Missing parts count as 0 and each part is compared as an integer, so "1.2" equals
			// "1.2.0" and "1.10" is newer than "1.9"; a non-numeric part throws in int.Parse.
			var result = (i < a.Length ? a[i].ToInt() : 0).CompareTo(i < b.Length ? b[i].ToInt() : 0);
			if (result != 0)
			{
				return result;
			}
		}
		return 0;
	}

	/// <summary>
	/// XmlSerializer で XML 文字列にする
	/// </summary>
	public static string DataToXML<T>(this T self)
	{
		using (var writer = new StringWriter())
		{
			// The serializer is built from the static type T, not the runtime type of self.
			new XmlSerializer(typeof(T)).Serialize(writer, self);
			return writer.ToString();
		}
	}

	public static T XMLToData<T>(this string self)
	{
		using (var reader = new StringReader(self))
		{
			return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
		}
	}
}
