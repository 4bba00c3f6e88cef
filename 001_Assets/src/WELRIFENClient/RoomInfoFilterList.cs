/*
 * Collects room search filters as three parallel lists: the filter flag, the comparison mode and
 * the value for each filter share the same index.
 */
using System.Collections.Generic;

namespace DRADAVIO.Client
{
sealed class RoomInfoFilterList : IRoomInfoFilterList
{
	private List<uint> roomFilterList_ = new List<uint>();

	private List<byte> compareModeList_ = new List<byte>();

	private List<long> compareValueList_ = new List<long>();

	public RoomInfoFilterList()
	{
	}

	public void AddFilter(RoomInfoFilter filterFlag, RoomInfoComparison comparison, long value)
	{
		roomFilterList_.Add((uint)filterFlag);
		compareModeList_.Add((byte)comparison);
		compareValueList_.Add(value);
	}

	/// <summary>
	/// Clear swaps in new lists rather than emptying the old ones, so lists already returned by the
	/// getters keep their old contents.
	/// </summary>
	public void Clear()
	{
		roomFilterList_ = new List<uint>();
		compareModeList_ = new List<byte>();
		compareValueList_ = new List<long>();
	}

	public List<uint> GetFilterList()
	{
		return roomFilterList_;
	}

	public List<byte> GetCompareModeList()
	{
		return compareModeList_;
	}

	public List<long> GetCompareValueList()
	{
		return compareValueList_;
	}
}

}
