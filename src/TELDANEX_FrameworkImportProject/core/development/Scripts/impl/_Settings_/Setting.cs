/*
 * Holds one typed value and dispatches it on its signal on every assignment, even when the value
 * is unchanged.
 */
using strange.extensions.signal.impl;

public class Setting<T> : ISetting<T>, ISettingWriter<T>
{
	#region implementation
	
	T _val;
	public T val
	{
		get
		{
			return _val;
		}
		set
		{
			_val = value;
			_onChange.Dispatch(_val);
		}
	}

	Signal<T> _onChange = new Signal<T>();
	public Signal<T> onChange
	{
		get
		{
			return _onChange;
		}
	}

	public void Update()
	{
		onChange.Dispatch(val);
	}
	
	#endregion
}
