using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Time-stamped values with lookup by time relative to PhotonNetwork.time. Only Vector3 and
/// Quaternion can be interpolated.
/// </summary>
public class Timeline<T>
{
	private struct TimelineEntry<U>
	{
		public double t;
		public U v;
	}

	/// <summary>
	/// Stored times wrap at maxTime. maxTimeDiff is half of it, so a gap larger than that is read
	/// as crossing the wrap.
	/// </summary>
	private const double maxTime = 4294967.295;
	private const double maxTimeDiff = 2147483.6475;
	/// <summary>
	/// When this count is reached, the oldest entries are dropped, leaving 10.
	/// </summary>
	private const int maxTimelineSize = 50;
	/// <summary>
	/// Times within 0.05 s are treated as the same entry.
	/// </summary>
	private const double eps = 0.05;

	private List<TimelineEntry<T>> timeline;

	private double lockedTime;
	private bool isTimeLocked;

	public Timeline()
	{
		timeline = new List<TimelineEntry<T>>();
	}

	public bool IsEmpty()
	{
		if (timeline.Count == 0)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// t is relative to the current or locked time. Empty returns default, and a single entry is
	/// returned for any t.
	/// </summary>
	public T Get(double t)
	{
		// first, we need to make sure the timeline isn't empty
		// and that something in it actually is set
		if (timeline.Count == 0)
		{
			return default(T);
		}

		// second, if we only have one thing in the timeline
		// we can return that no matter what
		if (timeline.Count == 1)
		{
			return timeline[0].v;
		}
		
		// next, we figure out whether we can 
		// interpolate or extrapolate.
		// if we have a time in the timeline at or
		// after "t", then we can interpolate
		for (int i = timeline.Count - 1; i > 0; i--)
		{
			double t0 = RelativeTime(timeline[i - 1].t);
			double t1 = RelativeTime(timeline[i].t);

			if (t0 < t && t1 > t)
			{
				return Interp(timeline[i - 1].v, timeline[i].v, (t - t0) / (t1 - t0));
			}
			else if (t0 == t)
			{
				return timeline[i - 1].v;
			}
			else if (t1 == t)
			{
				return timeline[i].v;
			}
		}

		// if our time is larger than all the 
		// times in the timeline, then we 
		// only know to extrapolate
		if (t > RelativeTime(timeline[timeline.Count - 1].t))
		{
			return Extrap(timeline[timeline.Count - 2], timeline[timeline.Count - 1], t);
		}

		// otherwise, we extrapolate from the 
		// start of the timeline
		return Extrap(timeline[0], timeline[1], t);
	}

	private T Interp(T v0, T v1, double t)
	{
		if (typeof(T) == typeof(Vector3))
		{
			return (T)(object)Vector3.Lerp((Vector3)(object)v0, (Vector3)(object)v1, (float)t);
		}
		else if (typeof(T) == typeof(Quaternion))
		{
			return (T)(object)Quaternion.Slerp((Quaternion)(object)v0, (Quaternion)(object)v1, (float)t);
		}
		Debug.LogError("Interpolation not implemented for type " + typeof(T).ToString());
		return default(T);
	}

	private T Extrap(TimelineEntry<T> e0, TimelineEntry<T> e1, double t)
	{
		if (typeof(T) == typeof(Vector3))
		{
			// Linear extrapolation. Points at 0 and 1 with values 0 and 2 give 4 at t=2.
			return (T)(object)((Vector3)(object)e0.v + (float)((t - RelativeTime(e0.t)) / (RelativeTime(e1.t) - RelativeTime(e0.t))) * ((Vector3)(object)e1.v - (Vector3)(object)e0.v));
		}
		else if (typeof(T) == typeof(Quaternion))
		{
			return e1.v;
		}
		Debug.LogError("Extrapolation not implemented for type " + typeof(T).ToString());
		return default(T);
	}

	// modifies or inserts a time into the timeline at the 
	// correct spot, or ignores it if it'll be culled
	public void Set(double t, T v)
	{
		TimelineEntry<T> te;
		te.t = AbsoluteTime(t);
		te.v = v;

		if (timeline.Count == 0)
		{
			timeline.Add(te);
			Cull();
			return;
		}

		for (int i = timeline.Count - 1; i > 0; i--)
		{
			// check to see if new timeline entry equals existing entry
			if (EqualsTime(te.t, timeline[i].t))
			{
				timeline[i] = te;
				Cull();
				return;
			}
			else if (EqualsTime(te.t, timeline[i - 1].t))
			{
				timeline[i - 1] = te;
				Cull();
				return;
			}

			// otherwise, check to see if a new timeline entry needs inserted
			else if (te.t < timeline[i].t)
			{
				if (te.t > timeline[i - 1].t)
				{
					timeline.Insert(i, te);
					Cull();
					return;
				}
			}
		}

		// otherwise, put the new time at the beginning or end
		// of the timeline (whichever it should go)
		if (EqualsTime(te.t, timeline[0].t))
		{
			timeline[0] = te;
		}
		else if (te.t < timeline[0].t)
		{
			timeline.Insert(0, te);
		}
		else if (te.t > timeline[timeline.Count - 1].t)
		{
			timeline.Add(te);
		}

		Cull();
	}

	private void Cull()
	{
		if (timeline.Count >= maxTimelineSize)
		{
			// At 50 entries, 40 are removed, which leaves the newest 10.
			timeline.RemoveRange(0, maxTimelineSize - 10);
		}
	}

	/// <summary>
	/// Freezes the time reference so several lookups in a row share one "now".
	/// </summary>
	public void LockTime()
	{
		isTimeLocked = true;
		lockedTime = PhotonNetwork.time;
	}

	public void UnlockTime()
	{
		isTimeLocked = false;
	}

	public double RelativeTime(double t)
	{
		double currTime = isTimeLocked ? lockedTime : PhotonNetwork.time;
		
		// Wrap handling. With t=5 and now 4294960, now is shifted by -maxTime, giving 12.295.
		if (Mathf.Abs((float)(t - currTime)) > maxTimeDiff)
		{
			// if the "t" is ahead of the current time
			// mod it down
			if (t > currTime)
			{
				t -= maxTime;
			}
			// otherwise, the current time is ahead 
			// of t, and we still want to wrap around
			else
			{
				currTime -= maxTime;
			}
		}

		
		return t - currTime;
	}

	public bool EqualsTime(double t0, double t1)
	{
		if (t0 - t1 < eps && t0 - t1 > -eps)
		{
			return true;
		}
		return false;
	}

	public double AbsoluteTime(double t)
	{
		double currTime = isTimeLocked ? lockedTime : PhotonNetwork.time;
		
		double absTime = currTime + t;

		// Keeps stored times below maxTime.
		if (absTime >= maxTime)
		{
			absTime = absTime - maxTime;
		}

		return absTime;
	}

	public void Clear()
	{
		timeline.Clear();
	}

	public void Draw(LineRenderer lr)
	{
	}

	public void PrintLast(int num)
	{
		if (num > timeline.Count)
		{
			num = timeline.Count;
		}
		Debug.Log("///// Last " + num.ToString() + " known values for timeline:");
		for (int i = timeline.Count - num; i < timeline.Count; ++i)
		{
			Debug.Log("\t(" + RelativeTime(timeline[i].t).ToString() + ", " + timeline[i].v.ToString() + ")");
		}
		Debug.Log("\\\\\\\\\\");
	}

	public void ClearFutures()
	{
		double currTime = isTimeLocked ? lockedTime : PhotonNetwork.time;

		for (int i = timeline.Count - 1; i >= 0; i--)
		{
			// Removes entries after now from the end, stopping at the first one that is not.
			if (timeline[i].t > currTime)
			{
				timeline.RemoveAt(i);
			}
			else
			{
				break;
			}
		}
	}

}
