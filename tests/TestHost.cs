using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Starts the game as the host does, with a settings file of its own, and taps through the scene.
/// Web requests go through a proxy on a loopback port (HTTP_PROXY), so no test leaves the machine;
/// nothing answers there unless a test starts a <see cref="WebServer"/>.
/// </summary>
public static class TestHost
{
	public static readonly string Prefs = Path.Combine(Path.GetTempPath(), "playerprefs-" + Guid.NewGuid().ToString("N") + ".txt");
	public static int WebPort;

	[ModuleInitializer]
	internal static void Init()
	{
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		WebPort = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		foreach (string v in new[] { "http_proxy", "HTTP_PROXY" })
			Environment.SetEnvironmentVariable(v, "http://127.0.0.1:" + WebPort);
		foreach (string v in new[] { "no_proxy", "NO_PROXY" })
			Environment.SetEnvironmentVariable(v, null);
	}

	/// <summary>
	/// A launch of the app: a new install (fresh) or a relaunch that keeps the saved settings. The
	/// engine, the network and the statics a new process starts over are reset.
	/// </summary>
	public static void Launch(bool fresh = true)
	{
		Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Prefs);
		if (fresh)
			File.Delete(Prefs);
		Host.Reset();
		PhotonServer.Reset();
		AudioListener.volume = 1f;
		MenusManager.lastMenu = MenuType.COUNT;
		TutorialManager.hasDoneTutorial = TutorialManager.inTutorial = false;
		InviteManager.gameHasLoaded = ShareButton.isSharing = false;
		Scenes.RegisterAll();
		Host.LoadScene(Scenes.First);
		Host.Frames(3);
	}

	/// <summary>An object of the loaded scenes by name, shown or hidden.</summary>
	public static GameObject Find(string name)
	{
		foreach (Transform root in UnityEngine.Object.FindObjectsOfType<Transform>())
			if (root.parent == null)
				foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
					if (t.name == name)
						return t.gameObject;
		throw new Xunit.Sdk.XunitException("No object " + name);
	}

	/// <summary>A tap on a shown button: it calls what the button is wired to.</summary>
	public static void Click(string name)
	{
		Button button = Find(name).GetComponent<Button>();
		Assert.True(button.IsInteractable(), name + " is not shown");
		button.onClick.Invoke();
		Host.Frame();
	}

	/// <summary>Runs frames until the condition holds, for at most the given game seconds.</summary>
	public static bool Until(Func<bool> done, float seconds)
	{
		for (float t = 0f; !done(); t += Host.DeltaTime)
		{
			if (t > seconds)
				return false;
			Host.Frame();
		}
		return true;
	}

	/// <summary>Runs frames until the condition holds or the real time is up (web replies take real time).</summary>
	public static bool RunUntil(Func<bool> done, float seconds)
	{
		DateTime end = DateTime.Now.AddSeconds(seconds);
		while (!done())
		{
			if (DateTime.Now > end)
				return false;
			Host.Frame();
			Thread.Sleep(2);
		}
		return true;
	}

	/// <summary>
	/// Lifts the fingers a test left on the screen and lets go of the keys: the sticks' shared state
	/// goes back to rest before the next launch.
	/// </summary>
	public static void LiftFingers()
	{
		Input.SetTouches(Array.ConvertAll(Input.touches, t => new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Ended }));
		Host.Frame();
		Input.ResetInputAxes();
	}

	/// <summary>Engine-caught exceptions fail the test.</summary>
	public static void AssertNoExceptions()
	{
		Assert.DoesNotContain(Host.Log, line => line.Contains("Exception:"));
	}
}

/// <summary>The web as seen through the proxy port: answers one path with a text, anything else with 404.</summary>
public sealed class WebServer : IDisposable
{
	private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, TestHost.WebPort);
	public int Served;

	public WebServer(string path, string text)
	{
		listener.Start();
		new Thread(() => Serve(path, text)) { IsBackground = true }.Start();
	}

	private void Serve(string path, string text)
	{
		try
		{
			while (true)
				using (TcpClient client = listener.AcceptTcpClient())
				using (NetworkStream stream = client.GetStream())
				{
					StreamReader reader = new StreamReader(stream);
					bool hit = reader.ReadLine().Split(' ')[1].EndsWith(path);
					while (!string.IsNullOrEmpty(reader.ReadLine()))
					{
					}
					byte[] body = Encoding.UTF8.GetBytes(hit ? text : "");
					byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + (hit ? "200 OK" : "404 Not Found") + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
					stream.Write(head, 0, head.Length);
					stream.Write(body, 0, body.Length);
					if (hit)
						Interlocked.Increment(ref Served);
				}
		}
		catch (SocketException)
		{
		}
		catch (ObjectDisposedException)
		{
		}
	}

	public void Dispose()
	{
		listener.Stop();
	}
}
