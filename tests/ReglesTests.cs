using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Règles de la belote au travers du code du jeu : cartes jouables, maître du pli,
// compte d'une donne et réponses des deux niveaux d'IA. Cartes : couleur (c-1)/8+1 (carreau,
// coeur, pique, trèfle), valeur (c-1)%8+1 (7, 8, 9, 10, V, D, R, As) ; atout carreau partout.
public class ReglesTests : IDisposable
{
    public ReglesTests() { Remise(); }
    public void Dispose() { Remise(); }

    // Remet l'état statique partagé comme au lancement du jeu.
    static void Remise()
    {
        Belote.MainsVide(); Belote.PlisEnCoursVide(); Belote.Jeu_Cartes_RamasseesVide();
        Belote.jeu_ResultatPartieTexte.Clear();
        Belote.jeu_CoulAtout = 0; Belote.jeu_Coup = 0; Belote.jeu_Carte_PremierePosee = 0; Belote.jeu_CarteProposee = 0;
        Belote.jeu_Preneur = 0; Belote.jeu_TourNum = 0; Belote.jeu_BeloteAnnonceeParJoueurNum = 0; Belote.jeu_JoueurEnCours = 0;
        Belote.jeu_PtsEnLitige = 0; Belote.jeu_PtsGlobalNous = 0; Belote.jeu_PtsGlobalEux = 0;
        Belote.jeu_SensRotation = 1; Belote.jeu_DonneurEnCours = 1;
        IA.ConfigureJoueur(1, NiveauIA.Niveau1); IA.ConfigureJoueur(2, NiveauIA.Niveau2);
        IA.ConfigureJoueur(3, NiveauIA.Niveau1); IA.ConfigureJoueur(4, NiveauIA.Niveau2);
    }

    // Pose le pli en cours (cartes des sièges 1 à 4, 0 = pas encore joué), l'entame et le coup.
    static void Pli(int entame, params int[] cartes)
    {
        Belote.jeu_CoulAtout = 1;
        Array.Copy(cartes, Belote.jeu_Plis_Encours, 4);
        Belote.jeu_Carte_PremierePosee = entame;
        Belote.jeu_Coup = cartes.Count(c => c != 0) + 1;
    }

    [Theory]
    [InlineData(0, 0, 0, new[] { 1, 24 }, 24, "")]                                         // entame : tout est permis
    [InlineData(15, 9, 10, new[] { 11, 24, 1 }, 24, "Vous devez fournir la couleur demandée")]
    [InlineData(15, 9, 10, new[] { 11, 24, 1 }, 11, "")]                                    // fournir sans monter à la couleur
    [InlineData(15, 17, 10, new[] { 24, 1 }, 24, "Vous devez couper")]
    [InlineData(9, 16, 10, new[] { 24, 1 }, 24, "")]                                        // partenaire maître : défausse libre
    [InlineData(16, 9, 6, new[] { 2, 7, 24 }, 2, "Vous devez Couper et monter à l'atout")]
    [InlineData(16, 9, 6, new[] { 2, 7, 24 }, 7, "")]                                       // surcoupe
    [InlineData(16, 9, 5, new[] { 2, 24 }, 2, "")]                                          // sous-coupe sans atout plus fort
    [InlineData(16, 9, 5, new[] { 2, 24 }, 24, "Vous devez couper")]
    [InlineData(7, 1, 2, new[] { 6, 8, 24 }, 6, "Vous devez monter à l'atout")]
    [InlineData(7, 1, 2, new[] { 6, 8, 24 }, 8, "")]
    [InlineData(7, 1, 2, new[] { 6, 8, 24 }, 24, "Vous devez fournir la couleur demandée")]
    public void Siege4_PeutJouerSelonCouleurAtoutEtPartenaire(int c1, int c2, int c3, int[] main, int carte, string attendu)
    {
        Pli(c1, c1, c2, c3, 0);
        Belote.Joueur_Main4.AddRange(main);

        Assert.Equal(attendu, Belote.Testjoueur(4, Belote.Joueur_Main4.IndexOf(carte)));
    }

