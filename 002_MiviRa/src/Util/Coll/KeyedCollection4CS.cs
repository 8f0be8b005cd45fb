/*
 * A KeyedCollection whose key for each item comes from a delegate given at construction, so items
 * can be looked up by key without a subclass for each type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

/// <summary>
/// KeyedCollection<T0,T1>置き換え用のクラス。
/// キーの取得方法をデリゲートで指定します。
/// </summary>
public class KeySelectorCollection<K, V> : KeyedCollection<K, V>
{
	Func<V, K> _getKeyForItemDelegate;

	public KeySelectorCollection(Func<V, K> getKeyForItemDelegate)
	{
		KeySelector = getKeyForItemDelegate;
	}

	public KeySelectorCollection(Func<V, K> getKeyForItemDelegate, IEnumerable<V> items) : this(getKeyForItemDelegate)
	{
		foreach (var item in items)
			Add(item);
	}

	public Func<V, K> KeySelector
	{
		get { return _getKeyForItemDelegate; }
		set { _getKeyForItemDelegate = value; }
	}
	/// <summary>
	/// Returns the base class lookup dictionary, which is null while the collection is still empty.
	/// </summary>
	public IDictionary<K, V> KeyIndex
	{
		get { return Dictionary; }
	}
	protected override K GetKeyForItem(V item)
	{
		return this.KeySelector(item);
	}
}
