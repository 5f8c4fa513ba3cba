// Stands in for the engine's rendering records (Renderer, MeshRenderer, LineRenderer, TrailRenderer, Material, Shader,
// Texture, Texture2D, RenderTexture, Camera, Canvas, ParticleSystem). Nothing is drawn: no art exists.
namespace UnityEngine
{
	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			Shader s = new Shader();
			s.name = name;
			return s;
		}
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;

		public Material(Shader shader)
		{
			this.shader = shader;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			color = source.color;
			mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material sharedMaterial;
		[System.NonSerialized] private bool ownMaterial;

		/// <summary>
		/// This renderer's own copy of its material, made on first use.
		/// </summary>
		public Material material
		{
			get
			{
				if (!ownMaterial)
				{
					Material m = sharedMaterial != null ? new Material(sharedMaterial) : new Material((Shader)null);
					m.name += " (Instance)";
					material = m;
				}
				return sharedMaterial;
			}
			set
			{
				sharedMaterial = value;
				ownMaterial = true;
			}
		}

		/// <summary>
		/// Every mesh is taken as the unit cube around the object's position.
		/// </summary>
		public Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				return new Bounds(transform.position, new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)));
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class TrailRenderer : Renderer
	{
	}

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[0];

		public int positionCount
		{
			get { return positions.Length; }
			set { System.Array.Resize(ref positions, value); }
		}

		public void SetVertexCount(int count)
		{
			positionCount = count;
		}

		public void SetPosition(int index, Vector3 position)
		{
			positions[index] = position;
		}

		public Vector3 GetPosition(int index)
		{
			return positions[index];
		}
	}

	public enum TextureFormat
	{
		ARGB32 = 5,
		RGBA32 = 4,
		RGB24 = 3
	}

	public class Texture : Object
	{
		public int width;
		public int height;
		protected Color[] pixels = new Color[0];

		protected void Allocate(int w, int h)
		{
			width = w;
			height = h;
			pixels = new Color[w * h];
		}

		public Color GetPixel(int x, int y)
		{
			return x >= 0 && y >= 0 && x < width && y < height ? pixels[y * width + x] : Color.clear;
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;

		public RenderTexture(int width, int height, int depth)
		{
			Allocate(width, height);
		}

		internal void Fill(Color c)
		{
			for (int i = 0; i < pixels.Length; i++)
			{
				pixels[i] = c;
			}
		}
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			Allocate(width, height);
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
		{
		}

		/// <summary>
		/// Copies the source rectangle of the active render texture to (destX, destY).
		/// </summary>
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
		{
			RenderTexture rt = RenderTexture.active;
			if (rt == null)
			{
				return;
			}
			for (int y = 0; y < (int)source.height; y++)
			{
				for (int x = 0; x < (int)source.width; x++)
				{
					if (destX + x < width && destY + y < height)
					{
						pixels[(destY + y) * width + destX + x] = rt.GetPixel((int)source.x + x, (int)source.y + y);
					}
				}
			}
		}

		public void Apply()
		{
		}

		/// <summary>
		/// Takes the size from PNG or JPEG data (pixels are not decoded); other data gives the engine's 8x8 stand-in.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			int w = 8, h = 8;
			bool ok = false;
			if (data.Length > 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
				ok = true;
			}
			for (int i = 2; !ok && data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8 && i + 8 < data.Length; i += 2 + ((data[i + 2] << 8) | data[i + 3]))
			{
				if (data[i] == 0xFF && data[i + 1] >= 0xC0 && data[i + 1] <= 0xC2)
				{
					h = (data[i + 5] << 8) | data[i + 6];
					w = (data[i + 7] << 8) | data[i + 8];
					ok = true;
				}
			}
			Allocate(w, h);
			return ok;
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public Color backgroundColor = Color.black;
		public RenderTexture targetTexture;

		/// <summary>
		/// The first enabled camera tagged MainCamera.
		/// </summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in (Camera[])FindObjectsOfType(typeof(Camera)))
				{
					if (c.enabled && c.gameObject.tag == "MainCamera")
					{
						return c;
					}
				}
				return null;
			}
		}

		public int pixelWidth
		{
			get { return targetTexture != null ? targetTexture.width : Screen.width; }
		}

		public int pixelHeight
		{
			get { return targetTexture != null ? targetTexture.height : Screen.height; }
		}

		/// <summary>
		/// No art is drawn, so the target holds the background colour.
		/// </summary>
		public void Render()
		{
			if (targetTexture != null)
			{
				targetTexture.Fill(backgroundColor);
			}
		}

		// Half the view's height at distance z.
		private float HalfHeight(float z)
		{
			return orthographic ? orthographicSize : z * (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			float h = HalfHeight(position.z), aspect = (float)pixelWidth / pixelHeight;
			Vector3 local = new Vector3((position.x / pixelWidth * 2f - 1f) * h * aspect, (position.y / pixelHeight * 2f - 1f) * h, position.z);
			return transform.position + transform.rotation * local;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = HalfHeight(local.z), aspect = (float)pixelWidth / pixelHeight;
			return new Vector3((local.x / (h * aspect) + 1f) * 0.5f, (local.y / h + 1f) * 0.5f, local.z);
		}
	}

	public class Canvas : Behaviour
	{
		public Camera worldCamera;

		public Rect pixelRect
		{
			get { return new Rect(0, 0, Screen.width, Screen.height); }
		}
	}

	public class ParticleSystem : Component
	{
		[System.NonSerialized] private bool playing;
		[System.NonSerialized] private int count;

		public bool isPlaying
		{
			get { return playing; }
		}

		public int particleCount
		{
			get { return count; }
		}

		public void Play()
		{
			playing = true;
		}

		public void Stop()
		{
			playing = false;
		}

		public void Clear()
		{
			count = 0;
		}

		public void Emit(int count)
		{
			this.count += count;
		}
	}
}
