using UnityEngine;

/// <summary>
/// Plays a sprite sheet (columns x rows frames) on the renderer's main texture, as the gear and nitro fire do.
/// </summary>
public class AnimateTiledTexture : MonoBehaviour
{
	public int columns = 4;
	public int rows = 4;
	public float framesPerSecond = 25f;

	private float time;

	void OnEnable()
	{
		time = 0;
	}

	void Update()
	{
		time += Time.deltaTime;
		int index = (int)(time * framesPerSecond) % (columns * rows);
		float width = 1f / columns;
		float height = 1f / rows;
		renderer.material.SetVector("_MainTex_ST", new Vector4(width, height, (index % columns) * width, 1f - height - (index / columns) * height));
	}
}
