// Stand-in for NGUI's EventDelegate (NGUI UI plug-in, not available here): a callback kept in a list
// (e.g. UIButton.onClick) and run with the rest of the list.
using System.Collections.Generic;

public class EventDelegate
{
	public delegate void Callback();

	Callback _callback;

	public EventDelegate(Callback call)
	{
		_callback = call;
	}

	public bool Execute()
	{
		if (_callback == null)
			return false;
		_callback();
		return true;
	}

	public static void Execute(List<EventDelegate> list)
	{
		if (list == null)
			return;
		// A callback may change the list, so walk it by index.
		for (int i = 0; i < list.Count; ++i)
		{
			EventDelegate del = list[i];
			if (del != null)
				del.Execute();
		}
	}

	// The same callback is added only once.
	public static EventDelegate Add(List<EventDelegate> list, Callback callback)
	{
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i]._callback == callback)
				return list[i];
		}
		EventDelegate del = new EventDelegate(callback);
		list.Add(del);
		return del;
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		for (int i = 0; i < list.Count; ++i)
		{
			if (list[i] != null && list[i]._callback == callback)
			{
				list.RemoveAt(i);
				return true;
			}
		}
		return false;
	}
}
