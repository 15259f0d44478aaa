using System.Collections.Generic;

/// <summary>Couche pure encodant les règles de la belote, indépendante de Unity.</summary>
public static class ReglesIA
{
    /// <summary>La couleur d'une carte, une valeur de 1 à 4.</summary>
    public static int Couleur(int c) { return (c >= 1 && c <= 32) ? ((c - 1) / 8 + 1) : 0; }

    /// <summary>La valeur faciale d'une carte, une valeur de 1 à 8.</summary>
    public static int Valeur(int c) { return (c >= 1 && c <= 32) ? ((c - 1) % 8 + 1) : 0; }
    /// <summary>
    /// Points are indexed by face value 1 to 8, and index 0 is padding; the sums come to 30 per
    /// plain suit and 62 in trumps, for 152 in all.
    /// </summary>
    private static readonly int[] points = { 0, 0, 0, 0, 10, 2, 3, 4, 11 };
    private static readonly int[] pointsAtout = { 0, 0, 0, 14, 10, 20, 3, 4, 11 };

    /// <summary>Nombre de points d'une carte, selon qu'elle est atout ou non.</summary>
    public static int Points(int c, int atout) { return Couleur(c) == atout ? pointsAtout[Valeur(c)] : points[Valeur(c)]; }
    /// <summary>
    /// A plain ace ranks 8, the ten 7 and the king 6. Every trump ranks from 11 upward, so a trump
    /// always outranks a plain card when ranks are compared.
    /// </summary>
    private static readonly int[] rangs = { 0, 1, 2, 3, 7, 4, 5, 6, 8 };
    private static readonly int[] rangsAtout = { 0, 11, 12, 17, 15, 18, 13, 14, 16 };

    /// <summary>Le rang d'une carte au sein de sa couleur, pondéré atout.</summary>
    public static int Rang(int c, int atout) { return Couleur(c) == atout ? rangsAtout[Valeur(c)] : rangs[Valeur(c)]; }

    /// <summary>Le joueur qui suit un joueur donné autour de la table.</summary>
    public static int Suivant(int j, int sens) { return ((j - 1 + sens + 4) % 4) + 1; }

    /// <summary>L'équipe d'un joueur : 0 pour Nous, 1 pour Eux.</summary>
    public static int Equipe(int j) { return (j - 1) % 2; }

    /// <summary>Le partenaire d'un joueur, à savoir son coéquipier.</summary>
    public static int Partenaire(int j) { return (j + 1) % 4 + 1; }

    /// <summary>Vrai quand la main détient au moins une carte de la couleur donnée.</summary>
    public static bool ACouleur(IList<int> main, int coul)
    {
        for (int i = 0; i < main.Count; i++) if (Couleur(main[i]) == coul) return true;
        return false;
    }

    /// <summary>Vrai quand c bat maitre dans la couleur demandée, compte tenu de l'atout.</summary>
    public static bool Bat(int carte, int maitre, int demandee, int atout)
    {
        if (carte == 0) return false;
        // An empty master means the first real card played becomes master.
        if (maitre == 0) return true;
        int v = Couleur(carte), m = Couleur(maitre);
        if (v == m) return Rang(carte, atout) > Rang(maitre, atout);
        // A card of a different suit wins only by trumping, or by following the led suit when the
        // master is not a trump.
        return v == atout || (m != atout && v == demandee);
    }

    /// <summary>L'indice 1..4 de la meilleure carte du pli, même règle que Belote.JoueurMaitrePlis.</summary>
    public static int Maitre(int[] pli, int premier, int atout)
    {
        int maitre = 0;
        for (int j = 1; j <= 4; j++)
            if (pli[j - 1] != 0 && (Couleur(pli[j - 1]) == Couleur(premier) || Couleur(pli[j - 1]) == atout))
                if (Bat(pli[j - 1], maitre == 0 ? 0 : pli[maitre - 1], Couleur(premier), atout)) maitre = j;
        return maitre;
    }

    /// <summary>Les cartes légalement jouables, selon l'obligation de couleur, de monter au-dessus et de couper.</summary>
    public static List<int> Jouables(IList<int> main, int joueur, int[] pli, int premier, int atout)
    {
        List<int> j = new List<int>(8);
        bool vide = true; for (int k = 0; k < 4; k++) if (pli[k] != 0) vide = false;
        // The first card of a trick may be any card in the hand.
        if (vide) { for (int i = 0; i < main.Count; i++) j.Add(main[i]); return j; }

        int c = Couleur(premier), maProv = Maitre(pli, premier, atout);
        bool aC = ACouleur(main, c);
        // dem 0 means any card may be played: the player has no card of the led suit and either
        // the partner is winning or the player holds no trump.
        int dem = aC ? c : ((maProv != Partenaire(joueur) && ACouleur(main, atout)) ? atout : 0);
        bool coupe = dem == atout && (aC || maProv != Partenaire(joueur));
        int seuil = maProv == 0 ? 0 : pli[maProv - 1];
        bool montableAtout = false;
        // An obligation to overtrump applies only when the player holds a trump that beats the
        // current master; otherwise any trump of the required suit may be played.
        if (coupe) for (int i = 0; i < main.Count; i++) if (Couleur(main[i]) == atout && Rang(main[i], atout) > Rang(seuil, atout)) montableAtout = true;
        for (int i = 0; i < main.Count; i++)
            if ((dem == 0 || Couleur(main[i]) == dem) && (!montableAtout || Rang(main[i], atout) > Rang(seuil, atout))) j.Add(main[i]);
        return j;
    }

    /// <summary>Le résultat de fin de donne pour les deux équipes, belote incluse et comptage contractuel appliqué.</summary>
    public static int[] ScoresFinaux(int nous, int eux, int plisNous, int plisEux, int preneur, int beloteJoueur, int litige = 0)
    {
        int[] points = { nous, eux }, plis = { plisNous, plisEux }, belote = new int[2];
        if (beloteJoueur > 0) belote[Equipe(beloteJoueur)] = 20;
        int preneurE = Equipe(preneur), contre = 1 - preneurE;
        int[] add = { belote[0], belote[1] };
        // With belote the taker must reach 91 instead of 81, counting its own 20 points of belote.
        int cible = beloteJoueur > 0 ? 91 : 81;
        // Taking all eight tricks scores a flat 252 plus any points in dispute, whatever the card
        // points are.
        if (plis[preneurE] == 8) add[preneurE] += 252 + litige;
        else if (plis[contre] == 8) add[contre] += 252 + litige;
        else if (points[preneurE] + belote[preneurE] < cible) add[contre] += 162 + litige;
        else if (points[preneurE] + belote[preneurE] == cible) add[contre] += points[contre];
        else { add[0] += points[0]; add[1] += points[1]; add[preneurE] += litige; }
        return add;
    }
}
