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
        public string motif;
        public Table[] tables;
        public Table table;
    }

    [System.Serializable]
    internal sealed class Table
    {
        public int id, hote;
        public bool enCours;
        public int vitesse, sens, partenaire, adversaires;
        public Joueur[] joueurs;
    }

    [System.Serializable]
    internal sealed class Joueur
    {
        public int siege;
        public string nom;
        public bool licence, bot;
    }

    [System.Serializable]
    internal sealed class Partie
    {
        public long tour;
        public int donne, donneur, sens, atout, retournee, tourPrise;
        public string phase;
        public int[] pli;
        public Evenement[] evenements;
        public int preneur, joueur, litige;
        public int[] scores, points, plis, attente;
        public Manche[] manches;
        public DernierPli dernier;
    }

    [System.Serializable]
    internal sealed class Manche
    {
        public int donne, preneur, atout, belote;
        public int[] points, plis, resultat;
    }

    [System.Serializable]
    internal sealed class DernierPli
    {
        public int donne, numero, premier, gagnant, atout;
        public int[] cartes;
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
        public int[] main, jouables;
    }

    internal bool EstOuvert { get; private set; }

    internal void Initialiser(Font police) { }

    internal void Ouvrir() { EstOuvert = true; }

    internal void DemanderSortie(bool retourSolo) { EstOuvert = false; }
}
