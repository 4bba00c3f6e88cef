/*
 * Tests StringStringMap, a dictionary whose entries live behind a native handle. The tests cover
 * adding, overwriting, lookup and removal, key-ordered enumeration and copying. They also check
 * how native errors surface as .NET exceptions that leave the map usable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Growthy;
using Xunit;

public class GrowthyTests
{
	[Fact]
	public void TheMapAddsSetsGetsAndRemovesEntriesBehindItsHandle()
	{
		var map = new StringStringMap();
		Assert.True(map.empty());
		map.Add("b", "2");
		map.Add(new KeyValuePair<string, string>("a", "1"));
		map["c"] = "3";
		// Setting through the indexer overwrites, so "c" stays one entry and Count is 3, not 4.
		map["c"] = "33";

		Assert.Equal(3, map.Count);
		Assert.Equal("33", map["c"]);
		Assert.True(map.ContainsKey("a"));
		Assert.True(map.Contains(new KeyValuePair<string, string>("b", "2")));
		Assert.False(map.Contains(new KeyValuePair<string, string>("b", "9")));
		Assert.True(map.TryGetValue("a", out var a));
		Assert.Equal("1", a);
		Assert.False(map.TryGetValue("x", out var x));
		Assert.Null(x);

		// Removing a pair needs both key and value to match. Once key "a" is gone, every removal
		// of it returns false.
		Assert.False(map.Remove(new KeyValuePair<string, string>("a", "9")));
		Assert.True(map.Remove("a"));
		Assert.False(map.Remove("a"));
		Assert.False(map.Remove(new KeyValuePair<string, string>("a", "1")));
		Assert.False(map.ContainsKey("a"));
		Assert.Equal(2, map.Count);

		map.Clear();
		Assert.Equal(0, map.Count);
		Assert.True(map.empty());
		map.Dispose();
	}

	[Fact]
	public void KeysValuesPairsAndCopiesComeInKeyOrder()
	{
		var map = new StringStringMap();
		map["b"] = "2";
		map["c"] = "3";
		map["a"] = "1";

		// Entries come back sorted by key, not in the insertion order b, c, a.
		Assert.Equal(new[] { "a", "b", "c" }, map.Keys);
		Assert.Equal(new[] { "1", "2", "3" }, map.Values);
		Assert.Equal(new[] { "a=1", "b=2", "c=3" }, map.Select(p => p.Key + "=" + p.Value));
		var array = new KeyValuePair<string, string>[4];
		// Three entries copied from index 1 fill slots 1 to 3 of the four. From index 2 only two
		// slots remain, so that copy throws.
		map.CopyTo(array, 1);
		Assert.Equal(new KeyValuePair<string, string>("c", "3"), array[3]);
		Assert.Throws<ArgumentException>(() => map.CopyTo(array, 2));

		// The copy is independent: changing it leaves the source's value alone.
		var copy = new StringStringMap(map);
		copy["a"] = "one";
		Assert.Equal("1", map["a"]);
		Assert.Equal("one", copy["a"]);

		var e = map.GetEnumerator();
		Assert.True(e.MoveNext());
		map["d"] = "4";
		// An enumerator started before a change ends quietly instead of throwing, and Reset is not
		// supported.
		Assert.False(e.MoveNext());
		Assert.Throws<InvalidOperationException>(() => e.Reset());
		map.Dispose();
		copy.Dispose();
	}

	[Fact]
	public void AMissingKeyOrADuplicateAddRaisesTheNativeErrorAndLeavesTheMapUsable()
	{
		var map = new StringStringMap();
		map["a"] = "1";

		// Both native failures arrive as ArgumentOutOfRangeException and are told apart by their
		// message.
		var missing = Assert.Throws<ArgumentOutOfRangeException>(() => map["x"]);
		Assert.StartsWith("key not found", missing.Message);
		var duplicate = Assert.Throws<ArgumentOutOfRangeException>(() => map.Add("a", "2"));
		Assert.StartsWith("key already exists", duplicate.Message);
		Assert.Throws<ArgumentNullException>(() => new StringStringMap(null));

		Assert.Equal("1", map["a"]);
		Assert.Equal(1, map.Count);
		map.Dispose();
		// A second Dispose must not throw.
		map.Dispose();
	}
}
