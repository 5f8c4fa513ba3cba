// Stands in for the engine's rendering records (Renderer, MeshRenderer, LineRenderer, TrailRenderer, Material,
// Texture, Texture2D, RenderTexture, Camera, Canvas, ParticleSystem). Nothing is drawn: no art exists, so no pixels are kept.
namespace UnityEngine
{
	public class Material : Object
	{
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset;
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
					material = sharedMaterial != null ? Instantiate(sharedMaterial) : new Material();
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
		ARGB32 = 5
	}

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;

		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		/// <summary>
		/// The format and mip chain arguments are dropped here, while Unity's texture keeps them in
		/// its format and mipmapCount.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
		{
		}

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
		{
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
			width = w;
			height = h;
			return ok;
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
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

		public void Render()
		{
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

		public bool isPlaying
		{
			get { return playing; }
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
		}

		/// <summary>
		/// Makes no particles, while Unity spawns count particles at once.
		/// </summary>
		public void Emit(int count)
		{
		}
	}
}
