using UnityEngine;

/// <summary>
/// One layer of the paint shop: a coloured, textured plane that the customizer camera renders into the skin.
/// Position is in texture coordinates (0..1), Rotation in degrees, Scale relative to the decal's own size.
/// </summary>
public class Layer
{
	private Vector2 textureSize;

	private Texture texture;

	public Layer(string name, Color color, Texture texture, LayerMask layer, Vector2 textureSize)
	{
		this.Name = name;
		this.textureSize = textureSize;

		Plane = new GameObject("Layer_" + name);
		Plane.layer = layer;
		Plane.AddComponent<MeshFilter>();
		Plane.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent"));
		Destroyer = Plane.AddComponent<Destroyer>();

		this.texture = texture;
		Plane.renderer.sharedMaterial.mainTexture = texture;
		Color = color;
		Position = new Vector2(0.5f, 0.5f);
		Scale = Vector2.one;
		UpdateMatrix();
	}

	public string Name { get; private set; }

	public GameObject Plane { get; private set; }

	public Destroyer Destroyer { get; private set; }

	public Vector2 Position { get; set; }

	public float Rotation { get; set; }

	public Vector2 Scale { get; set; }

	public Color Color
	{
		get { return Plane.renderer.sharedMaterial.color; }
		set { Plane.renderer.sharedMaterial.color = value; }
	}

	public Texture2D Texture
	{
		get { return texture as Texture2D; }
		set
		{
			texture = value;
			Plane.renderer.sharedMaterial.mainTexture = value;
		}
	}

	public bool Visible
	{
		get { return Plane.activeSelf; }
		set { Plane.SetActive(value); }
	}

	// Size of the decal on the skin at scale 1: its own size, or the whole skin without one.
	private Vector2 Size
	{
		get { return texture != null ? new Vector2(texture.width, texture.height) : textureSize; }
	}

	public void UpdateMatrix()
	{
		Transform t = Plane.transform;
		t.position = new Vector3((Position.x - 0.5f) * textureSize.x, (Position.y - 0.5f) * textureSize.y, t.position.z);
		t.rotation = Quaternion.Euler(0.0f, 0.0f, Rotation);
		t.localScale = new Vector3(Scale.x * Size.x, Scale.y * Size.y, 1.0f);
	}

	// The layer's colour at a point of the skin (texture coordinates); clear outside the decal.
	public Color GetColorAt(Vector2 uv)
	{
		Texture2D decal = Texture;
		if (decal == null || !Visible || Scale.x == 0 || Scale.y == 0)
		{
			return Color.clear;
		}

		Vector2 d = new Vector2((uv.x - Position.x) * textureSize.x, (uv.y - Position.y) * textureSize.y);
		float angle = -Rotation * Mathf.Deg2Rad;
		float x = d.x * Mathf.Cos(angle) - d.y * Mathf.Sin(angle);
		float y = d.x * Mathf.Sin(angle) + d.y * Mathf.Cos(angle);
		x = x / (Scale.x * Size.x) + 0.5f;
		y = y / (Scale.y * Size.y) + 0.5f;

		if (x < 0 || x > 1 || y < 0 || y > 1)
		{
			return Color.clear;
		}
		return decal.GetPixel((int)(x * decal.width), (int)(y * decal.height)) * Color;
	}
}
