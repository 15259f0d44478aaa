/*
 * Snapshots the static Belote state for one player at an AI decision: scalars are copied, arrays
 * are cloned or rebuilt, and the memory matrices come from MemoireIA's copy methods.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>Copie en lecture seule de l'état du jeu, consommée par JoueurIA pour chaque décision. Capturer ne modifie rien.</summary>
public sealed class EtatPublicIA
{
    public int Joueur, Atout, Preneur, Sens, Premier, Tour, BeloteAnnoncee, Litige;
    public int[] Main, Pli, Passees, Appels;
    public int[] Points = new int[2], Plis = new int[2];
    public bool[,] Absences, AtoutsExclus;
    public int Retournee, ProprietaireRetournee;

    /// <summary>Construit un instantané des variables statiques de Belote au moment d'une décision IA.</summary>
    public static EtatPublicIA Capturer(int joueur)
    {
        EtatPublicIA e = new EtatPublicIA();
        e.Joueur = joueur; e.Atout = Belote.jeu_CoulAtout; e.Preneur = Belote.jeu_Preneur;
        e.Sens = Belote.jeu_SensRotation; e.Premier = Belote.jeu_Carte_PremierePosee;
        e.Tour = Belote.jeu_TourNum;
        // Main becomes a fresh array, so later changes to the hand do not reach the snapshot.
        e.Main = Belote.RenvoieTableauMain(joueur).ToArray();
        e.Pli = (int[])Belote.jeu_Plis_Encours.Clone();
        List<int> p = new List<int>(); p.AddRange(Belote.jeu_Cartes_Ramassees_Nous); p.AddRange(Belote.jeu_Cartes_Ramassees_Eux);
        e.Passees = p.ToArray();
        e.Absences = MemoireIA.CopieAbsences(); e.AtoutsExclus = MemoireIA.CopieAtoutsExclus();
        e.Appels = (int[])Belote.jeu_Analyse_JoueurA_FaitAppel.Clone();
        // Points are recomputed with the captured trump: a card of value 5 scores 20 as trump and
        // 2 otherwise.
        foreach (int c in Belote.jeu_Cartes_Ramassees_Nous) e.Points[0] += ReglesIA.Points(c, e.Atout);
        foreach (int c in Belote.jeu_Cartes_Ramassees_Eux) e.Points[1] += ReglesIA.Points(c, e.Atout);
        // Each trick holds four cards, so 12 collected cards count as 3 tricks.
        e.Plis[0] = Belote.jeu_Cartes_Ramassees_Nous.Count / 4; e.Plis[1] = Belote.jeu_Cartes_Ramassees_Eux.Count / 4;
        e.BeloteAnnoncee = Belote.jeu_BeloteAnnonceeParJoueurNum; e.Litige = Belote.jeu_PtsEnLitige;
        // The turned card's owner is set to the taker, not read from Belote.
        e.Retournee = Belote.jeu_CarteProposee; e.ProprietaireRetournee = e.Preneur;
        return e;
    }
}
