using UnityEngine;

/// <summary>
/// Fenêtre du jeu en ligne, ajoutée au Canvas par UI_Interface.
/// </summary>
internal sealed class UI_Multijoueur : MonoBehaviour
{
    [System.Serializable]
    internal sealed class Message
    {
        public string type;
        public int siege;
        public Partie partie;
        public Prive prive;
    }

    [System.Serializable]
    internal sealed class Partie
    {
        public long tour;
        public int donne, donneur, sens, atout, retournee, tourPrise;
        public string phase;
        public int[] pli;
        public Evenement[] evenements;
    }

    [System.Serializable]
    internal sealed class Evenement
    {
        public long tour;
        public int siege, valeur;
        public string type;
    }

    [System.Serializable]
    internal sealed class Prive
    {
        public int[] main;
    }

    internal bool EstOuvert { get; private set; }

    internal void Initialiser(Font police) { }

    internal void Ouvrir() { EstOuvert = true; }

    internal void DemanderSortie(bool retourSolo) { EstOuvert = false; }
}