    [Theory]
    [InlineData(1, new[] { 15, 12, 11, 14 }, 2)]   // à la couleur, le 10 bat le roi
    [InlineData(1, new[] { 9, 24, 10, 32 }, 3)]    // une autre couleur non atout ne prend pas
    [InlineData(1, new[] { 16, 1, 12, 24 }, 2)]    // le 7 d'atout coupe l'as
    [InlineData(1, new[] { 16, 2, 6, 12 }, 3)]     // surcoupe
    [InlineData(1, new[] { 8, 3, 4, 7 }, 2)]       // à l'atout, le 9 bat l'as, le 10 et le roi
    [InlineData(1, new[] { 3, 8, 5, 4 }, 3)]       // le valet d'atout bat tout
    [InlineData(3, new[] { 16, 20, 17, 18 }, 2)]   // entame du siège 3 à pique
    public void MaitreDuPli(int entameur, int[] pli, int attendu)
    {
        Pli(pli[entameur - 1], pli);

        Assert.Equal(attendu, Belote.JoueurMaitrePlis());
    }

    // Cartes ramassées par Nous ("1-8,13" : cartes 1 à 8 et 13) ; le reste va à Eux.
    static void Donne(int preneur, int belote, string nous, int dernier)
    {
        List<int> cartes = nous.Split(',', StringSplitOptions.RemoveEmptyEntries)
            .SelectMany(p => { int[] b = p.Split('-').Select(int.Parse).ToArray(); return Enumerable.Range(b[0], b[^1] - b[0] + 1); }).ToList();
        Belote.Jeu_Cartes_RamasseesVide();
        Belote.jeu_Cartes_Ramassees_Nous.AddRange(cartes);
        Belote.jeu_Cartes_Ramassees_Eux.AddRange(Enumerable.Range(1, 32).Except(cartes));
        Belote.jeu_Preneur = preneur; Belote.jeu_BeloteAnnonceeParJoueurNum = belote; Belote.jeu_TourNum = 8;
        Pli(32, 0, 0, 0, 0); Belote.jeu_Plis_Encours[dernier - 1] = 32; // dix de der au siège dernier
        Belote.CompteLesPoints();
        Belote.CalculePointsFinauxRealises();
    }

    [Theory]
    [InlineData(1, 0, "1-16", 1, 102, 60)]          // faite : 62 + 30 + 10 de der
    [InlineData(1, 0, "1-8", 1, 0, 162)]            // dedans avec 72
    [InlineData(1, 0, "1-32", 1, 252, 0)]           // capot
    [InlineData(1, 0, "", 2, 0, 252)]               // preneur mis capot
    [InlineData(1, 3, "1-8", 1, 92, 90)]            // 72 + belote 20 > 91 : faite, belote comptée
    [InlineData(1, 2, "1-8,13,14,16", 1, 0, 182)]   // 88 < 91 avec la belote adverse : dedans, 162 + 20
    [InlineData(1, 1, "1-8,13-15", 2, 20, 91)]      // 71 + belote 20 = 91 : litige, la défense garde ses 91
    [InlineData(2, 0, "1-16", 1, 162, 0)]           // preneur Eux dedans avec 60
    public void PointsDeLaDonne(int preneur, int belote, string nous, int dernier, int attenduNous, int attenduEux)
    {
        Donne(preneur, belote, nous, dernier);

        Assert.Equal((attenduNous, attenduEux), (Belote.jeu_MenePointsNous, Belote.jeu_MenePointsEux));
        Assert.Equal((attenduNous, attenduEux), (Belote.jeu_PtsGlobalNous, Belote.jeu_PtsGlobalEux));
    }

