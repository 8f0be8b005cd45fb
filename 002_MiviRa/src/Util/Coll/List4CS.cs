/*
 * Extension methods on List<T>: an ordered insert found by binary search over a key, and
 * index-based get and set helpers that first grow the list so the index exists. They pad with a
 * given value, default(T) or newly constructed items. Negative indexes throw ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.Linq;

//collection用拡張メソッド
public static class ListExtensions
{
	//ソートされているリストにitemを挿入し、挿入した位置のindexを返します
	public static int InsertSorted<T, T_Key>(this List<T> list, T item, Func<T, T_Key> getKey) where T_Key : IComparable
	{
		// BinarySearch returns the bitwise complement of the insertion point when no equal key
		// exists, and ~ recovers it. Example: keys 1, 3, 5 and new key 4 give -3, so ~(-3) = 2 and
		// the item goes before 5. The list must already be sorted by the same key.
		int index = list.BinarySearch(item, CreateComparer(getKey));
		if (index < 0)
			index = ~index;
		list.Insert(index, item);
		return index;
	}

	private static IComparer<T> CreateComparer<T, T_Key>(Func<T, T_Key> getKey) where T_Key : IComparable
	{
		return Comparer<T>.Create((a, b) => getKey(a).CompareTo(getKey(b)));
	}

	/// <summary>
	/// ExtendToIndex
	/// indexがマイナスならthrow
	/// indexまで要素が足りなければvalueで埋める。
	/// </summary>
	public static T ExtendToIndex<T>(this List<T> list, int index, T value)
	{
		if (index < 0)
			throw new ArgumentException("fillget　indexの値がマイナスでした", "index");
		if (index >= list.Count)
			list.AddRange(Enumerable.Repeat(value, index + 1 - list.Count));
		return list[index];
	}

	/// <summary>
	/// GetOrCreate
	/// indexが足りなければ要素を追加して新しくNew(T())する
	/// 絶対参照を返す
	/// </summary>
	/// <param name="constractor_Func">コンストラクタのデリゲート</param>
	public static T GetOrCreate<T>(this List<T> list, int index, Func<T> constractor_Func)
	{
		if (index < 0)
			throw new ArgumentException("fillgetNew indexの値がマイナスでした", "index");

		// Calls the factory once per missing slot, so each padded item is separate; an existing
		// item at index is returned unchanged.
		while(list.Count <= index)
			list.Add(constractor_Func());
		return list[index];
	}
	/// <summary>
	/// SetPadded
	/// indexまで要素が足りなければdefault(T)で埋めてからvalueを置く。
	/// </summary>
	public static T SetPadded<T>(this List<T> list, int index, T value)
	{
		if (index < 0)
			throw new ArgumentException("Setfill indexの値がマイナスでした", "index");
		if (index >= list.Count)
			list.AddRange(Enumerable.Repeat(default(T), index + 1 - list.Count));
		list[index] = value;

		return value;
	}
	/// <summary>
	/// SetPaddedWithFactory
	/// indexまで要素が足りなければ新しく作って埋めてからvalueを置く。
	/// </summary>
	/// <param name="value"> 返り値にする値</param>
	/// <param name="constractor_Function">コンストラクタのデリゲート。またはラムダ(() => new C())</param>
	public static T SetPaddedWithFactory<T>(this List<T> list, int index,T value, Func<T> constractor_Function)
	{
		if (index < 0)
			throw new ArgumentException("SetFillNew indexの値がマイナスでした", "index");

		// The item built for index itself is overwritten by value right after.
		while (list.Count <= index)
			list.Add(constractor_Function());
		list[index] = value;

		return value;
	}
}
