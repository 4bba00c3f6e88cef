using System;

/// <summary>
/// 도구 막대 버튼 하나: 이름, 눌렀을 때 할 일과 그 인자
/// </summary>
public class ToolbarInfo
{
	public string _name;
	public Action<object> onClickAction;
	public object _paramObj;
}