    [Fact]
    public void Litige_81_VaAuGagnantDeLaDonneSuivante()
    {
        Donne(1, 0, "1-9,13-15", 1);   // 62 + 9 + 10 = 81 partout
        Assert.Equal((0, 81, 81), (Belote.jeu_MenePointsNous, Belote.jeu_MenePointsEux, Belote.jeu_PtsEnLitige));

        Donne(1, 0, "1-16", 1);        // faite 102 à 60, plus le litige
        Assert.Equal((183, 60, 0), (Belote.jeu_MenePointsNous, Belote.jeu_MenePointsEux, Belote.jeu_PtsEnLitige));
        Assert.Equal((183, 141), (Belote.jeu_PtsGlobalNous, Belote.jeu_PtsGlobalEux));
    }

    [Fact]
    public void ScoresFinaux_EgaliteAvecBelote_LaDefenseGardeSesPoints()
    {
        // Preneur 91, défense 71 et la belote : égalité à 91, la défense garde ses 71 plus 20.
        Assert.Equal(new[] { 0, 91 }, ReglesIA.ScoresFinaux(91, 71, 5, 3, 1, 2));
    }

    // Le siège 2 (partenaire) entame, le siège 3, preneur sur la carte qu'il pose, joue ensuite ;
    // le siège 4 n'a que les cartes légales comme réponse.
    [Theory]
    [InlineData(NiveauIA.Niveau1, 16, 6, new[] { 2, 7, 8, 17, 20, 24, 25, 26 }, new[] { 7, 8 })]  // as de coeur coupé : surcouper
    [InlineData(NiveauIA.Niveau2, 16, 6, new[] { 2, 7, 8, 17, 20, 24, 25, 26 }, new[] { 7, 8 })]
    [InlineData(NiveauIA.Niveau1, 8, 1, new[] { 2, 3, 5, 17, 20, 24, 25, 26 }, new[] { 3, 5 })]   // atout entamé : monter sur l'as
    [InlineData(NiveauIA.Niveau2, 8, 1, new[] { 2, 3, 5, 17, 20, 24, 25, 26 }, new[] { 3, 5 })]
    public void IA_JoueUneCarteLegale(NiveauIA niveau, int entame, int c3, int[] main, int[] legales)
    {
        IA.ConfigureJoueur(4, niveau);
        Belote.jeu_Preneur = 3; Belote.jeu_CarteProposee = c3; Belote.jeu_TourNum = 1;
        Pli(entame, 0, entame, c3, 0);
        Belote.jeu_JoueurEnCours = 4;
        Belote.Joueur_Main4.AddRange(main);

        Assert.Contains(IA.GetCarteAjouer(4), legales);
    }

    [Theory]
    [InlineData(NiveauIA.Niveau1, 1, new[] { 3, 8, 16, 24, 32 }, 5, 1)]    // valet retourné, 9 et as d'atout, trois as
    [InlineData(NiveauIA.Niveau2, 1, new[] { 3, 8, 16, 24, 32 }, 5, 1)]
    [InlineData(NiveauIA.Niveau1, 1, new[] { 9, 18, 19, 25, 26 }, 1, 0)]   // rien : passe
    [InlineData(NiveauIA.Niveau2, 1, new[] { 9, 18, 19, 25, 26 }, 1, 0)]
    [InlineData(NiveauIA.Niveau1, 2, new[] { 16, 19, 20, 21, 24 }, 1, 3)]  // second tour : valet, 9, as, 10 de pique
    [InlineData(NiveauIA.Niveau2, 2, new[] { 16, 19, 20, 21, 24 }, 1, 3)]
    public void IA_Enchere(NiveauIA niveau, int tour, int[] main, int retournee, int atoutAttendu)
    {
        IA.ConfigureJoueur(2, niveau);
        Belote.Joueur_Main2.AddRange(main);
        Belote.jeu_CarteProposee = retournee;

        Assert.Equal(atoutAttendu == 0 ? 0 : 2, IA.ChoisiSiPrends(2, tour));
        Assert.Equal(atoutAttendu, Belote.jeu_CoulAtout);
    }
}
