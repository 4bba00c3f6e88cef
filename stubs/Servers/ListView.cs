// Stand-in for the lobby server's views: a client's filtered, sorted window (from, count) on the rooms or
// users of its lobby; a realtime view remembers what the client holds and pushes the differences.
using System;
using System.Collections.Generic;
using System.Linq;
using DRADAVIO.Client;

namespace Servers
{
	internal sealed class ListView<T> where T : class
	{
		public uint id;
		public uint from;
		public uint count;
		public Func<T, bool> filter;
		public Comparison<T> sort;
		public Func<T, string> signature;
		private readonly List<KeyValuePair<T, string>> held_ = new List<KeyValuePair<T, string>>();

		public List<T> Compute(IEnumerable<T> all)
		{
			List<T> list = all.Where(filter).ToList();
			list.Sort(sort);
			return list.Skip((int)Math.Min(from, int.MaxValue)).Take((int)Math.Min(count, int.MaxValue)).ToList();
		}

		public void Hold(List<T> shown)
		{
			held_.Clear();
			held_.AddRange(shown.Select(x => new KeyValuePair<T, string>(x, signature(x))));
		}

		// Brings what the client holds to the current list: removals, then an add or an update (remove and
		// insert) at each position that differs, the way the client's lists apply them.
		public void Refresh(IEnumerable<T> all, Action<T> remove, Action<T, int> add, Action<T, int> update)
		{
			List<T> now = Compute(all);
			foreach (KeyValuePair<T, string> gone in held_.Where(h => !now.Contains(h.Key)).ToList())
			{
				held_.Remove(gone);
				remove(gone.Key);
			}
			for (int i = 0; i < now.Count; i++)
			{
				string sig = signature(now[i]);
				if (i < held_.Count && held_[i].Key == now[i] && held_[i].Value == sig)
					continue;
				int at = held_.FindIndex(h => h.Key == now[i]);
				if (at >= 0)
				{
					held_.RemoveAt(at);
					held_.Insert(i, new KeyValuePair<T, string>(now[i], sig));
					update(now[i], i);
				}
				else
				{
					held_.Insert(i, new KeyValuePair<T, string>(now[i], sig));
					add(now[i], i);
				}
			}
		}

		// The filter flag's value of an item compared with the filter's value (comparison 0: not used).
		public static Func<T, bool> Filters(List<uint> flags, List<byte> modes, List<long> values, Func<T, uint, long> attribute)
		{
			return item =>
			{
				for (int i = 0; i < flags.Count && i < modes.Count && i < values.Count; i++)
				{
					long a = attribute(item, flags[i]);
					long v = values[i];
					bool ok;
					switch (modes[i])
					{
						case (byte)RoomInfoComparison.RIC_GREATER: ok = a > v; break;
						case (byte)RoomInfoComparison.RIC_GREATER_AND_EQUAL: ok = a >= v; break;
						case (byte)RoomInfoComparison.RIC_EQUAL: ok = a == v; break;
						case (byte)RoomInfoComparison.RIC_LESS_AND_EQUAL: ok = a <= v; break;
						case (byte)RoomInfoComparison.RIC_LESS: ok = a < v; break;
						case (byte)RoomInfoComparison.RIC_NOT_EQUAL: ok = a != v; break;
						default: ok = true; break;
					}
					if (!ok)
						return false;
				}
				return true;
			};
		}
	}
}
