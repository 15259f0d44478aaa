/// <summary>Mémoire de l'IA : couleurs manquantes et atouts exclus de la main de chaque joueur, déduits des cartes jouées.</summary>
public static class MemoireIA
{
    // sansCouleur[joueur, c] : le joueur a montré qu'il n'a plus la couleur c.
    // atoutsExclus[joueur, c] : atout c connu hors de la main de ce joueur.
    private static bool[,] sansCouleur = new bool[5, 5];
    /// <summary>
    /// The matrices are indexed directly by player 1 to 4, suit 1 to 4 and card 1 to 32, so index 0
    /// is unused.
    /// </summary>
    private static bool[,] atoutsExclus = new bool[5, 33];

    /// <summary>Vrai quand le joueur j a montré qu'il n'a plus de carte de la couleur donnée.</summary>
    public static bool SansCouleur(int joueur, int couleur) { return sansCouleur[joueur, couleur]; }

    /// <summary>Retourne une copie défensive de la matrice sansCouleur, statique, à la manière d'un snapshot.</summary>
    public static bool[,] CopieAbsences() { return (bool[,])sansCouleur.Clone(); }

    /// <summary>Retourne une copie défensive de la matrice atoutsExclus, à la manière d'un snapshot.</summary>
    public static bool[,] CopieAtoutsExclus() { return (bool[,])atoutsExclus.Clone(); }

    /// <summary>Réinitialise les deux matrices de mémoire.</summary>
    public static void Reinitialiser()
    {
        sansCouleur = new bool[5, 5];
        atoutsExclus = new bool[5, 33];
    }

    /// <summary>Déduit, via les variables de Belote, les absences et atouts exclus de la main d'un joueur après qu'il a posé la carte donnée.</summary>
    public static void ObserverCarte(int joueur, int carte)
    {
        int coup = Belote.jeu_Coup;
        int atout = Belote.jeu_CoulAtout;
        int c = ReglesIA.Couleur(carte);
        int premiere = ReglesIA.Couleur(Belote.jeu_Carte_PremierePosee);
        int[] pli = Belote.jeu_Plis_Encours;

        // ATOUT SANS MONTER. Atout demandé et joueur qui fournit un atout plus faible que le maître : il n'a aucun atout supérieur.
        if (coup > 1 && premiere == atout && c == atout && pli[joueur - 1] == 0)
        {
            int pm = ReglesIA.Maitre(pli, Belote.jeu_Carte_PremierePosee, atout);
            if (pm > 0)
            {
                int ra = ReglesIA.Rang(pli[pm - 1], atout);
                if (ReglesIA.Rang(carte, atout) < ra)
                    for (int t = (atout - 1) * 8 + 1; t <= atout * 8; t++)
                        if (ReglesIA.Rang(t, atout) > ra) atoutsExclus[joueur, t] = true;
            }
        }

        // ABSENCE DE COULEUR. Au-delà du premier coup : une carte ne suivant pas la couleur demandée révèle son absence ; sans coupe alors qu'il le fallait, le joueur n'a plus d'atout.
        if (coup > 1 && c != premiere)
        {
            sansCouleur[joueur, premiere] = true;
            int maitreProv = Belote.JoueurMaitrePlis();
            if (c != atout)
                if (premiere == atout || maitreProv != Belote.Partenaire(joueur))
                {
                    sansCouleur[joueur, atout] = true;   // sans atout, n'a pas coupé
                    Belote.jeu_Analyse_JoueurAplusAtout[joueur] = true;
                }
        }

        // FAIT D'APPEL. Au premier coup, un appel du partenaire dans la couleur jouée est levé ; ensuite, une petite défausse sous le partenaire maître vaut appel.
        if (coup == 1)
        {
            int b = Belote.Partenaire(joueur);
            // An earlier call is cleared only when the player's partner now leads the very suit
            // that was called.
            if (Belote.jeu_Analyse_JoueurA_FaitAppel[b] == c) Belote.jeu_Analyse_JoueurA_FaitAppel[b] = 0;
        }
        else if (c != atout && c != premiere && ReglesIA.Points(carte, atout) <= 4 && Belote.JoueurMaitrePlis() == Belote.Partenaire(joueur))
            Belote.jeu_Analyse_JoueurA_FaitAppel[joueur] = c;
    }
}
