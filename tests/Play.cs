using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// A fresh start of the game from the host, as a player would have it: its own data folder, the
/// ad server's address (by default a closed port), the output captured. Nothing runs until a step.
/// </summary>
public class Play
{
	public readonly Host Host;
	public readonly string Prefs;
	StringWriter m_out = new StringWriter();

	public Play(string prefs = null, bool fromScene = false, bool paced = false, string proxy = "http://127.0.0.1:9")
	{
		Prefs = prefs ?? Directory.CreateTempSubdirectory().FullName;
		Environment.SetEnvironmentVariable("PLAYERPREFS_DIR", Prefs);
		Environment.SetEnvironmentVariable("http_proxy", proxy);
		Reset(typeof(PreviewLabs.PlayerPrefs), "s_values", null);
		Reset(typeof(TGAds), "m_ads", null);
		Reset(typeof(TGFacebook), "isFBInit", false);
		Reset(typeof(Facebook.FB), "<IsLoggedIn>k__BackingField", false);
		Engine.QuitRequested = false;
		Console.SetOut(m_out);
		Host = new Host(fromScene, paced);
	}

	static void Reset(Type type, string field, object value)
	{
		type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, value);
	}

	public string Output { get { return m_out.ToString(); } }
	public static List<TGApp> Apps { get { return TGAds.SharedTGAds().m_apps.Cast<TGApp>().ToList(); } }

	public GameObject Find(string name)
	{
		return Engine.Active().FindLast(o => o.name == name);
	}

	public string Text(string name)
	{
		return Find(name).GetComponent<TextMesh>().text;
	}

	public string Texture(string name)
	{
		Texture2D texture = Find(name).renderer.sharedMaterial.mainTexture;
		return texture ? texture.name : null;
	}

	public static int Pref(string key)
	{
		return PreviewLabs.PlayerPrefs.GetInt(key, -1);
	}

	public static void SetStars(params int[] starsByLevel)
	{
		for (int i = 0; i < starsByLevel.Length; ++i)
			PreviewLabs.PlayerPrefs.SetInt("Stars_4Level" + (i + 1), starsByLevel[i]);
	}

	public void Tap(params string[] names)
	{
		foreach (string name in names)
			Assert.True(Host.Tap(name), name);
	}

	public void Wait(float seconds)
	{
		Host.Wait(seconds);
	}

	public void Key(KeyCode key)
	{
		Host.Key(key);
	}

	public void ToLevelSelection()
	{
		Tap("PlayButton");
		Wait(0.7f);
		Assert.Equal("LevelSelection", Engine.SceneName);
	}

	/// <summary>
	/// From the menu into the level on its button, past the help screen, until the colours are dealt.
	/// </summary>
	public GameController StartLevel(string button)
	{
		ToLevelSelection();
		Tap(button);
		Wait(0.3f);
		Assert.Equal("GamePlay", Engine.SceneName);
		Key(KeyCode.Escape);
		Wait(3.1f);
		return GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
	}

	public List<GameObject> Cubes()
	{
		return Engine.Active().FindAll(o => o.tag == "Box");
	}

	/// <summary>
	/// Taps the cubes in pairs of one colour until none is left.
	/// </summary>
	public void ClearLevel()
	{
		foreach (IGrouping<string, GameObject> colour in Cubes().GroupBy(c => c.renderer.sharedMaterial.name))
		{
			List<GameObject> cubes = colour.ToList();
			for (int i = 0; i + 1 < cubes.Count; i += 2)
				Tap(cubes[i].name, cubes[i + 1].name);
		}
	}

	/// <summary>
	/// The ad server's stand-in on a free loopback port, for the test's lifetime.
	/// </summary>
	public static Process StartAdServer(out string proxy)
	{
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		string script = Path.Combine(AppContext.BaseDirectory, "../../../../stubs/adserver/adserver.py");
		Process server = Process.Start(new ProcessStartInfo("python3", script + " " + port) { UseShellExecute = false });
		for (int i = 0; i < 100; ++i)
		{
			try
			{
				new TcpClient("127.0.0.1", port).Dispose();
				break;
			}
			catch (SocketException)
			{
				System.Threading.Thread.Sleep(50);
			}
		}
		proxy = "http://127.0.0.1:" + port;
		return server;
	}
}
