// Stands in for the engine's web request (UnityEngine.WWW: a real HTTP GET a coroutine can wait on), analytics
// (UnityEngine.Analytics: events go to the engine log), ICanvasRaycastFilter and the UnityEngine.SocialPlatforms namespace.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		private byte[] data = new byte[0];
		private string failure;
		private volatile bool done;

		public WWW(string url)
		{
			Fetch(url);
		}

		private async void Fetch(string url)
		{
			try
			{
				using (HttpResponseMessage response = await client.GetAsync(url))
				{
					data = await response.Content.ReadAsByteArrayAsync();
					if (!response.IsSuccessStatusCode)
					{
						failure = (int)response.StatusCode + " " + response.ReasonPhrase;
					}
				}
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
			done = true;
		}

		public override bool keepWaiting
		{
			get { return !done; }
		}

		/// <summary>
		/// Null while fetching and after a successful fetch.
		/// </summary>
		public string error
		{
			get { return done ? failure : null; }
		}

		public string text
		{
			get { return done ? System.Text.Encoding.UTF8.GetString(data) : ""; }
		}

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(done ? data : new byte[0]);
				return t;
			}
		}

		/// <summary>
		/// Form-encodes the text (space becomes '+').
		/// </summary>
		public static string EscapeURL(string s)
		{
			return System.Web.HttpUtility.UrlEncode(s);
		}
	}

	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}
}

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static void CustomEvent(string customEventName, IDictionary<string, object> eventData)
		{
			List<string> parts = new List<string>();
			foreach (KeyValuePair<string, object> p in eventData)
			{
				parts.Add(p.Key + "=" + p.Value);
			}
			Debug.Log("Analytics event " + customEventName + " {" + string.Join(", ", parts) + "}");
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
}
