/*
 * Computes where one card of a hand of up to eight sits in a fan on a rack. Cards lie along an arc
 * five degrees apart, facing the camera side. Each card is also pushed along the rack normal by
 * its thickness so neighbouring cards stack.
 */
using UnityEngine;

public static class EventailCartes
{
	public static void Calculer(Transform chevalet, Transform racine, Renderer carte, int position,
		int nombre, out Vector3 destination, out Quaternion rotation)
	{
		nombre = Mathf.Clamp(nombre, 1, 8);
		// Position is one-based. For nombre 4, positions 1 to 4 give decalage -1.5, -0.5, 0.5 and
		// 1.5, and positions out of range clamp to the ends.
		float decalage = Mathf.Clamp(position - 1, 0, nombre - 1) - (nombre - 1) * 0.5f;
		MeshFilter filtre = carte.GetComponent<MeshFilter>();
		float largeur = filtre == null ? 2.2f
			: filtre.sharedMesh.bounds.size.x * Mathf.Abs(carte.transform.lossyScale.x);
		float longueur = filtre == null ? 3.6f
			: filtre.sharedMesh.bounds.size.z * Mathf.Abs(carte.transform.lossyScale.z);
		Quaternion plan = chevalet.rotation;
		Vector3 droite = plan * Vector3.right;
		Vector3 versEcran = -(plan * Vector3.forward);
		if (Camera.main != null && Vector3.Dot(versEcran, Camera.main.transform.up) < 0)
			versEcran = -versEcran;
		Vector3 normal = Vector3.Cross(versEcran, droite).normalized;
		const float inclinaison = 5f * Mathf.Deg2Rad;
		float ouverture = decalage * inclinaison;
		// This radius spaces neighbouring cards, five degrees apart, about 0.3 card widths apart
		// sideways.
		float rayon = largeur * 0.3f / Mathf.Sin(inclinaison);
		float centre = 0;
		// centre is the mean cosine over all slots, which keeps the fan's average depth along
		// versEcran at zero.
		for (int k = 0; k < nombre; k++) centre += Mathf.Cos((k - (nombre - 1) * 0.5f) * inclinaison) / nombre;
		Vector3 origine = chevalet.position + plan * Vector3.forward * (longueur * 0.5f)
			+ droite * (rayon * Mathf.Sin(ouverture))
			+ versEcran * (rayon * (Mathf.Cos(ouverture) - centre));
		float epaisseur = filtre == null ? 0f : filtre.sharedMesh.bounds.size.y * Mathf.Abs(carte.transform.lossyScale.y);
		float intervalle = Mathf.Max(0.006f, epaisseur + 0.002f);
		origine += normal * (decalage * intervalle);
		rotation = Quaternion.AngleAxis(ouverture * Mathf.Rad2Deg, normal) * plan;
		Vector3 localeCentre = racine.InverseTransformPoint(carte.bounds.center);
		// Subtracting the rotated, scaled offset of the card's bounds centre puts that centre, not
		// the card's pivot, on origine.
		destination = origine - rotation * Vector3.Scale(localeCentre, racine.lossyScale);
	}
}
