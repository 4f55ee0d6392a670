/*
 * Extension helpers for lists of card-instance IDs and for random sampling.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Netrunner.Engine
{
	public static class NetrunnerUtilities
	{
		public static List<int> GetIdListFromCardInstanceList(this List<CardInstance> cards)
		{
			if (cards==null)
			{
				return new List<int>();
			}
			List<int> ret = new List<int>(cards.Count);
			for (int i = 0; i < cards.Count; i++)
			{
				ret.Add(cards[i].InstanceID);
			}
			return ret;
		}

		/// <summary>
		/// Draws without replacement from a copy, so the input list is not changed. It returns
		/// min(count, list.Count) items. For example, count 5 on three items returns all three in
		/// random order, and a zero or negative count returns an empty list.
		/// </summary>
		public static List<T> RandomUniqueList<T>(this List<T> list, int count, Random rng)
		{
			List<T> copy = list.ToList();
			List<T> ret = new List<T>();
			while (count>0 && copy.Any())
			{
				count--;
				int idx = rng.Next(0, copy.Count);
				ret.Add(copy[idx]);
				copy.RemoveAt(idx);
			}
			return ret;
		}
	}
}
