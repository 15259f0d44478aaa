/*
 * Flushes every preference written through PlayerPrefs to disk; JeuCartes.Selectionner calls
 * Sauver right after setting its key.
 */
using UnityEngine;

/// <summary>Sauvegarde des préférences du joueur.</summary>
public static class PreferencesJeu
{
    /// <summary>
    /// Serializable pair of a key and an integer, grouped by Options.
    /// </summary>
    [System.Serializable] private class Valeur { public string cle; public int valeur; }
    [System.Serializable] private class Options { public Valeur[] valeurs; }
    /// <summary>
    /// Known preference keys; "UI_JeuCartes" matches JeuCartes.ClePreference.
    /// </summary>
    private static readonly string[] cles = { "UI_Automatique", "UI_Points", "UI_SensRotation", "jeu_SensRotation", "jeu_Speed", "jeu_MontreScoreFinMene", "PanelOptions_SetOnLoadToggleValuejeu_MelangeAchaqueDonne", "PanelOptions_SetOnLoadToggleValuejeu_Son", "UI_JeuCartes", "UI_MessagesGauche", "IA_Joueur1", "IA_Joueur2", "IA_Joueur3", "IA_Joueur4" };

    /// <summary>Écrit les préférences sur disque.</summary>
    public static void Sauver()
    {
        UnityEngine.PlayerPrefs.Save();
    }
}
