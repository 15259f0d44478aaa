using UnityEngine;

/// <summary>Préférence client de la famille physique des cartes. Partagé par les quatre tables.</summary>
public static class JeuCartes
{
    public const string ClePreference = "UI_JeuCartes";

    /// <summary>Indique si la variante alternative est disponible.</summary>
    public static bool PetitesDisponibles { get { return true; } }

    /// <summary>Famille retenue par le joueur ; la variante alternative revient à l'origine si elle est indisponible.</summary>
    public static TypeJeuCartes Choix
    {
        get
        {
            // Origine is returned when no preference has been saved yet.
            int choix = PlayerPrefs.GetInt(ClePreference, (int)TypeJeuCartes.Origine);
            // Any stored number other than Vintage or an available Alternatif falls back to
            // Origine, so an out-of-range saved value cannot reach the card objects.
            if (choix == (int)TypeJeuCartes.Vintage || (choix == (int)TypeJeuCartes.Alternatif && PetitesDisponibles))
                return (TypeJeuCartes)choix;
            return TypeJeuCartes.Origine;
        }
    }

    public static bool Alternatif { get { return Choix == TypeJeuCartes.Alternatif; } }

    /// <summary>Compatibilité avec les écrans existants : vrai correspond au jeu de cartes alternatif.</summary>
    public static void Selectionner(bool alternatif) { Selectionner(alternatif ? TypeJeuCartes.Alternatif : TypeJeuCartes.Origine); }

    /// <summary>Sélectionne le jeu de cartes et rafraîchit immédiatement toutes les cartes existantes, même inactives.</summary>
    public static void Selectionner(TypeJeuCartes choix)
    {
        if (choix != TypeJeuCartes.Origine && choix != TypeJeuCartes.Alternatif && choix != TypeJeuCartes.Vintage)
            throw new System.ArgumentOutOfRangeException("choix");
        // This mirrors the getter, so the value stored is always one that Choix will return
        // unchanged.
        if (!PetitesDisponibles && choix == TypeJeuCartes.Alternatif)
            choix = TypeJeuCartes.Origine;
        PlayerPrefs.SetInt(ClePreference, (int)choix);
        // The preference is written to disk at once rather than only when the game quits.
        PreferencesJeu.Sauver();
        // Inactive cards are included so hidden or pooled cards show the new deck when they are
        // shown again.
        foreach (Carte3DObjet c in Object.FindObjectsByType<Carte3DObjet>(FindObjectsInactive.Include))
            c.AppliquerJeuCartes(choix);
    }
}
