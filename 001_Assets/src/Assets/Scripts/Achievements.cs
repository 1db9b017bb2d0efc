/*
 * Exposes the Steam-backed achievement component from the Zennetro namespace under a global name,
 * adding nothing to it.
 */
using Zennetro;

public class Achievements : Zennetro.Achievements
{
}
