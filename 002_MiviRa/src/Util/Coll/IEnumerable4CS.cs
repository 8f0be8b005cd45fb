/*
 * Extension methods that pass each item and its zero-based position to a callback; AllIndexed
 * stops at the first false result and returns false.
 */
using System;
using System.Collections.Generic;

//collection用拡張メソッド
public static class IndexedEnumerableExtensions
{
	public static void ForEachIndexed<T>(this IEnumerable<T> enumerable, Action<T, int> handler)
	{
		int idx = 0;
		foreach (var item in enumerable)
			handler(item, idx++);
	}
	public static bool AllIndexed<T>(this IEnumerable<T> enumerable, Func<T, int, bool> handler)//itemとそのindexをfuncで処理
	{
		int idx = 0;
		foreach (var item in enumerable)
		{
			if (!handler(item, idx++))
				return false;
		}
		return true;
	}

}
