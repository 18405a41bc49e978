// Stand-in for the Moments GIF recorder (on the game camera): keeps the last seconds of camera
// frames (blank: the engine has no renderer) and saves them as an animated GIF.
using System;
using System.Collections.Generic;
using System.IO;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Gif;
using SixLabors.ImageSharp.PixelFormats;
using UnityEngine;

namespace Moments
{
	public class Recorder : MonoBehaviour
	{
		public int m_Width = 320, m_Height = 568, m_FramePerSecond = 15;
		public int m_BufferSize = 3; // seconds kept
		public Action<int, string> OnFileSaved;
		readonly Queue<RenderTexture> frames = new Queue<RenderTexture>();
		bool recording;
		float elapsed;

		public void Record() => recording = true;
		public void Pause() => recording = false;
		public int GetFps() => m_FramePerSecond;
		public RenderTexture[] GetFrames() => frames.ToArray();

		void Update()
		{
			if (!recording || (elapsed += Time.deltaTime) < 1f / m_FramePerSecond) return;
			elapsed -= 1f / m_FramePerSecond;
			frames.Enqueue(new RenderTexture(m_Width, m_Height, 0));
			while (frames.Count > m_FramePerSecond * m_BufferSize) frames.Dequeue();
		}

		// Writes the kept frames (at least one) as a looping GIF, then reports its path.
		public void Save()
		{
			Directory.CreateDirectory(Application.persistentDataPath);
			string path = Path.Combine(Application.persistentDataPath, "clip_" + DateTime.Now.ToString("yyyyMMddHHmmssfff") + ".gif");
			using (var gif = new Image<Rgba32>(m_Width, m_Height))
			{
				gif.Metadata.GetGifMetadata().RepeatCount = 0;
				for (int i = 1; i < frames.Count; i++) gif.Frames.CreateFrame();
				foreach (var frame in gif.Frames) frame.Metadata.GetGifMetadata().FrameDelay = (int)MathF.Round(100f / m_FramePerSecond);
				gif.SaveAsGif(path);
			}
			Debug.Log("Recorder: saved " + path);
			OnFileSaved?.Invoke(Environment.CurrentManagedThreadId, path);
		}
	}
}
