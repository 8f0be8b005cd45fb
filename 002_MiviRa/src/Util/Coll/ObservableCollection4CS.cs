/*
 * Adds each item of source one at a time, so CollectionChanged is raised once per item.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

public static class ObservableCollectionExtensions
{
	//ObservableCollectionにIEnbumerableの中身を追加
	public static void AddRange<T>(this ObservableCollection<T> obj, IEnumerable<T> source)
	{
		foreach (var inner in source)
		{
			obj.Add(inner);
		}
	}
}
