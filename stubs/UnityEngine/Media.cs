// Stand-in for the game engine's sound and graphics: sources record what they play, clips and
// textures are blank placeholders, and nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public AudioClip(string name) { this.name = name; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1, volume = 1;
		public bool isPlaying { get; private set; }

		bool Audible => enabled && gameObject.activeInHierarchy;

		public void Play()
		{
			isPlaying = Audible;
			if (isPlaying)
				Host.Sounds.Add(clip ? clip.name : name);
		}

		public void Stop() { isPlaying = false; }

		/// <summary>
		/// volumeScale is ignored here; Unity scales the clip's loudness by it.
		/// </summary>
		public void PlayOneShot(AudioClip clip, float volumeScale = 1)
		{
			if (Audible && clip)
				Host.Sounds.Add(clip.name);
		}
	}

	public class Material
	{
		readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Material() { color = Color.white; }
		public Material(Material source) { colors = new Dictionary<string, Color>(source.colors); }
		public Color color { get => colors["_Color"]; set => colors["_Color"] = value; }
		public void SetColor(string name, Color value) { colors[name] = value; }
	}

	public class Renderer : Component
	{
		public Material material = new Material();
	}

	public class Camera : Behaviour { }

	public enum LightShadows { None, Hard, Soft }

	public class Light : Behaviour
	{
		public LightShadows shadows;
	}

	public enum ShadowResolution { Low, Medium, High, VeryHigh }

	public static class QualitySettings
	{
		public static int antiAliasing;
		public static ShadowResolution shadowResolution;
		public static float shadowDistance;
	}

	public class Texture2D : Object
	{
		readonly int width, height;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		/// <summary>A real PNG of the texture's pixels, which are blank white.</summary>
		public byte[] EncodeToPNG()
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			Chunk(png, "IHDR", BigEndian(width, height, 0x08060000, 0), 13);
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
				for (int y = 0; y < height; y++)
				{
					z.WriteByte(0);
					for (int i = 0; i < width * 4; i++)
						z.WriteByte(255);
				}
			Chunk(png, "IDAT", raw.ToArray(), (int)raw.Length);
			Chunk(png, "IEND", new byte[0], 0);
			return png.ToArray();
		}

		static byte[] BigEndian(params int[] values)
		{
			byte[] b = new byte[values.Length * 4];
			for (int i = 0; i < b.Length; i++)
				b[i] = (byte)(values[i / 4] >> (24 - i % 4 * 8));
			return b;
		}

		static void Chunk(Stream s, string type, byte[] data, int length)
		{
			byte[] body = new byte[4 + length];
			for (int i = 0; i < 4; i++)
				body[i] = (byte)type[i];
			Array.Copy(data, 0, body, 4, length);
			uint crc = 0xFFFFFFFF;
			foreach (byte b in body)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
					crc = (crc >> 1) ^ (0xEDB88320 & (uint)-(int)(crc & 1));
			}
			s.Write(BigEndian(length));
			s.Write(body);
			s.Write(BigEndian((int)~crc));
		}
	}
}
