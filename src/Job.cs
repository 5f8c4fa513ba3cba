using UnityEngine;
using System.Collections;

/// <summary>
/// Runs a routine as a coroutine on one persistent runner object, so it outlives the object that
/// made it. Kill stops it at its next step.
/// </summary>
public class Job
{
	public class Runner : MonoBehaviour
	{
	}

	private static Runner runner;

	private IEnumerator routine;
	private bool running;

	public Job(IEnumerator routine, bool start)
	{
		this.routine = routine;
		if (start)
		{
			if (runner == null)
			{
				GameObject go = new GameObject("JobRunner");
				Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<Runner>();
			}
			running = true;
			runner.StartCoroutine(Run());
		}
	}

	public void Kill()
	{
		running = false;
	}

	private IEnumerator Run()
	{
		while (running && routine.MoveNext())
		{
			yield return routine.Current;
		}
		running = false;
	}
}
