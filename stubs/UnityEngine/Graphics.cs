// Stand-in for the Unity engine: math types, textures, sprites, renderers, camera, 2D physics and the animator.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static readonly Vector3 zero = new Vector3 (0, 0, 0);
		public static readonly Vector3 one = new Vector3 (1, 1, 1);
		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public override string ToString () { return string.Format ("({0:F2}, {1:F2}, {2:F2})", x, y, z); }
	}

	public struct Vector2
	{
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
		public static readonly Vector2 zero = new Vector2 (0, 0);
		public static implicit operator Vector2 (Vector3 v) { return new Vector2 (v.x, v.y); }
	}

	public struct Quaternion
	{
		public static readonly Quaternion identity = new Quaternion ();
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect (float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public struct Ray
	{
		public Vector3 origin, direction;
	}

	public enum TextureFormat { RGB24 }

	public class Texture : Object
	{
		public int width, height;
	}

	// Holds no pixels: it is drawn blank, so a PNG of it is blank too.
	public class Texture2D : Texture
	{
		public Texture2D (int width, int height) { this.width = width; this.height = height; }
		public Texture2D (int width, int height, TextureFormat format, bool mipmap) : this (width, height) { }

		// The renderer is not rebuilt: there are no pixels to read.
		public void ReadPixels (Rect source, int destX, int destY) { }
		public void Apply () { }

		// A blank PNG: 8-bit RGB, every scanline filter 0 and black pixels.
		public byte[] EncodeToPNG ()
		{
			MemoryStream pixels = new MemoryStream ();
			using (ZLibStream z = new ZLibStream (pixels, CompressionLevel.Optimal, true))
				z.Write (new byte[(width * 3 + 1) * height]);
			MemoryStream png = new MemoryStream ();
			png.Write (new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			byte[] header = BigEndian (width).Concat (BigEndian (height)).Concat (new byte[] { 8, 2, 0, 0, 0 }).ToArray ();
			Chunk (png, "IHDR", header);
			Chunk (png, "IDAT", pixels.ToArray ());
			Chunk (png, "IEND", new byte[0]);
			return png.ToArray ();
		}

		// The size from a PNG's header; anything else gives Unity's 8x8 error texture.
		public static Texture2D FromPng (byte[] data)
		{
			if (data == null || data.Length < 24 || data [1] != 'P' || data [2] != 'N' || data [3] != 'G')
				return new Texture2D (8, 8);
			return new Texture2D (data [16] << 24 | data [17] << 16 | data [18] << 8 | data [19], data [20] << 24 | data [21] << 16 | data [22] << 8 | data [23]);
		}

		static byte[] BigEndian (int v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

		static void Chunk (Stream png, string type, byte[] data)
		{
			byte[] body = type.Select (c => (byte)c).Concat (data).ToArray ();
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body) {
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			png.Write (BigEndian (data.Length));
			png.Write (body);
			png.Write (BigEndian ((int)~crc));
		}
	}

	public class Sprite : Object
	{
		public Texture2D texture;
		public Rect rect;
		public static Sprite Create (Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect }; }
	}

	public class Material
	{
		public Color color = new Color (1, 1, 1, 1);
	}

	public class Renderer : Component
	{
		public Material material = new Material ();
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	// An orthographic camera whose view is orthographicSize world units high, centred on its position.
	public class Camera : Behaviour
	{
		public float orthographicSize = 5;
		public Rect pixelRect;

		public static Camera main { get { return Object.FindObjectOfType<Camera> (); } }

		public Ray ScreenPointToRay (Vector3 screen)
		{
			float unitsPerPixel = 2 * orthographicSize / Screen.height;
			Vector3 world = transform.position + new Vector3 ((screen.x - Screen.width / 2f) * unitsPerPixel, (screen.y - Screen.height / 2f) * unitsPerPixel, 0);
			return new Ray { origin = world, direction = new Vector3 (0, 0, 1) };
		}
	}

	public class Collider2D : Behaviour
	{
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2 (1, 1);
	}

	public struct RaycastHit2D
	{
		public Collider2D collider;
	}

	public static class Physics2D
	{
		// Only the point test at the origin: every active box whose bounds hold that point.
		public static RaycastHit2D[] RaycastAll (Vector2 origin, Vector2 direction)
		{
			return Host.ActiveObjects ().Select (g => g.GetComponent<BoxCollider2D> ()).Where (b => b != null && Holds (b, origin))
				.Select (b => new RaycastHit2D { collider = b }).ToArray ();
		}

		static bool Holds (BoxCollider2D box, Vector2 point)
		{
			Vector3 centre = box.transform.position;
			return Math.Abs (point.x - centre.x) <= box.size.x / 2 && Math.Abs (point.y - centre.y) <= box.size.y / 2;
		}
	}

	// Records the state it was told to play, the triggers it was given and how often it was rebound.
	public class Animator : Behaviour
	{
		public string state;
		public int rebindCount;
		public readonly List<string> triggers = new List<string> ();

		public void Play (string stateName) { state = stateName; }
		public void CrossFade (string stateName, float transitionDuration) { state = stateName; }
		public void SetTrigger (string trigger) { triggers.Add (trigger); }
		public void Rebind () { rebindCount++; state = null; }
	}
}
