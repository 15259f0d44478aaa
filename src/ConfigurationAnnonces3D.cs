/*
 * Asset holding the materials and four-entry mesh arrays for 3D announcements.
 */
using UnityEngine;

public sealed class ConfigurationAnnonces3D : ScriptableObject
{
	public Material lettres, lumieres, socle;
	public Mesh[] mots = new Mesh[4];
	public Mesh[] couleurs = new Mesh[4];
	public Mesh[] joueurs = new Mesh[4];
}
