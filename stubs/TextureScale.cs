// Stand-in for the TextureScale helper script: bilinear resize of a Texture2D's pixels in place.
using UnityEngine;

public class TextureScale
{
	public static void Bilinear(Texture2D tex, int newWidth, int newHeight)
	{
		int w = tex.width, h = tex.height;
		Color[] src = tex.GetPixels(), dst = new Color[newWidth * newHeight];
		float fx = (w - 1f) / Mathf.Max(1, newWidth - 1), fy = (h - 1f) / Mathf.Max(1, newHeight - 1);
		for (int y = 0; y < newHeight; y++)
		{
			float sy = y * fy;
			int y0 = (int)sy, y1 = Mathf.Min(y0 + 1, h - 1);
			for (int x = 0; x < newWidth; x++)
			{
				float sx = x * fx;
				int x0 = (int)sx, x1 = Mathf.Min(x0 + 1, w - 1);
				Color top = Color.Lerp(src[y1 * w + x0], src[y1 * w + x1], sx - x0);
				Color bottom = Color.Lerp(src[y0 * w + x0], src[y0 * w + x1], sx - x0);
				dst[y * newWidth + x] = Color.Lerp(bottom, top, sy - y0);
			}
		}
		tex.Reinitialize(newWidth, newHeight);
		tex.SetPixels(dst);
		tex.Apply();
	}
}
