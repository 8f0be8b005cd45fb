/*
 * Compares two object graphs by value using reflection. Primitives, enums, strings, DateTime and
 * TimeSpan use Equals, enumerables are compared element by element in order, and other objects are
 * compared through their properties and instance fields, recursing into each. A list of object
 * pairs already under comparison is shared through the recursion so that cyclic graphs finish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
//オブジェクトの中身を再帰的に比較するクラス
public class DeepComparer
{
	public static bool DeepEquals(object obj1, object obj2)
	{
		return DeepEquals(obj1, obj2, new List<KeyValuePair<object, object>>());
	}

	private static bool DeepEquals(object obj1, object obj2, List<KeyValuePair<object, object>> visited)
	{
		// 同じReferenceの場合は等価
		if (ReferenceEquals(obj1, obj2))
			return true;

		// どちらかがnullの場合はnot equal
		if (obj1 == null)
			return obj2 == null;

		if (obj2 == null)
			return false;

		// 型の比較
		var type1 = obj1.GetType();
		var type2 = obj2.GetType();

		// Exact runtime types must match, so a List<int> and an int[] holding the same numbers are
		// unequal.
		if (!type1.Equals(type2))
			return false;

		// プリミティブと文字列はそのまま比較する
		if (type1.IsPrimitive || type1.IsEnum || type1.Equals(typeof(string)) || type1.Equals(typeof(DateTime)) || type1.Equals(typeof(TimeSpan)))
			return obj1.Equals(obj2);

		// 比較中または比較済みの組み合わせは等価とみなす
		foreach (var pair in visited)
			if (ReferenceEquals(pair.Key, obj1) && ReferenceEquals(pair.Value, obj2))
				return true;
		// Recording the pair before recursing means that a cycle which returns to the same pair
		// counts as equal instead of looping forever.
		visited.Add(new KeyValuePair<object, object>(obj1, obj2));

		// コレクションの場合は要素の比較を行う
		var enum1 = obj1 as IEnumerable;

		if (enum1 != null)
		{
			// For enumerables only the elements are compared; other properties and fields of the
			// collection object are never examined.
			var e1 = enum1.GetEnumerator();
			var e2 = ((IEnumerable)obj2).GetEnumerator();
			bool next1, next2;

			while (true)
			{
				// IEnumerableはMoveNextで使用する(Countは使ってはいけない)
				next1 = e1.MoveNext();
				next2 = e2.MoveNext();

				// One sequence ended before the other, so their lengths differ.
				if (next1 != next2)
					return false;

				if (next1)
				{
					if (!DeepEquals(e1.Current, e2.Current, visited))
						return false;
				}
				else
					break;
			}
			return true;
		}

		// プロパティの比較
		var properties = type1.GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

		for (int i = 0; i < properties.Length; i++)
		{
			var pro = properties[i];

			// 書き込みができない、インデクサ、Cacheの場合は比較しない
			if (!pro.CanWrite || (pro.Name == "Item") || pro.Name.EndsWith("Cache"))
				continue;

			var pro1 = pro.GetValue(obj1);
			var pro2 = pro.GetValue(obj2);

			if (!DeepEquals(pro1, pro2, visited))
				return false;
		}

		// フィールドの比較
		var fields = type1.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

		for (int i = 0; i < fields.Length; i++)
		{
			var field = fields[i];

			// 定数、Cacheの場合は比較しない
			if (field.IsLiteral || (field.Name.EndsWith("Cache")))
				continue;

			var fld1 = field.GetValue(obj1);
			var fld2 = field.GetValue(obj2);

			if (!DeepEquals(fld1, fld2, visited))
				return false;
		}
		// 上までチェックして問題なしと判定されたら...
		return true;
	}
}
