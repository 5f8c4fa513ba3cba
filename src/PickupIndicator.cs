using UnityEngine;

/// <summary>
/// Shows a countdown made of five progress bars that empty one after another over a set time, then
/// hides itself. Start records each bar's original scale and hides, Show restarts the countdown,
/// and Update shrinks whichever bar is current.
/// </summary>
public class PickupIndicator : MonoBehaviour 
{
	[System.Serializable]
	private class ProgressBarInfo
	{
		public GameObject gameObject;
		private Vector3 defaultLocalScale;

		public void SetDefaultLocalScale()
		{
			defaultLocalScale = gameObject.transform.localScale;
		}

		/// <summary>
		/// Only the x scale changes, as a fraction of the scale saved in SetDefaultLocalScale,
		/// which must have run first.
		/// </summary>
		public void Scale(float t)
		{
			Vector3 first = defaultLocalScale;
			gameObject.transform.localScale = new Vector3(first.x * t, first.y, first.z);
		}
	}

	[SerializeField] private ProgressBarInfo[] progressBars;

	private float timeShown = 0f;
	private float showTime = 1.0f;

	void Start()
	{
		foreach (ProgressBarInfo pb in progressBars)
		{
			pb.SetDefaultLocalScale();
		}

		Hide();
	}

	void Update()
	{
		if (timeShown < showTime)
		{
			float percentage = timeShown/showTime;

			// The first and last bars each take one eighth of the time and the middle three take
			// two eighths each. At 25% the second bar is current: 1 - (0.25 - 0.125) / 0.25 = 0.5,
			// so it is half full. This needs at least five bars.
			if (percentage <= (1.0f/8.0f))
				progressBars[0].Scale(1.0f - (percentage)/(1.0f/8.0f));
			else if (percentage <= (3.0f/8.0f))
				progressBars[1].Scale(1.0f - (percentage-(1.0f/8.0f))/(2.0f/8.0f));
			else if (percentage <= (5.0f/8.0f))
				progressBars[2].Scale(1.0f - (percentage-(3.0f/8.0f))/(2.0f/8.0f));
			else if (percentage <= (7.0f/8.0f))
				progressBars[3].Scale(1.0f - (percentage-(5.0f/8.0f))/(2.0f/8.0f));
			else if (percentage <= 1.0f)
				progressBars[4].Scale(1.0f - (percentage-(7.0f/8.0f))/(1.0f/8.0f));
			
			timeShown += Time.deltaTime;

			if (timeShown >= showTime)
			{
				Hide();
			}
		}
	}

	/// <summary>
	/// The duration t sets showTime, so the same indicator can count down over any length of time.
	/// </summary>
	public void Show(float t)
	{
		timeShown = 0f;
		showTime = t;

		Renderer[] rs = GetComponentsInChildren<Renderer>();

		foreach (Renderer r in rs)
		{
			r.enabled = true;
		}

		foreach (ProgressBarInfo pb in progressBars)
		{
			pb.Scale(1.0f);
		}
	}

	public void Hide()
	{
		Renderer[] rs = GetComponentsInChildren<Renderer>();

		foreach (Renderer r in rs)
		{
			r.enabled = false;
		}

		// The parent health bar, if there is one, is told that this pickup indicator is gone.
		HealthBar hb = GetComponentInParent<HealthBar>();

		if (hb != null)
			hb.HidePickup(this);
	}
}
