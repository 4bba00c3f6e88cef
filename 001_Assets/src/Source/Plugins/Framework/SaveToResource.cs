/*
 * Holds a serializable list of path and version entries on a Unity component.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class SaveToResourceListData{
	public string _path = string.Empty;
	public int _version;
}
public class SaveToResourceList : MonoBehaviour {
	public List<SaveToResourceListData> _dataList = new List<SaveToResourceListData>();
}
