/*
 * Keeps a list of rangeDays per-day slots aligned so that index 0 belongs to date, moving date
 * forward to the day of to and filling new slots with default values. Returns true whenever the
 * list or date changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public static class DateListExtensions
{
	//List使って固定長の先入れ保管。グラフとかのデータのキャッシュに使う。
	public static bool ShiftDateWindow<T>(List<T> list, ref DateTime date, int rangeDays, DateTime to)
	{
		bool ret = false;
		var s = to.Date;

		if (rangeDays <= 0)
			return ret;

		while (list.Count > rangeDays)//初期化が上手くいかなかった場合も考えて範囲内に収まるまで消しまくる
		{
			list.RemoveAt(list.Count - 1);
			ret = true;
		}
		if (date != date.Date)//時間情報が付いていたらまずそれを消す
		{
			date = date.Date;
			ret = true;
		}
		while (list.Count < rangeDays)//要素足りなかったらdefaultで埋める
		{
			list.Add(default(T));
			ret = true;
		}
		if (list.Count == 0 || date.AddDays(list.Count - 1) < s)//toまで時間が開いてたら最初から作り直す
		{
			ret |= (list.Count > 0 || date != s);
			list.Clear();
			for (int i = 0; i < rangeDays; i++)
				list.Add(default(T));

			date = s;//toの日付にセット

			return ret;
		}
		// Example: three slots, date the 1st, to the 2nd: one default enters at index 0, the
		// oldest slot drops, and date becomes the 2nd.
		while (date < s)//古い日付がtoになった場合はindex0にdefaultを挿入し、逆側から消してずらす
		{
			list.Insert(0, default(T));
			list.RemoveAt(list.Count - 1);
			date = date.AddDays(1);
			ret = true;
		}
		return ret;
	}
}
