/*
 * Composites decal layers onto a target object's texture by rendering them off-screen with a
 * dedicated orthographic camera. Each Layer is a plane on one render layer, and its z coordinate
 * equals its list index. Render draws two passes: the decal layers go into one render texture, and
 * a base plane multiplies that result into a second render texture, which is what the target's
 * material shows. Any change to layers, their order or the base color ends with Render. Save
 * writes the composite to a PNG through a coroutine.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Fusion.Concurrency;


public class Customizer {

	private static readonly int BUFFER_WIDTH  = 1024;
	private static readonly int BUFFER_HEIGHT = 1024;

	private GameObject target;
	private Texture mainTexture;
	private Camera camera;

	private LayerMask layer;

	private Layer baseLayer;
	
	private RenderTexture renderTextureLayers;
	private RenderTexture renderTextureBaseLayer;
	private RenderTexture previousRenderTexture;
	private Texture2D saveTexture;

	/// <summary>
	/// Index into layers, or -1 when no layer is selected.
	/// </summary>
	private int activeLayer = -1;
	private List<Layer> layers = new List<Layer>();
	
	private Color baseColor = Color.clear;

	private ShadingType shadingType = ShadingType.Gloss;

	private object lockObj = new object();
	
	public Customizer(GameObject target, string layer)
	{
		this.target = target;

		this.mainTexture = this.target.renderer.sharedMaterial.mainTexture;
		this.layer = (LayerMask)LayerMask.NameToLayer(layer);

		saveTexture = new Texture2D(BUFFER_WIDTH, BUFFER_HEIGHT, TextureFormat.RGB24, false);
		
		renderTextureLayers = RenderTexture.GetTemporary(BUFFER_WIDTH, BUFFER_HEIGHT, 0, RenderTextureFormat.Default);
		renderTextureBaseLayer = RenderTexture.GetTemporary(BUFFER_WIDTH, BUFFER_HEIGHT, 0, RenderTextureFormat.Default);
		
		// The camera is disabled, so it renders only when Render or SaveCoroutine calls it. It
		// clears to transparent and culls everything except the named layer. Its half-height is
		// half of the smaller of the buffer width and the texture height.
		GameObject cameraGameObject = new GameObject("CustomizerCamera" + GetHashCode());
		cameraGameObject.transform.position = new Vector3(0.0f, 0.0f, 998.0f);
		cameraGameObject.transform.rotation = Quaternion.Euler(180.0f, 0.0f, 180.0f);
		cameraGameObject.AddComponent<Destroyer>();
		
		camera = cameraGameObject.AddComponent<Camera>();
		camera.enabled = false;
		camera.clearFlags = CameraClearFlags.SolidColor;
		camera.backgroundColor = Color.clear;
		camera.orthographic = true;
		camera.orthographicSize = Mathf.Min(BUFFER_WIDTH, mainTexture.height) * 0.5f;
		camera.pixelRect = new Rect(0, 0, BUFFER_WIDTH, BUFFER_HEIGHT);
		camera.rect = new Rect(0, 0, 1, 1);
		camera.cullingMask = 1 << LayerMask.NameToLayer(layer);
		
		// The base plane sits at depth -1, below every decal layer. Its multiply shader reads the
		// decal pass output through _Decal, and its color is reset to opaque white.
		baseLayer = new Layer("baseLayer", baseColor, mainTexture, this.layer, TextureSize);
		
		baseLayer.Plane.transform.position = Depth(baseLayer.Plane.transform.position, -1);
		baseLayer.Plane.renderer.sharedMaterial.shader = Shader.Find("RusherN2O/Customization/Multiply");
		baseLayer.Color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		
		camera.targetTexture = renderTextureLayers;
		previousRenderTexture = RenderTexture.active;
		RenderTexture.active = renderTextureLayers;

		baseLayer.Plane.renderer.sharedMaterial.SetTexture("_Decal", renderTextureLayers);
		this.target.renderer.sharedMaterial.SetTexture("_MainTex", renderTextureBaseLayer);
		
		Render();
	}
	
	/// <summary>
	/// Restores the render target that was active when the constructor ran. It then marks every
	/// plane and the camera for destruction and releases both temporary buffers.
	/// </summary>
	public void Destroy()
	{
		RenderTexture.active = previousRenderTexture;
		
		foreach (Layer layer in layers)
		{
			layer.Destroyer.destroyNow = true;
		}
		baseLayer.Destroyer.destroyNow = true;
		
		GameObject.Destroy(saveTexture);
		
		Resources.UnloadUnusedAssets();
		
		Destroyer destroyer = camera.gameObject.AddComponent<Destroyer>();
		destroyer.destroyNow = true;
		
		RenderTexture.ReleaseTemporary(renderTextureLayers);
		RenderTexture.ReleaseTemporary(renderTextureBaseLayer);
	}
	
	public GameObject Target
	{
		get
		{
			return target;
		}
	}

	public Vector2 TextureSize
	{
		get { return new Vector2(BUFFER_WIDTH, BUFFER_HEIGHT); }
	}
	
	public List<Layer> Layers
	{
		get
		{
			return layers;
		}
	}
	
	public int ActiveLayer
	{
		get
		{
			return activeLayer;
		}
		set
		{
			if (activeLayer != value)
			{
				this.activeLayer = value;
			}
		}
	}
	
	public Color BaseColor
	{
		get
		{
			return baseLayer.Color;
		}
		set
		{
			if (baseLayer.Color != value)
			{
				baseLayer.Color = value;
			
				Render();
			}
		}
	}

	public ShadingType ShadingType
	{
		get
		{
			return shadingType;
		}
		set
		{
			if (shadingType != value)
			{
				shadingType = value;
			}
		}
	}
	public Layer GetActiveLayer()
	{
		if (activeLayer < 0)
		{
			return null;
		}
		
		return layers[activeLayer];
	}
	
	public Layer GetLayer(int i)
	{
		if (i >= layers.Count || i < 0)
		{
			return null;
		}
		
		return layers[i];
	}
	
	public LayerMask LayerMask
	{
		get
		{
			return layer;
		}
	}

	/// <summary>
	/// Shows a plain texture on the target in place of the composite until
	/// SwitchBackToRenderTexture is called.
	/// </summary>
	public void SwitchToTexture(Texture2D tex)
	{
		target.renderer.sharedMaterial.SetTexture("_MainTex", tex);
	}

	public void SwitchBackToRenderTexture()
	{
		target.renderer.sharedMaterial.SetTexture("_MainTex", renderTextureBaseLayer);
	}

	private Vector3 Depth(Vector3 position, int z)
	{
		return new Vector3(position.x, position.y, z);
	}

	public Layer CreateLayer(string name, Color color, Texture2D decal)
	{
		Layer layer = new Layer(name, color, decal, this.layer, TextureSize);
		
		layers.Add(layer);
		// A new layer goes on top at depth Count-1, centred at (0.5, 0.5), and becomes the active
		// layer.
		layer.Plane.transform.position = Depth(layer.Plane.transform.position, layers.Count - 1);
		layer.Position = new Vector2(0.5f, 0.5f);
		
		ActiveLayer = layers.Count - 1;
		
		Render();
		
		return layer;
	}
	
	public Layer Duplicate(Layer layer)
	{
		// CreateLayer has already rendered before the copied transform is applied, so the render
		// further down is needed to show it.
		Layer newLayer = CreateLayer(layer.Name, layer.Color, layer.Texture);
		newLayer.Rotation = layer.Rotation;
		newLayer.Position = layer.Position;
		newLayer.Scale = layer.Scale;
		
		Render();
		
		return newLayer;
	}
	
	/// <summary>
	/// Swaps two layers and their depths. For MoveLayer(2, 1), the old layer 1 moves to z 2 and the
	/// moved layer takes slot 1 at z 1. The selection follows the layer only when it was at
	/// fromIndex.
	/// </summary>
	public void MoveLayer(int fromIndex, int toIndex)
	{
		Layer layer = layers[toIndex];
		layer.Plane.transform.position = Depth(layer.Plane.transform.position, fromIndex);
		
		layers[toIndex] = layers[fromIndex];
		layers[toIndex].Plane.transform.position = Depth(layers[toIndex].Plane.transform.position, toIndex);
		
		layers[fromIndex] = layer;
		
		if (fromIndex == activeLayer)
		{
			activeLayer = toIndex;
		}
		
		Render();
	}
	
	public void MoveLayerDown(int index)
	{
		// Down accepts indexes 1 to Count-1 and up accepts 0 to Count-2, so an end layer, or an
		// active index of -1, is left as it is.
		if (index <= 0 || index > layers.Count - 1)
		{
			return;
		}
		
		MoveLayer(index, index - 1);
	}

	public void MoveLayerDown()
	{
		MoveLayerDown(activeLayer);
	}
	
	public void MoveLayerUp(int index)
	{
		if (index < 0 || index >= layers.Count - 1)
		{
			return;
		}
		
		MoveLayer(index, index + 1);
	}
	
	public void MoveLayerUp()
	{
		MoveLayerUp(activeLayer);
	}
	
	public void RemoveLayer(int index)
	{
		if (index < 0 || index >= layers.Count)
		{
			return;
		}
		
		layers[index].Visible = false;		
		layers.RemoveAt(index);
		
		if (activeLayer == index)
		{
			// When the active layer is removed, the selection moves to the layer below it, or to
			// -1 if the list is now empty. With three layers, removing active 2 selects 1, and
			// removing active 0 keeps 0.
			activeLayer = layers.Count == 0 ? -1 : Mathf.Clamp(activeLayer - 1, 0, layers.Count - 1);
		}
		else if (index < activeLayer)
		{
			--activeLayer;
		}
		
		// Layers after the removed one shift down by one index, so their depths are renumbered to
		// match.
		for (int i = index; i < layers.Count; ++i)
		{
			layers[i].Plane.transform.position = Depth(layers[i].Plane.transform.position, i);
		}
		
		Render();
	}
	
	public void RemoveLayer(Layer layer)
	{
		// An unknown layer gives -1, which the range check ignores.
		RemoveLayer(layers.IndexOf(layer));
	}
	
	public void RemoveLayer()
	{
		RemoveLayer(activeLayer);
	}
	
	
	
	public void Save(string finalTexturePath, Action callback)
	{
		Render();

		// ".png" is appended unless the path already contains it. The folder is the part before
		// the last "/", so the path needs at least one slash or Substring throws.
		if (!finalTexturePath.Contains(".png"))
		{
			finalTexturePath += ".png";
		}


		string pPath = finalTexturePath;
		pPath = pPath.Substring(0, pPath.LastIndexOf("/"));

		System.IO.Directory.CreateDirectory(pPath);

		UnityThreading.Schedule(SaveCoroutine(finalTexturePath, callback));
	}
	
	public void UpdateLayerMatrices()
	{
		foreach (Layer layer in layers)
		{
			layer.UpdateMatrix();
		}
	}
	
	/// <summary>
	/// Pass one hides the base plane and draws the decals into renderTextureLayers. Pass two hides
	/// the decals and draws the base plane, which multiplies that buffer, into
	/// renderTextureBaseLayer. The decals are shown again at the end.
	/// </summary>
	public void Render()
	{
		baseLayer.Visible = false;

		UpdateLayerMatrices();
		
		RenderTexture.active = renderTextureLayers;
		camera.targetTexture = renderTextureLayers;
		camera.Render();
		
		EnableLayers(false);
		
		baseLayer.Visible = true;
		
		RenderTexture.active = renderTextureBaseLayer;
		camera.targetTexture = renderTextureBaseLayer;
		camera.Render();
		
		EnableLayers(true);
	}
	
	private IEnumerator SaveCoroutine(string finalTexturePath, Action callback)
	{
		baseLayer.Visible = false;
		
		UpdateLayerMatrices();
		
		RenderTexture.active = renderTextureLayers;
		camera.targetTexture = renderTextureLayers;
		camera.Render();
		
		EnableLayers(false);
		
		baseLayer.Visible = true;
		
		RenderTexture.active = renderTextureBaseLayer;
		camera.targetTexture = renderTextureBaseLayer;
		
		// A SaveTexture component is attached to the camera with the path, buffer size and
		// callback before the base pass renders. The decal planes stay hidden until two
		// end-of-frame waits have passed.
		SaveTexture save = camera.gameObject.AddComponent<SaveTexture>();
		save.SetParams(finalTexturePath, renderTextureLayers.width, renderTextureLayers.height, false, callback);
		
		// wait for graphics to render
		yield return new WaitForEndOfFrame();
		camera.Render();
		yield return new WaitForEndOfFrame();
		
		EnableLayers(true);
	}
	
	private void EnableLayers(bool enable)
	{
		foreach (Layer layer in layers)
		{
			layer.Plane.renderer.enabled = enable;
		}
	}
	
	public Color GetColor(Vector2 position)
	{
		// Samples the original texture at a 0..1 coordinate. A u of 0.5 on a 512-wide texture
		// reads column 256. The texture must be a Texture2D or the cast throws.
		return ((Texture2D)mainTexture).GetPixel(Mathf.RoundToInt(position.x * (mainTexture.width)), Mathf.RoundToInt(position.y * mainTexture.height));
	}
	
	public int GetLayerIndex(Layer layer)
	{
		return layers.IndexOf(layer);
	}
	
	public int GetLayerIndex(Vector2 uv)
	{
		// Searches from the highest index down and returns the first layer with any alpha at that
		// point, or -1 if none has any.
		for(int i = layers.Count - 1; i >= 0; --i)
		{
			Layer layer = layers[i];
			Color color = layer.GetColorAt(uv);

			if (color.a > 0.0f)
			{
				return i;
			}
		}

		return -1;
	}
	
	public bool RemoveAllLayers()
	{
		// Removes from the end under lockObj, hides each plane and clears the selection. The
		// method returns true in every case.
		lock (lockObj)
		{
			for (int i = layers.Count - 1; i >= 0; --i)
			{
				layers[i].Visible = false;
				layers.RemoveAt(i);
			}
			
			activeLayer = -1;

			Render();

			return true;
		}
	}
}
