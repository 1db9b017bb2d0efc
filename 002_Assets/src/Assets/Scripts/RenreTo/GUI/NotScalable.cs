/*
 * Marks a setter parameter so GUIBinder passes its measure's raw Value, unscaled.
 */
using System;

[System.AttributeUsage(System.AttributeTargets.Parameter, AllowMultiple = false)] 
public class NotScalable : System.Attribute
{
	public NotScalable() 
	{

	}
}
