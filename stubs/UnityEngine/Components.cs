// Stand-in for the Unity engine (not Unity's code): rendering, sound, camera, physics, input and the
// player's services, as far as the game calls them. Art and sound are blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class Texture2D : Object
	{
		/// <summary>
		/// The width and height are ignored and no pixels are kept, while Unity makes a texture of
		/// that size.
		/// </summary>
		public Texture2D(int width, int height)
		{
		}
	}

	public class Material : Object
	{
		public Texture2D mainTexture;

		public Material(string name)
		{
			this.name = name;
		}

		public Material(Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
		}
	}

	public class Renderer : Component
	{
		public Material sharedMaterial;
		bool m_instanced;

		/// <summary>
		/// As in Unity, reading it the first time gives this renderer its own copy.
		/// </summary>
		public Material material
		{
			get
			{
				if (!m_instanced && sharedMaterial != null)
					sharedMaterial = new Material(sharedMaterial);
				m_instanced = true;
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				m_instanced = true;
			}
		}

		/// <summary>
		/// The box of a unit cube, turned and scaled with the object.
		/// </summary>
		public Bounds bounds
		{
			get
			{
				Quaternion q = transform.rotation;
				Vector3 h = transform.lossyScale / 2;
				Vector3 a = q * new Vector3(h.x, 0, 0), b = q * new Vector3(0, h.y, 0), c = q * new Vector3(0, 0, h.z);
				return new Bounds { center = transform.position, extents = new Vector3(
					Math.Abs(a.x) + Math.Abs(b.x) + Math.Abs(c.x), Math.Abs(a.y) + Math.Abs(b.y) + Math.Abs(c.y), Math.Abs(a.z) + Math.Abs(b.z) + Math.Abs(c.z)) };
			}
		}
	}

	public class TextMesh : Component
	{
		public string text = string.Empty;
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Component
	{
		public bool isPlaying;

		public void Play()
		{
			// isPlaying stays true until Stop is called, while in Unity it turns false once the
			// clip ends.
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}

		/// <summary>
		/// This stub plays nothing, while Unity plays the clip at that point.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position)
		{
		}
	}

	public class Animation : Component
	{
		public bool played;

		public bool Play()
		{
			played = true;
			return true;
		}
	}

	public class Light : Component
	{
	}

	/// <summary>
	/// A unit cube, turned and scaled with the object.
	/// </summary>
	public class BoxCollider : Component
	{
	}

	public static class Screen
	{
		/// <summary>
		/// These sizes are fixed and writable here, while Unity reports the real screen's size and
		/// allows no assignment.
		/// </summary>
		public static int width = 800;
		public static int height = 480;
	}

	public class Camera : Component
	{
		public float fieldOfView = 60;

		public static Camera main
		{
			get
			{
				GameObject obj = GameObject.FindGameObjectWithTag("MainCamera");
				return obj == null ? null : obj.GetComponent<Camera>();
			}
		}

		float TanHalfFov { get { return MathF.Tan(fieldOfView * MathF.PI / 360); } }
		float Aspect { get { return (float)Screen.width / Screen.height; } }

		public Ray ScreenPointToRay(Vector3 position)
		{
			Vector3 local = new Vector3((position.x / Screen.width * 2 - 1) * TanHalfFov * Aspect, (position.y / Screen.height * 2 - 1) * TanHalfFov, 1);
			return new Ray(transform.position, transform.rotation * local);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3((local.x / local.z / (TanHalfFov * Aspect) + 1) / 2 * Screen.width, (local.y / local.z / TanHalfFov + 1) / 2 * Screen.height, local.z);
		}
	}

	public static class Physics
	{
		/// <summary>
		/// The nearest active box collider along the ray, within the distance.
		/// </summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			float nearest = distance;
			foreach (GameObject obj in Engine.Active())
			{
				if (obj.GetComponent<BoxCollider>() == null)
					continue;
				Quaternion inverse = Quaternion.Inverse(obj.transform.rotation);
				Vector3 o = inverse * (ray.origin - obj.transform.position);
				Vector3 d = inverse * ray.direction;
				Vector3 h = obj.transform.lossyScale / 2;
				float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z) };
				float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
				for (int i = 0; i < 3 && tMin <= tMax; ++i)
				{
					if (Math.Abs(ds[i]) < 1e-9f)
					{
						if (Math.Abs(os[i]) > hs[i])
							tMax = float.NegativeInfinity;
						continue;
					}
					float t1 = (-hs[i] - os[i]) / ds[i], t2 = (hs[i] - os[i]) / ds[i];
					tMin = Math.Max(tMin, Math.Min(t1, t2));
					tMax = Math.Min(tMax, Math.Max(t1, t2));
				}
				// When the ray starts inside the box, tMin is negative, so the hit is at the far
				// face (tMax). Unity's raycast misses a collider that holds its origin.
				float t = tMin >= 0 ? tMin : tMax;
				if (tMin <= tMax && t >= 0 && t <= nearest)
				{
					nearest = t;
					hitInfo = new RaycastHit { transform = obj.transform, point = ray.origin + ray.direction * t, distance = t };
				}
			}
			return hitInfo.transform != null;
		}
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public enum KeyCode { Escape = 27, Menu = 319 }

	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11, WP8Player = 20 }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	/// <summary>
	/// The phone's input for the current frame; the host sets it before each step. No mouse.
	/// </summary>
	public static class Input
	{
		public static List<Touch> touches = new List<Touch>();
		public static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

		public static int touchCount { get { return touches.Count; } }
		public static Vector3 mousePosition { get { return Vector3.zero; } }

		public static Touch GetTouch(int index)
		{
			return touches[index];
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return keysDown.Contains(key);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return false;
		}

		public static bool GetMouseButtonUp(int button)
		{
			return false;
		}
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message);
		}

		public static void LogError(object message)
		{
			Console.WriteLine("Error: " + message);
		}
	}

	public static class Application
	{
		/// <summary>
		/// This is always Android here, while Unity reports the platform it runs on.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static void LoadLevel(string name)
		{
			Engine.RequestScene(name);
		}

		public static void Quit()
		{
			Console.WriteLine("Application quit");
			Engine.QuitRequested = true;
		}

		public static void OpenURL(string url)
		{
			Console.WriteLine("Open URL: " + url);
		}
	}

	public class TextAsset : Object
	{
		public string text;
	}

	public static class Resources
	{
		/// <summary>
		/// Reads Resources/&lt;path&gt;.txt beside the build; null when there is none.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			// The type is ignored and only text files load, while Unity loads any asset type.
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
			return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } : null;
		}
	}

	/// <summary>
	/// A real HTTP GET, through the proxy that http_proxy names when it is set.
	/// </summary>
	public class WWW
	{
		Task<byte[]> m_task;
		string m_url;

		public WWW(string url)
		{
			m_url = url;
			HttpClientHandler handler = new HttpClientHandler();
			string proxy = Environment.GetEnvironmentVariable("http_proxy");
			if (!string.IsNullOrEmpty(proxy))
				handler.Proxy = new WebProxy(proxy);
			m_task = new HttpClient(handler).GetByteArrayAsync(url);
		}

		public bool isDone { get { return m_task.IsCompleted; } }
		public string error { get { return m_task.IsFaulted ? m_task.Exception.GetBaseException().Message : null; } }
		public string text { get { return m_task.IsCompletedSuccessfully ? System.Text.Encoding.UTF8.GetString(m_task.Result) : string.Empty; } }

		/// <summary>
		/// The image when a PNG came, else null. As in Unity, asking before the download is done throws.
		/// </summary>
		public Texture2D texture
		{
			get
			{
				if (!m_task.IsCompleted)
					throw new InvalidOperationException("WWW is not ready downloading yet");
				byte[] png = { 0x89, (byte)'P', (byte)'N', (byte)'G' };
				if (!m_task.IsCompletedSuccessfully || m_task.Result.Length < 4 || !m_task.Result.AsSpan(0, 4).SequenceEqual(png))
					return null;
				return new Texture2D(1, 1) { name = Path.GetFileName(new Uri(m_url).AbsolutePath) };
			}
		}
	}
}
