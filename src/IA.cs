/*
 * Holds an AI level for each seat from 1 to 4 and routes each decision to IANiveau1 or IANiveau2
 * by that level. Card choices are checked against Belote's playable cards, so a missing or illegal
 * choice throws instead of reaching the game.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Fonctions d'intelligence artificielle.
/// </summary>
public static class IA
{
    /// <summary>
    /// Indexed by seat, so slot 0 is never read because VerifieJoueur admits only 1 to 4. By
    /// default seats 1 and 3 use Niveau1 and seats 2 and 4 use Niveau2.
    /// </summary>
    private static readonly NiveauIA[] niveaux =
        { NiveauIA.Niveau1, NiveauIA.Niveau1, NiveauIA.Niveau2, NiveauIA.Niveau1, NiveauIA.Niveau2 };

    /// <summary>Niveau d'IA du joueur.</summary>
    public static NiveauIA NiveauDuJoueur(int joueur)
    {
        VerifieJoueur(joueur);
        return niveaux[joueur];
    }

    public static void ConfigureJoueur(int joueur, NiveauIA niveau)
    {
        VerifieJoueur(joueur);
        // Only the two known levels are accepted; any other enum value throws before the table
        // changes.
        if (niveau != NiveauIA.Niveau1 && niveau != NiveauIA.Niveau2) throw new ArgumentOutOfRangeException(nameof(niveau));
        niveaux[joueur] = niveau;
    }

    /// <summary>Applique facilement un niveau à l'équipe du joueur humain et à l'autre équipe.</summary>
    public static void ConfigureEquipes(NiveauIA nous, NiveauIA eux)
    {
        // Seats 1 and 3 form one team and seats 2 and 4 the other.
        ConfigureJoueur(1, nous); ConfigureJoueur(3, nous);
        ConfigureJoueur(2, eux); ConfigureJoueur(4, eux);
    }

    public static int GetCarteAjouer(int joueur)
    {
        VerifieJoueur(joueur);

        List<int> jouables = Belote.RenvoieTableauMain_UniquementCartesJouables(joueur);
        if (jouables.Count == 0) throw new InvalidOperationException("Aucune carte légale pour le joueur " + joueur);

        int carteChoisie = niveaux[joueur] == NiveauIA.Niveau2
            ? IANiveau2.ChoisirCarte(joueur)
            : IANiveau1.GetCarteAjouer(joueur);

        if (!jouables.Contains(carteChoisie))
            throw new InvalidOperationException("L'IA " + niveaux[joueur] + " a proposé une carte illégale : " + carteChoisie);

        return carteChoisie;
    }

    /// <summary>Retourne le joueur choisi pour prendre à l'atout, ou 0 pour passer.</summary>
    public static int ChoisiSiPrends(int joueur, int tour)
    {
        VerifieJoueur(joueur);
        if (niveaux[joueur] == NiveauIA.Niveau1)
        {
            return Belote.ChoisiSiPrends(joueur, tour);
        }

        // Level 2 writes its chosen trump into Belote.jeu_CoulAtout even when it is 0. A nonzero
        // choice returns the asking seat as the taker.
        int atout = IANiveau2.ChoisirAtout(joueur, tour);
        Belote.jeu_CoulAtout = atout;
        return atout == 0 ? 0 : joueur;
    }

    public static int ChoixMeilleureCarte(int joueur) => IANiveau1.ChoixMeilleureCarte(joueur);
    public static int ChoixCarteValideParDefaut(int joueur) => IANiveau1.ChoixCarteValideParDefaut(joueur);

    private static void VerifieJoueur(int j)
    {
        if (j < 1 || j > 4) throw new ArgumentOutOfRangeException("joueur");
    }
}
