/*
 * Unit tests for the time-keyed value buffer, the prefab object pool and the grid helpers. A fresh
 * instance per test resets Host first. Timelines come from Line, which feeds (time, x) pairs after
 * LockTime, and Near compares results within 1e-3. Each expectation is a traced number:
 * interpolation, extrapolation, replacement, wrapping, trimming, or a pool reusing or destroying
 * objects.
 */
using ProGrids;
using UnityEngine;
using Xunit;

/// <summary>
/// Movement timelines, the object pool, the grid helpers.
/// </summary>
public class TimelinePoolGridTests
{
	/// <summary>
	/// Stored times wrap at this value, as TimelineWrapsStoredTimes checks.
	/// </summary>
	private const double MaxTime = 4294967.295;

	public TimelinePoolGridTests()
	{
		Host.Reset();
	}

	private static void Near(Vector3 expected, Vector3 actual)
	{
		Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + " got " + actual);
	}

	private static Timeline<Vector3> Line(params float[] timeValuePairs)
	{
		Timeline<Vector3> line = new Timeline<Vector3>();
		line.LockTime();
		// Arguments come in pairs: Line(1, 0, 3, 2) holds x=0 at t=1 and x=2 at t=3. An odd count
		// runs past the array.
		for (int i = 0; i < timeValuePairs.Length; i += 2)
		{
			line.Set(timeValuePairs[i], new Vector3(timeValuePairs[i + 1], 0, 0));
		}
		return line;
	}

	[Fact]
	public void TimelineInterpolatesBetweenEntries()
	{
		// Halfway from x=0 at t=1 to x=2 at t=3 gives 1; the rotation likewise turns halfway, to
		// 45°.
		Near(new Vector3(1, 0, 0), Line(1, 0, 3, 2).Get(2));
		Timeline<Quaternion> turn = new Timeline<Quaternion>();
		turn.LockTime();
		turn.Set(0, Quaternion.identity);
		turn.Set(2, Quaternion.Euler(0, 90, 0));
		Near(Quaternion.Euler(0, 45, 0) * Vector3.forward, turn.Get(1) * Vector3.forward);
	}

	[Fact]
	public void TimelineExtrapolatesPastBothEnds()
	{
		Timeline<Vector3> line = Line(1, 0, 3, 2);
		// Past either end the line keeps its slope of 1: t=5 reads 4 and t=-1 reads -2. A single
		// entry holds its value.
		Near(new Vector3(4, 0, 0), line.Get(5));
		Near(new Vector3(-2, 0, 0), line.Get(-1));
		Near(new Vector3(7, 0, 0), Line(1, 7).Get(9));
	}

	[Fact]
	public void TimelineReplacesAnEntryWithinFiftyMilliseconds()
	{
		Timeline<Vector3> line = Line(0, 0, 2, 2, 2.01f, 8);
		// The entry at 2.01 replaces the one at 2, so t=1 reads 8/2.01 on the line from (0,0).
		Near(new Vector3(8 / 2.01f, 0, 0), line.Get(1));
	}

	[Fact]
	public void TimelineWrapsStoredTimes()
	{
		Timeline<Vector3> line = Line();
		double now = PhotonNetwork.time;
		// Relative and absolute times differ by now, wrapped at MaxTime. So MaxTime - now + 1
		// reads back as 1.
		Assert.Equal(1.0, line.AbsoluteTime(MaxTime - now + 1), 3);
		Assert.Equal(-2.0, line.RelativeTime(MaxTime - 2) + now, 3);
	}

	[Fact]
	public void TimelineKeepsNewestTenWhenReachingFifty()
	{
		Timeline<Vector3> line = Line(0, 100);
		for (int i = 1; i < 49; i++)
		{
			line.Set(i, new Vector3(i, 0, 0));
		}
		Near(new Vector3(100, 0, 0), line.Get(0));
		// The 50th entry trims the buffer to the newest ten, t=40 to 49. t=0 then extrapolates
		// along slope 1 to 0.
		line.Set(49, new Vector3(49, 0, 0));
		Near(new Vector3(40, 0, 0), line.Get(40));
		Near(Vector3.zero, line.Get(0));
	}

	[Fact]
	public void TimelineClearFuturesDropsEntriesAfterNow()
	{
		Timeline<Vector3> line = Line(-2, 0, -1, 1, 1, 10, 2, 20);
		Near(new Vector3(20, 0, 0), line.Get(2));
		// Entries at t=1 and t=2 lie after now and are dropped. t=2 then extrapolates from (-1,1)
		// with slope 1 to 4.
		line.ClearFutures();
		Near(new Vector3(4, 0, 0), line.Get(2));
	}

	[Fact]
	public void PoolCreatesAndReusesReleasedObjects()
	{
		GameObject prefab = Host.CreatePrefabTemplate("Bullet");
		GameObject a = ObjectPoolManager.CreatePooled(prefab, new Vector3(1, 2, 3), Quaternion.identity);
		Assert.NotSame(prefab, a);
		Assert.True(a.activeSelf);
		Near(new Vector3(1, 2, 3), a.transform.position);
		// Releasing deactivates rather than destroys. The next create for that prefab returns the
		// same object at its new position.
		ObjectPoolManager.DestroyPooled(a);
		Assert.False(a.activeSelf);
		GameObject b = ObjectPoolManager.CreatePooled(prefab, new Vector3(4, 0, 0), Quaternion.identity);
		Assert.Same(a, b);
		Assert.True(b.activeSelf);
		Near(new Vector3(4, 0, 0), b.transform.position);
	}

	[Fact]
	public void PoolReleasesToThePoolOfItsPrefab()
	{
		GameObject bullet = Host.CreatePrefabTemplate("Bullet");
		GameObject spark = Host.CreatePrefabTemplate("Spark");
		GameObject a = ObjectPoolManager.CreatePooled(bullet, Vector3.zero, Quaternion.identity);
		ObjectPoolManager.DestroyPooled(a);
		// A released object sits under the pool of its own prefab; another prefab gets a different
		// object.
		Assert.Same(bullet, a.transform.parent.GetComponent<ObjectPool>().Prefab);
		Assert.NotSame(a, ObjectPoolManager.CreatePooled(spark, Vector3.zero, Quaternion.identity));
		Assert.Same(a, ObjectPoolManager.CreatePooled(bullet, Vector3.zero, Quaternion.identity));
	}

	[Fact]
	public void PoolReleasesAfterDelay()
	{
		GameObject a = ObjectPoolManager.CreatePooled(Host.CreatePrefabTemplate("Bullet"), Vector3.zero, Quaternion.identity);
		// Stays active for the delay in game seconds, then deactivates.
		ObjectPoolManager.DestroyPooled(a, 0.5f);
		Host.RunSeconds(0.25f);
		Assert.True(a.activeSelf);
		Host.RunSeconds(0.5f);
		Assert.False(a.activeSelf);
	}

	[Fact]
	public void PoolPurgeDestroysIdleObjects()
	{
		GameObject prefab = Host.CreatePrefabTemplate("Bullet");
		GameObject idle = ObjectPoolManager.CreatePooled(prefab, Vector3.zero, Quaternion.identity);
		GameObject used = ObjectPoolManager.CreatePooled(prefab, Vector3.zero, Quaternion.identity);
		ObjectPoolManager.DestroyPooled(idle);
		// Purge destroys released objects by the next frame. After it, releasing an object in use
		// destroys it too, while creating still works.
		ObjectPoolManager.Instance.Purge();
		Host.Frame();
		Assert.True(idle == null);
		Assert.False(used == null);
		ObjectPoolManager.DestroyPooled(used);
		Host.Frame();
		Assert.True(used == null);
		GameObject fresh = ObjectPoolManager.CreatePooled(prefab, Vector3.zero, Quaternion.identity);
		Assert.False(fresh == null);
	}

	[Fact]
	public void AxisMasksKeepOrDropTheAxisComponent()
	{
		Vector3 v = new Vector3(2, 3, 4);
		// AxisMask keeps only the named axis whatever its sign; InverseAxisMask zeroes that axis
		// and keeps the rest.
		Near(new Vector3(0, 3, 0), pg_Enum.AxisMask(v, Axis.Y));
		Near(new Vector3(0, 0, 4), pg_Enum.AxisMask(v, Axis.NegZ));
		Near(new Vector3(0, 3, 4), pg_Enum.InverseAxisMask(v, Axis.NegX));
		Near(new Vector3(2, 0, 4), pg_Enum.InverseAxisMask(v, Axis.Y));
	}

	[Fact]
	public void SnapUnitsAreInMeters()
	{
		Assert.Equal(1f, pg_Enum.SnapUnitValue(SnapUnit.Meter));
		Assert.Equal(0.01f, pg_Enum.SnapUnitValue(SnapUnit.Centimeter), 6);
		Assert.Equal(0.001f, pg_Enum.SnapUnitValue(SnapUnit.Millimeter), 6);
		Assert.Equal(0.0254f, pg_Enum.SnapUnitValue(SnapUnit.Inch), 6);
		Assert.Equal(0.3048f, pg_Enum.SnapUnitValue(SnapUnit.Foot), 6);
		Assert.Equal(0.9144f, pg_Enum.SnapUnitValue(SnapUnit.Yard), 6);
		Assert.Equal(5f, pg_Enum.SnapUnitValue(SnapUnit.Parsec));
	}

	[Fact]
	public void InFrustumAcceptsOnlyPointsInViewAndInFront()
	{
		// A new camera at the origin looks along +z. Points ahead count even far beyond the view
		// distance; points behind, far to a side or below do not.
		Camera cam = new GameObject("Camera").AddComponent<Camera>();
		Assert.True(cam.InFrustum(new Vector3(0, 0, 10)));
		Assert.True(cam.InFrustum(new Vector3(0, 0, 100000)));
		Assert.False(cam.InFrustum(new Vector3(0, 0, -10)));
		Assert.False(cam.InFrustum(new Vector3(100, 0, 10)));
		Assert.False(cam.InFrustum(new Vector3(0, -100, 10)));
	}
}
