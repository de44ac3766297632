/*
 * Static string helpers for checking whether a string is in a list of candidates, cutting text at
 * a word boundary, testing what kind of characters a sequence holds, and small extension methods
 * for the last character, case-insensitive search, joining URI parts and index arithmetic. The
 * helpers are independent of each other, except that TrimEndOnce is built from GetLastChar and
 * RemoveLastChar.
 */
using System;
using System.Collections.Generic;

static class StrUtil
{
	public static bool Exists(string value, params string[] strList)
	{
		foreach (string sv in strList)
		{
			if (value.Equals(sv)) return true;
		}
		return false;
	}

	public static bool Exists(string value, StringComparison cmpType, params string[] strList)
	{
		foreach (string sv in strList)
		{
			if (value.Equals(sv, cmpType)) return true;
		}
		return false;
	}

	/// <summary>
	/// Cuts at the first space found at or after index length and appends " ...". For example,
	/// ("one two three", 5) finds the space at 7 and returns "one two ...". Null, a string shorter
	/// than length, or one with no later space comes back unchanged.
	/// </summary>
	public static string TruncateAtWord(string value, int length)
	{
		if (value == null || value.Length < length || value.IndexOf(" ", length) == -1)
			return value;

		return value.Substring(0, value.IndexOf(" ", length)) + " ...";
	}

	public static bool IsAllHex(IEnumerable<char> chars)
	{
		if (chars == null) return false;
		foreach (char c in chars)
		{
			if (!(
					(c >= '0' && c <= '9') ||
					(c >= 'a' && c <= 'f') ||
					(c >= 'A' && c <= 'F')
				))
			{
				return false;
			}
		}
		return true;
	}

	public static bool IsAllNum(IEnumerable<char> chars)
	{
		if (chars == null) return false;
		foreach (char c in chars)
		{
			if (!char.IsNumber(c)) return false;
		}
		return true;
	}

	public static string GetLastChar(this string str)
	{
		if (str != null)
		{
			int len = str.Length;
			if (len > 0)
				return str[len - 1].ToString();
		}
		return null;
	}

	public static string RemoveLastChar(this string str)
	{
		if (str != null)
		{
			int len = str.Length;
			if (len > 0)
				return str.Remove(len - 1);
		}
		return str;
	}

	public static string TrimEndOnce(this string str, char trimChar)
	{
		string last = str.GetLastChar();
		if (!string.IsNullOrEmpty(last) && last[0] == trimChar)
			return str.RemoveLastChar();
		return str;
	}

	public static bool ContainsWoCase(this string str, string value)
	{
		return str != null && str.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
	}

	public static string UriCombine(this string uri1, string uri2)
	{
		if (uri1 != null && uri2 != null)
		{
			uri1 = uri1.TrimEnd('/');
			uri2 = uri2.TrimStart('/');
			return string.Format("{0}/{1}", uri1, uri2);
		}
		return uri1;
	}

	/// <summary>
	/// endIndex is the last character to drop. A negative value returns str unchanged, so a -1 from
	/// IndexAfter can be passed straight in.
	/// </summary>
	public static string RemoveLeft(this string str, int endIndex)
	{
		return endIndex < 0 ? str : str.Substring(endIndex + 1); // endIndex inclusive!
	}

	/// <summary>
	/// Gives the index just past the first match: ("key=value", "=") returns 4. When that index
	/// would be past the last character, as with ("key=", "="), the result is -1.
	/// </summary>
	public static int IndexAfter(this string str, string val)
	{
		int res = str.IndexOf(val);
		if (res >= 0 && val != string.Empty)
		{
			res += val.Length;
			if (res > str.Length - 1) res = -1;
		}
		return res;
	}
}
