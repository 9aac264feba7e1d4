using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;
using UnityEngine;

/// <summary>
/// Unity's part around the game: registers the scenes, steps the frames with a fixed deltaTime
/// (paced to real time when asked) and turns commands into touches and keys.
/// </summary>
public class Host
{
	bool m_paced;
	long m_frames;
	Stopwatch m_clock = Stopwatch.StartNew();

	public Host(bool fromScene, bool paced)
	{
		m_paced = paced;
		Scenes.Register(fromScene);
		Engine.LoadScene("Menu");
	}

	public void Step()
	{
		Engine.Step();
		Input.touches.Clear();
		Input.keysDown.Clear();
		long due = (long)(++m_frames * Time.deltaTime * 1000);
		if (m_paced && due > m_clock.ElapsedMilliseconds)
			Thread.Sleep((int)(due - m_clock.ElapsedMilliseconds));
	}

	public void Run(string line)
	{
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return;
		switch (words[0] + "/" + words.Length)
		{
		case "tap/2":
			Tap(words[1]);
			break;
		case "drag/4":
			Drag(Number(words[1]), Number(words[2]), Number(words[3]));
			break;
		case "key/2":
			Key((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
			break;
		case "wait/2":
			Wait(Number(words[1]));
			break;
		case "look/1":
			Console.Write(Look());
			break;
		case "export/1":
			Console.WriteLine(GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>().GetAsString());
			break;
		default:
			Console.WriteLine("Commands: tap NAME | drag X Y DX | key Escape|Menu | wait SECONDS | look | export");
			break;
		}
	}

	static float Number(string word)
	{
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// A touch on the active object of that name (the newest), where it shows, ended next frame.
	/// </summary>
	public bool Tap(string name)
	{
		GameObject obj = Engine.Active().FindLast(o => o.name == name);
		if (obj == null)
		{
			Console.WriteLine("No active object " + name);
			return false;
		}
		Vector3 point = Camera.main.WorldToScreenPoint(obj.transform.position);
		Touch(point, TouchPhase.Began);
		Touch(point, TouchPhase.Ended);
		return true;
	}

	public void Drag(float x, float y, float dx)
	{
		Touch(new Vector3(x, y, 0), TouchPhase.Began);
		for (int i = 1; i <= 5; ++i)
			Touch(new Vector3(x + dx * i / 5, y, 0), TouchPhase.Moved);
		Touch(new Vector3(x + dx, y, 0), TouchPhase.Ended);
	}

	void Touch(Vector3 point, TouchPhase phase)
	{
		Input.touches.Add(new Touch { position = new Vector2(point.x, point.y), phase = phase });
		Step();
	}

	public void Key(KeyCode key)
	{
		Input.keysDown.Add(key);
		Step();
	}

	public void Wait(float seconds)
	{
		for (int i = 0; i < (int)Math.Round(seconds / Time.deltaTime); ++i)
			Step();
	}

	/// <summary>
	/// The scene, then each active object with what shows of it.
	/// </summary>
	public static string Look()
	{
		StringBuilder text = new StringBuilder("Scene: " + Engine.SceneName + "\n");
		foreach (GameObject obj in Engine.Active())
		{
			StringBuilder line = new StringBuilder();
			for (Transform t = obj.transform.parent; t != null; t = t.parent)
				line.Append("  ");
			line.Append(obj.name);
			if (obj.GetComponent<Camera>() != null)
				line.Append(" at " + obj.transform.position);
			TextMesh textMesh = obj.GetComponent<TextMesh>();
			if (textMesh != null)
				line.Append(" text \"" + textMesh.text.Replace("\n", " ") + "\"");
			Renderer renderer = obj.GetComponent<Renderer>();
			if (renderer != null && renderer.sharedMaterial != null)
				line.Append(" material " + renderer.sharedMaterial.name + (renderer.sharedMaterial.mainTexture ? " texture " + renderer.sharedMaterial.mainTexture.name : string.Empty));
			RatingButtonState button = obj.GetComponent<RatingButtonState>();
			if (button != null)
				line.Append(button.m_isToggle ? " toggle button state " + button.m_state : " button");
			if (obj.animation != null && obj.animation.played)
				line.Append(" animation played");
			if (obj.audio != null)
				line.Append(obj.audio.isPlaying ? " music playing" : " music stopped");
			text.Append(line).Append('\n');
		}
		return text.ToString();
	}
}
