using System;
using System.Collections;
using System.IO;
using UnityEngine;

/// <summary>
/// Added to the customizer camera: at the end of the frame it reads what was rendered, writes it as a PNG file
/// and calls back, then removes itself.
/// </summary>
public class SaveTexture : MonoBehaviour
{
	private string path;
	private int width;
	private int height;
	private bool alpha;
	private Action callback;

	public void SetParams(string path, int width, int height, bool alpha, Action callback)
	{
		this.path = path;
		this.width = width;
		this.height = height;
		this.alpha = alpha;
		this.callback = callback;
	}

	private IEnumerator Start()
	{
		yield return new WaitForEndOfFrame();

		Texture2D texture = new Texture2D(width, height, alpha ? TextureFormat.ARGB32 : TextureFormat.RGB24, false);
		texture.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		texture.Apply();
		File.WriteAllBytes(path, texture.EncodeToPNG());
		Destroy(texture);

		if (callback != null)
		{
			callback();
		}
		Destroy(this);
	}
}
