using System;

/// <summary>
/// Marks a SingletonBehaviour that may be created on a new GameObject when the scene holds none.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class InstantiableSingletonAttribute : Attribute
{
}
