using UnityEngine;

/// <summary>Gère le jeton de première carte posée d'un joueur et sa position au centre du pli.</summary>
[System.Serializable]
public class PArriveeScript : MonoBehaviour
{
    private Vector3 OriginalPosition;

    /// <summary>Mémorise la position centrale initiale du jeton.</summary>
	public virtual void Start()
	{
		this.OriginalPosition=this.transform.position;
	}

    /// <summary>Élève le jeton selon le numéro du coup.</summary>
	public virtual void RegleHauteurpourJoueur(int Coup)
	{
		// The move is relative to the current position, so repeated calls add up;
		// ReplacePArriveeAOrigine must run between tricks or the token keeps rising.
		this.transform.Translate(Vector3.up*(0.09f*Coup), Space.Self);
	}

    /// <summary>Restitue le jeton à sa place neutre au centre.</summary>
	public virtual void ReplacePArriveeAOrigine()
	{
		// Start stores the world position, so this resets correctly only if the token's parent has
		// not moved since then.
		this.transform.position=this.OriginalPosition;
	}
}
