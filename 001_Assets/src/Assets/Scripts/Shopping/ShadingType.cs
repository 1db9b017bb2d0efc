/// <summary>
/// How the customizer shades the painted skin.
/// </summary>
public enum ShadingType
{
	Gloss
}
