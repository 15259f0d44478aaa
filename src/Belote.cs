/*
 * Runs a four-player Belote game as one static class whose public static fields hold all game
 * state: the deck, four hands, the current trick, each team's collected cards, trump, taker and
 * scores. Cards are numbers 1 to 32. CarteCoul and CarteVal derive suit and face from that number,
 * and CartePts and CarteRang turn it into points and trick rank under jeu_CoulAtout, so trump must
 * be set before any scoring or comparison. JoueCarte checks each play with Testjoueur, while
 * JoueurMaitrePlis and AjoutePliDansPile read jeu_Plis_Encours and so must run before
 * PlisEnCoursVide clears it. After the last trick, CompteLesPoints totals the piles and
 * CalculePointsFinauxRealises applies threshold, capot, tie pot and belote before adding to the
 * game totals. Seats 1 and 3 form Nous, and 2 and 4 form Eux.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public static class Belote
{   
	public static int jeu_Speed =2;
	public enum PartieType { Gt_Automatique, Gt_Normal }
    public enum PartieRotType { Ro_horaire,Ro_antihoraire }
    /// <summary>
    /// Gt_12Donnes ends the game on deal count; NouvellePartie maps every other value to a points
    /// target stored in jeu_PointsPourGagnerPartie.
    /// </summary>
    public enum PartiePoints 
	{
		Gt_12Donnes,
		Gt_500Points, 
		Gt_1000Points, 
		Gt_1500Points, 
		Gt_2000Points, 
		Gt_5000Points 
	}

    public static bool jeu_MelangeAchaqueDonne = false;
    public static bool jeu_SonDuJeu = true;
    /// <summary>
    /// Step of +1 or -1 that the Avance methods add to a seat number, wrapping 5 to 1 and 0 to 4;
    /// NouvellePartie sets it from PartieRotType.
    /// </summary>
    public static int jeu_SensRotation = 1; 
    public static bool jeu_MontreScoreFindeMene = false;
    /// <summary>
    /// Deck by position: slots 1 to 32 hold card numbers and slot 0 is never written, which is why
    /// every loop over it starts at 1.
    /// </summary>
    public static int[] jeu_Pile = new int[33];
    public static int jeu_JoueurRecevantLaDonne;
    public static int jeu_Preneur;
    public static int jeu_TourNum;
    public static int jeu_MeneNum;
    public static int jeu_MenePointsNous;
    public static int jeu_MenePointsEux;
    public static int jeu_PlisRealisesNous;
    public static int jeu_PlisRealisesEux;
    public static int jeu_PtsGlobalNous;
    public static int jeu_PtsGlobalEux ;
    /// <summary>
    /// Pot of tied points that survives between deals: CalculePointsFinauxRealises adds 81 on each
    /// tie and later pays the whole pot to the next team its result marks, then resets it to 0.
    /// </summary>
    public static int jeu_PtsEnLitige ;
    public static int jeu_Coup;
    /// <summary>
    /// Trump suit 1 to 4, or 0 while none is chosen; CartePts, CarteRang, JoueurMaitrePlis and
    /// Testjoueur all read this field.
    /// </summary>
    public static int jeu_CoulAtout;
    public static int jeu_CarteProposee;
    /// <summary>
    /// Card led to the current trick; its suit is the suit to follow in Testjoueur and the only
    /// plain suit that can win in JoueurMaitrePlis.
    /// </summary>
    public static int jeu_Carte_PremierePosee;
    public static int jeu_Carte_Choisie;
    /// <summary>
    /// Current trick by seat: slot JNum-1 holds the card player JNum played, or 0 while that player
    /// has not played yet.
    /// </summary>
    public static int[] jeu_Plis_Encours = new int[4];
    /// <summary>
    /// Cards collected by each team, four per trick in seat order; deal points, trick counts and
    /// the "already played" checks in CarteEstPassee and AtoutsEncoreDehors all derive from these
    /// lists.
    /// </summary>
    public static List<int> jeu_Cartes_Ramassees_Eux = new List<int>();
    public static List<int> jeu_Cartes_Ramassees_Nous = new List<int>();
    /// <summary>
    /// Targets overwritten by NouvellePartie; the 12-deal mode sets the points target so high that
    /// the deal cap decides the game.
    /// </summary>
    public static int jeu_PointsPourGagnerPartie = 1000;
    public static int jeu_MeneMaxPourGagnerPartie= 12;
    public static int jeu_AnnoncesValeur_Belote=20;
    /// <summary>
    /// Lines describing deal results; CompteLesPoints and CalculePointsFinauxRealises append to it
    /// and this class never clears it.
    /// </summary>
    public static List<string> jeu_ResultatPartieTexte= new List<string>();
    public static string jeu_ResultatPartieTexteResumeCourt="";
    /// <summary>
    /// Seat that announced belote: 1 or 3 credits Nous, 2 or 4 credits Eux, and any other value
    /// means no belote in CalculePointsFinauxRealises.
    /// </summary>
    public static int jeu_BeloteAnnonceeParJoueurNum;
    /// <summary>
    /// Indexed by seat number 1 to 4 with slot 0 unused; MainsVide resets all five slots.
    /// </summary>
    public static bool[] jeu_Analyse_JoueurAplusAtout = new bool[5];
    public static int[] jeu_Analyse_JoueurA_FaitAppel = new int[5];
    public static PartieType Jeu_PartieType;
    public static int jeu_DonneurEnCours = 1;
    public static int jeu_JoueurEnCours;
    /// <summary>
    /// Hands of seats 1 to 4, reached by number through RenvoieTableauMain; Main_OrdonneJeu sorts
    /// only the first.
    /// </summary>
    public static List<int> Joueur_Main1= new List<int>();
    public static List<int> Joueur_Main2= new List<int>();
    public static List<int> Joueur_Main3= new List<int>();
    public static List<int> Joueur_Main4= new List<int>();
   
    /// <summary>
    /// Steps back with wrap: 1 gives 4, otherwise joueur - 1; unlike AvanceJoueurEnCours it ignores
    /// jeu_SensRotation.
    /// </summary>
    public static int JoueurPrecedent(int joueur)
    {
        return (joueur - 1 == 0) ? 4 : joueur - 1;
    }

    /// <summary>
    /// (joueur % 4) + 1 maps 1 to 2, 2 to 3, 3 to 4 and 4 to 1; it also ignores jeu_SensRotation.
    /// </summary>
    public static int JoueurSuivant(int joueur)
    {
        return (joueur % 4) + 1;
    }

    /// <summary>
    /// Fixed mapping to the next seat whatever the rotation direction; the left opponent below is
    /// likewise always the previous seat.
    /// </summary>
    public static int JoueurOpposantDroit(int joueur)
    {
        return JoueurSuivant(joueur);
    }
    public static int JoueurOpposantGauche(int joueur)
    {
        return JoueurPrecedent(joueur);
    }

    /// <summary>
    /// Fills the deck in order, then shuffles it; the order matters, since shuffling first would
    /// only swap zeros.
    /// </summary>
    public static void ClassBelote()
    {
        Debug.Log("Initialisation de la classe belote");
        CreationDuPaquet();
        Melange();
    }
  
    /// <summary>
    /// Sets game mode, target and rotation from the three choices. The deal cap is first set to
    /// 200, and only the 12-deal mode lowers it to 12. A value matched by no branch leaves the
    /// previous field unchanged.
    /// </summary>
    public static void NouvellePartie(PartieType Gm, PartieRotType Rt, PartiePoints Pts)
    {
        jeu_MeneMaxPourGagnerPartie = 200;
        if (Gm == PartieType.Gt_Automatique)
        {
            Debug.Log("Création de partie automatique");
            Jeu_PartieType = Gm;
        }
        else if (Gm == PartieType.Gt_Normal)
        {
            Debug.Log("Création de partie nomale");
            Jeu_PartieType = Gm;
        }

        if (Pts == PartiePoints.Gt_12Donnes)
        {
            Debug.Log("Création de partie 12 Donnes");
            jeu_PointsPourGagnerPartie = 50000;
            jeu_MeneMaxPourGagnerPartie = 12; // la partie est terminee à 12 donnes
           
        }
        else if (Pts == PartiePoints.Gt_500Points)
        {
            Debug.Log("Création de partie 500 Points");
            jeu_PointsPourGagnerPartie = 500;
        }
        else if (Pts == PartiePoints.Gt_1000Points)
        {
            Debug.Log("Création de partie en 1000 Points");
            jeu_PointsPourGagnerPartie = 1000;
        }
        else if (Pts == PartiePoints.Gt_1500Points)
        {
            Debug.Log("Création de partie 1500 Points");
            jeu_PointsPourGagnerPartie = 1500;
        }
        else if (Pts == PartiePoints.Gt_2000Points)
        {
            Debug.Log("Création de partie 2000 Points");
            jeu_PointsPourGagnerPartie = 2000;
        }
        else if (Pts == PartiePoints.Gt_5000Points)
        {
            Debug.Log("Création de partie 5000 Points");
            jeu_PointsPourGagnerPartie = 5000;
        }

        // Clockwise stores -1 and anticlockwise +1; the Avance methods add this step, so with -1
        // seat 1 is followed by 4, then 3 and 2.
        if (Rt == PartieRotType.Ro_horaire)
        {
            Debug.Log("      Sens horaire");
            jeu_SensRotation = -1;
        }
        else if (Rt == PartieRotType.Ro_antihoraire)
        {
            Debug.Log("      Sens anti-horaire");
            jeu_SensRotation = +1;
        }

    }
 
    /// <summary>
    /// Writes card n into slot n for slots 1 to 32, giving an unshuffled deck ordered by suit, then
    /// by face.
    /// </summary>
    public static void CreationDuPaquet()
    {
        for (int ind = 1; ind < 33; ind++){jeu_Pile[ind] = ind; }
        Debug.Log("Paquet Créé");
    }

    /// <summary>
    /// Swaps random pairs of positions in 1 to 32; integer Random.Range excludes its upper bound,
    /// so 33 is never drawn. The loop test calls Random.Range again at each pass, so the number of
    /// swaps varies rather than being fixed at the start. A pair with p1 equal to p2 leaves the
    /// deck unchanged.
    /// </summary>
    public static void Melange()
    {
        for (int loop = 1; loop < UnityEngine.Random.Range(100, 300); loop++)
        {
            int p1 = UnityEngine.Random.Range(1, 33);
            int p2 = UnityEngine.Random.Range(1, 33);
            int temp = jeu_Pile[p1];
            jeu_Pile[p1] = jeu_Pile[p2];
            jeu_Pile[p2] = temp;
        }
        Debug.Log("Paquet Mélangé");
    }

    /// <summary>
    /// Cuts at position p, which is 3 to 29 because the upper bound is excluded: slots p to 32 move
    /// to the top and slots 1 to p-1 follow. With p = 10, slots 10 to 32 become 1 to 23, the old
    /// slots 1 to 9 become 24 to 32, and the method returns 23, the size of the block moved up.
    /// Array.Copy writes back exactly slots 1 to 32.
    /// </summary>
    public static int Coupe()
    {
        int loop = 0;
        int[] temp = new int[33];
        int p = UnityEngine.Random.Range(3, 30);// le paquet de 32 en 2 coupé aux alentours de la moitie et entre 3 et 30
        int item = 0;
        loop = p;
        while(loop<33)
        {
            item++;
            temp[item] = jeu_Pile[loop];
            loop++;
        }
        loop = 1;
        while (loop < p)
        {
            item++;
            temp[item] = jeu_Pile[loop];
            loop++;
        }
        Array.Copy(temp, 1, jeu_Pile, 1, 32);     
        Debug.Log("Paquet Coupé");
        return 33 - p;
    }

    /// <summary>
    /// Clears the four trick slots. JoueCarte refuses a card for a seat whose slot is non-zero, so
    /// this must run between tricks, after the winner has been found and AjoutePliDansPile has read
    /// the slots.
    /// </summary>
    public static void PlisEnCoursVide()
    {
        for(int loop = 0; loop<4;loop++){ jeu_Plis_Encours[loop]=0;}
        
    }

    /// <summary>
    /// Empties the four hands in place, keeping the same list objects, and resets the per-seat
    /// analysis arrays, including slot 0.
    /// </summary>
    public static void MainsVide()
    {
        MemoireIA.Reinitialiser(); // La mémoire de cartes vues est propre à chaque donne
        Joueur_Main1.Clear();
        Joueur_Main2.Clear();
        Joueur_Main3.Clear();
        Joueur_Main4.Clear();
        for (int loop = 0; loop < 5; loop++)
        {
            jeu_Analyse_JoueurAplusAtout[loop] = false;
            jeu_Analyse_JoueurA_FaitAppel[loop] = 0;            
        }
    }

    /// <summary>
    /// Must run before a new deal's tricks are collected, since CarteEstPassee, Carte_Maitre and
    /// AtoutsEncoreDehors treat every card in these lists as already played.
    /// </summary>
    public static void Jeu_Cartes_RamasseesVide()
    {
        jeu_Cartes_Ramassees_Eux.Clear();
        jeu_Cartes_Ramassees_Nous.Clear();
    }
     
    /// <summary>
    /// Validates, then records a play. The checks are joined with ||, which stops at the first true
    /// test, so Testjoueur only sees an index already known to be in the hand. A wrong seat, a card
    /// outside 1 to 32, a card not held, a seat that already played this trick, or a rule breach
    /// each throw InvalidOperationException before any state changes.
    /// </summary>
    public static void JoueCarte(int JNum, int Carte)
    {
        // Looked up before the checks because the hand test and Testjoueur both need it; -1 means
        // the player does not hold the card.
        int IndexInMain = PositionDansMainCarteNumero(JNum, Carte);

        if (JNum != jeu_JoueurEnCours
            || Carte < 1
            || Carte > 32
            || IndexInMain < 0
            || jeu_Plis_Encours[JNum - 1] != 0
            || Testjoueur(JNum, IndexInMain) != "")
        {
            throw new InvalidOperationException("Pose de carte invalide : joueur " + JNum + ", carte " + Carte);
        }

        // Reached only after validation: the card goes to MemoireIA.ObserverCarte, then into the
        // seat's trick slot, then out of the hand.
        MemoireIA.ObserverCarte(JNum, Carte);
        jeu_Plis_Encours[JNum - 1] = Carte;
        EnleveCarteJoueeDeLaMain(JNum, Carte);
    }

    /// <summary>
    /// RenvoieTableauMain returns the player's own list, so Remove already edits the hand and the
    /// reassignments store the same object back. List.Remove drops only the first match and does
    /// nothing when the card is absent; for a seat outside 1 to 4 the edit lands in a throwaway
    /// empty list.
    /// </summary>
    public static void EnleveCarteJoueeDeLaMain(int JNum, int Carte)
    {

        List<int> MainTemp = RenvoieTableauMain(JNum);
        MainTemp.Remove(Carte);
        if (JNum == 1) { Joueur_Main1 = MainTemp; }
        if (JNum == 2) { Joueur_Main2 = MainTemp; }
        if (JNum == 3) { Joueur_Main3 = MainTemp; }
        if (JNum == 4) { Joueur_Main4 = MainTemp; }
    }

    /// <summary>
    /// Uses two passes: the first counts matches to size the result exactly, the second copies
    /// every other element in order. The input array is left untouched; {5, 3, 5, 2} with id 5
    /// gives {3, 2}, and no match gives a same-length copy.
    /// </summary>
    public static int[] RemoveValueFromArray(int[] array, int id) 
    {
        int n = 0, i = 0;
        for (int j = 0; j < array.Length; j++)
        {
            if (array[j] == id)
                n++;
        }
        int[] temp = new int[(array.Length - n)];
        for (int j = 0; j < array.Length; j++)
        {
            if (array[j] != id)
            {
                temp[i] = array[j];
                i++;
            }
        }
        return temp;
    }

    /// <summary>
    /// Appends all four trick slots, empty ones included, to the winning team's pile by seat: 1 or
    /// 3 to Nous, 2 or 4 to Eux. Any other value, such as the 0 JoueurMaitrePlis returns for an
    /// empty trick, adds nothing.
    /// </summary>
    public static void AjoutePliDansPile(int JMaitre)
    {
        if ((JMaitre == 1) || (JMaitre == 3))
        {
            for (int loop = 0; loop < 4; loop++){jeu_Cartes_Ramassees_Nous.Add(jeu_Plis_Encours[loop]);}
        }
        if ((JMaitre == 2) || (JMaitre == 4))
        {
            for (int loop = 0; loop < 4; loop++){jeu_Cartes_Ramassees_Eux.Add(jeu_Plis_Encours[loop]);}
        }
    }

    /// <summary>
    /// Recomputes from scratch on each call. Points are summed over each pile with CartePts under
    /// the current trump, and the trick counters first count cards. An empty pile leaves both
    /// values at 0.
    /// </summary>
    public static void CompteLesPoints()
    {
        int point = 0;
        jeu_MenePointsNous = 0;
        jeu_MenePointsEux = 0;
        jeu_PlisRealisesNous = 0;
        jeu_PlisRealisesEux = 0;
        foreach (int c in jeu_Cartes_Ramassees_Nous)
        {
            point=point+CartePts(c);
            jeu_MenePointsNous = point;
            jeu_PlisRealisesNous = jeu_PlisRealisesNous + 1;
        }
        point = 0;
        foreach (int c in jeu_Cartes_Ramassees_Eux)
        {
            point = point + CartePts(c);
            jeu_MenePointsEux = point;
            jeu_PlisRealisesEux= jeu_PlisRealisesEux+1;
        }
        // On the eighth trick the winner is read from jeu_Plis_Encours, so this must run before
        // PlisEnCoursVide; otherwise JoueurMaitrePlis returns 0 and neither team gets the 10. Card
        // points total 152 (three plain suits of 30 plus trump worth 62), so a deal is worth 162
        // with the bonus.
        if (jeu_TourNum == 8)
        {
            jeu_ResultatPartieTexte.Add(
                String.Format("Points des plis · Nous {0} · Eux {1}",
                              jeu_MenePointsNous,
                              jeu_MenePointsEux));
            if ((JoueurMaitrePlis() == 2) || (JoueurMaitrePlis() == 4))
            {
                jeu_MenePointsEux = jeu_MenePointsEux + 10;
                jeu_ResultatPartieTexte.Add("Dix de der pour eux (+10)");
            }
            if ((JoueurMaitrePlis() == 1) || (JoueurMaitrePlis() == 3))
            {
                jeu_MenePointsNous = jeu_MenePointsNous + 10;
                jeu_ResultatPartieTexte.Add("Dix de der pour nous (+10)");
            }
        }
        // Four cards per trick, so 12 collected cards give 3 tricks; the float product is
        // truncated toward zero.
        jeu_PlisRealisesNous = (int)(jeu_PlisRealisesNous * 0.25F); // Avec 4 on a les numero de plis realisés et pour connaitre
        jeu_PlisRealisesEux = (int)(jeu_PlisRealisesEux * 0.25F);   // les numeros en fin de partie
    }

    /// <summary>
    /// Turns raw deal points into deal scores and adds them to the game totals. It expects
    /// jeu_MenePointsNous/Eux to already include the last-trick bonus and jeu_PlisRealisesNous/Eux
    /// to hold trick counts, as CompteLesPoints leaves them. Each case appends a line to
    /// jeu_ResultatPartieTexte.
    /// </summary>
    public static void CalculePointsFinauxRealises()
    {
        int MenePointsEuxTemp = 0;
        int MenePointsNousTemp = 0;
        int IsCapotEux = 0;
        int IsCapotNous = 0;

        int IsDedansEux = 0;
        int IsDedansNous = 0;

        int IsPassageNous = 0;
        int IsPassageEux = 0;

        int IsCapot712PourNous = 0;
        int IsCapot712PourEux = 0;

        int MaxSommePointPlisJoueurNous = 0;
        int MaxSommePointPlisJoueurEux = 0;

       

        // Raised to 91 when either team announced belote; the taker's own 20, if it announced, is
        // added to its points before each comparison.
        int SeuilPassageSaut = 81;

        bool MelangePasseEux = false;//donc casser
        bool MelangePasseNous = false;//donc casser

        int[] Joueurs_PourNous = { 1, 3 };
        int[] Joueurs_PourEux = { 2, 4 };

        int ValAnnonceBeloteNous=0;
        int ValAnnonceBeloteEux = 0;

        if (Joueurs_PourNous.Contains(jeu_BeloteAnnonceeParJoueurNum))
        {
            SeuilPassageSaut = 91;
            ValAnnonceBeloteNous = jeu_AnnoncesValeur_Belote;
        }
        if (Joueurs_PourEux.Contains(jeu_BeloteAnnonceeParJoueurNum))
        {
            SeuilPassageSaut = 91;
            ValAnnonceBeloteEux = jeu_AnnoncesValeur_Belote;
        }


        // Taker on the Nous side. The five tests split the taker's points plus belote into 0,
        // short, exact tie, made, and all 162, so at most one applies.
        if (jeu_Preneur ==1 || jeu_Preneur == 3)
        {
            // Taker scored nothing: the defenders get 252 if the taker won no trick, otherwise
            // 162, and the taker gets 0.
            if (jeu_MenePointsNous == 0)
            {
                if (jeu_PlisRealisesNous == 0)
                {
                    MenePointsEuxTemp = 252; // le capot du preneur
                    jeu_ResultatPartieTexte.Add("Capot preneur\n");
                }
                else 
                {
                    MenePointsEuxTemp = 162; // le 162 du preneur
                    jeu_ResultatPartieTexte.Add("Nous sommes dedans avec 0 point, mais au moins un pli\n");
                }           
                IsDedansNous++;
                MelangePasseEux = true;

            }
            // Taker fell short: defenders take 162 and the taker 0. Example without belote: 70
            // points gives 81 - 70 = 11, shown as "dedans de 11 points".
            if ((jeu_MenePointsNous >= 1) && ((jeu_MenePointsNous + ValAnnonceBeloteNous) <= SeuilPassageSaut - 1))
            {
                int NbrPointsDedans = (SeuilPassageSaut - ((jeu_MenePointsNous + ValAnnonceBeloteNous)));
                MenePointsEuxTemp = 162; // le 162 du preneur
                IsDedansNous++;
                MelangePasseEux = true;
                jeu_ResultatPartieTexte.Add("Nous sommes dedans de " + LibellePoints(NbrPointsDedans));
            }
            // An exact tie (81, or 91 with belote) gives the defenders their own card points. The
            // taker's 81 is added to jeu_PtsEnLitige and goes to the next team marked in MelangePasse.
            if ((jeu_MenePointsNous + ValAnnonceBeloteNous) == SeuilPassageSaut)
            {
                MenePointsEuxTemp = jeu_MenePointsEux;
                jeu_PtsEnLitige = jeu_PtsEnLitige + 81;
                jeu_ResultatPartieTexte.Add("Nous sommes en litige\n");
            }
            // Contract made: both teams keep their own card points. Example: 100 points without
            // belote is "passé de 19"; with our belote the threshold is 91 and 100 + 20 - 91 = 29.
            if ((jeu_MenePointsNous + ValAnnonceBeloteNous) > SeuilPassageSaut && jeu_MenePointsNous <= 161)
            {
                MenePointsNousTemp = jeu_MenePointsNous;
                MenePointsEuxTemp = jeu_MenePointsEux;


                int NbrPointsAuPasse = (jeu_MenePointsNous + ValAnnonceBeloteNous) - SeuilPassageSaut;
                                    
                IsPassageNous++;
                IsDedansEux++; //
                MelangePasseNous = true;//donc casser
                jeu_ResultatPartieTexte.Add("Nous sommes passés de " + LibellePoints(NbrPointsAuPasse));
            }
            // All 162 points: 252 if the defenders won no trick, otherwise 162, while the
            // defenders keep 0 because their tricks held no points.
            if (jeu_MenePointsNous == 162)
            {
                MelangePasseNous = true;
                if (jeu_PlisRealisesEux == 0)
                {
                    MenePointsNousTemp = 252; // le capot
                    IsCapotEux++;
                    jeu_ResultatPartieTexte.Add("Nous avons fait capot\n");
                }
                else
                {
                    MenePointsNousTemp = 162;
                    IsPassageEux++;
                    IsDedansEux++;
                    MelangePasseNous = true;
                    jeu_ResultatPartieTexte.Add("Presque capot, un pli pour eux\n");
                }
            }
        }
        // Same five cases as the branch above, with Nous and Eux swapped.
        if (jeu_Preneur == 2 || jeu_Preneur == 4)
        {
            if (jeu_MenePointsEux == 0)
            {
                if (jeu_PlisRealisesEux == 0) 
                {
                    MenePointsNousTemp = 252; // le capot du preneur
                    jeu_ResultatPartieTexte.Add("Capot preneur\n");
                }
                else 
                {
                    MenePointsNousTemp = 162; // le 162 du preneur
                    jeu_ResultatPartieTexte.Add("Les adversaires sont dedans avec 0 point, mais au moins un pli\n");
                }   
                IsDedansEux++;
                MelangePasseNous = true;

            }
            if ((jeu_MenePointsEux >= 1) && ((jeu_MenePointsEux + ValAnnonceBeloteEux) <= SeuilPassageSaut - 1))
            {
                int NbrPointsDedans = (SeuilPassageSaut -((jeu_MenePointsEux + ValAnnonceBeloteEux )));
                MenePointsNousTemp = 162; // le 162 du preneur
                IsDedansEux++;
                MelangePasseNous = true;
                jeu_ResultatPartieTexte.Add("Les adversaires sont dedans de " + LibellePoints(NbrPointsDedans));
            }
            if ((jeu_MenePointsEux + ValAnnonceBeloteEux) == SeuilPassageSaut)
            {
                MenePointsNousTemp = jeu_MenePointsNous;
                jeu_PtsEnLitige = jeu_PtsEnLitige + 81;
                jeu_ResultatPartieTexte.Add("Les adversaires sont en litige\n");
            }
            if ((jeu_MenePointsEux + ValAnnonceBeloteEux) > SeuilPassageSaut && jeu_MenePointsEux <= 161)
            {
                MenePointsEuxTemp = jeu_MenePointsEux;
                MenePointsNousTemp = jeu_MenePointsNous;

                int NbrPointsAuPasse = (jeu_MenePointsEux + ValAnnonceBeloteEux) - SeuilPassageSaut;

                
                IsPassageEux++;
                IsDedansNous++;
                MelangePasseEux = true;
                jeu_ResultatPartieTexte.Add("Les adversaires sont passés de " + LibellePoints(NbrPointsAuPasse));
            }
            if (jeu_MenePointsEux == 162)
            {
                MelangePasseEux = true;
                if (jeu_PlisRealisesNous == 0)
                {
                    MenePointsEuxTemp = 252; // le capot
                    IsCapotNous++;
                    jeu_ResultatPartieTexte.Add("Les adversaires nous ont mis capot\n");
                }
                else
                {
                    MenePointsEuxTemp = 162; // le 162 
                    IsPassageNous++;
                    IsDedansNous++;
                    MelangePasseEux = true;
                    jeu_ResultatPartieTexte.Add("Presque capot, un pli pour nous\n");
                }
            }
        }
        // The short summary is the last line added so far. If jeu_Preneur is not 1 to 4, no case
        // writes a line, so this picks up an earlier line; on an empty list the indexer throws
        // ArgumentOutOfRangeException.
        jeu_ResultatPartieTexteResumeCourt = jeu_ResultatPartieTexte[jeu_ResultatPartieTexte.Count - 1];

        // The pot goes to the team whose result marked it above and is then reset; the two flags
        // are never both set in one call. On a tie neither flag is set, so the pot, including this
        // deal's 81, waits in jeu_PtsEnLitige for a later deal.
        if (jeu_PtsEnLitige >0)
        {
            if (MelangePasseNous)
            {
                MenePointsNousTemp = MenePointsNousTemp + jeu_PtsEnLitige;
                jeu_PtsEnLitige = 0;
                jeu_ResultatPartieTexte.Add("Litige versé à Nous\n");
            }
            if (MelangePasseEux)
            { 
                MenePointsEuxTemp = MenePointsEuxTemp + jeu_PtsEnLitige;
                jeu_PtsEnLitige = 0;
                jeu_ResultatPartieTexte.Add("Litige versé à Eux\n");
            }
        }

        // Belote counts for the announcing team even when that team is dedans: a taker dedans with
        // our belote ends at 0 + 20 against 162.
        if (Joueurs_PourNous.Contains(jeu_BeloteAnnonceeParJoueurNum))
        {
            MenePointsNousTemp = MenePointsNousTemp + jeu_AnnoncesValeur_Belote;
            jeu_ResultatPartieTexte.Add("Belote pour nous (+20)\n");
        }

        if (Joueurs_PourEux.Contains(jeu_BeloteAnnonceeParJoueurNum))
        {
            MenePointsEuxTemp = MenePointsEuxTemp + jeu_AnnoncesValeur_Belote;
            jeu_ResultatPartieTexte.Add("Belote pour eux (+20)\n");
        }

        // Deal results replace the raw points, so a second call on the same deal would rescore
        // already converted values and add them to the totals again.
        jeu_MenePointsEux = MenePointsEuxTemp;
        jeu_MenePointsNous = MenePointsNousTemp;

        jeu_PtsGlobalNous = jeu_PtsGlobalNous + MenePointsNousTemp;
        jeu_PtsGlobalEux = jeu_PtsGlobalEux + MenePointsEuxTemp;
    }   

    /// <summary>
    /// Rebuilds the deck from the collected piles, Nous first then Eux, keeping the order in which
    /// cards were collected. The two lists together must hold at least 32 cards or the indexer
    /// throws, so Jeu_Cartes_RamasseesVide has to come after this.
    /// </summary>
    public static void ReconstruitPiles()
    {
        List<int> NewPile = new List<int>();
        NewPile.AddRange(jeu_Cartes_Ramassees_Nous);
        NewPile.AddRange(jeu_Cartes_Ramassees_Eux);
        for (int ind=1;ind<33;ind++)
        {
            jeu_Pile[ind] = NewPile[ind-1];
        }
    }

    /// <summary>
    /// Steps the seat by jeu_SensRotation with wrap: 4 + 1 gives 1 and 1 - 1 gives 4.
    /// </summary>
    public static void AvanceJoueurEnCours()
    {
        jeu_JoueurEnCours = jeu_JoueurEnCours + jeu_SensRotation;
        if (jeu_JoueurEnCours > 4) { jeu_JoueurEnCours = 1; }
        if (jeu_JoueurEnCours < 1) { jeu_JoueurEnCours = 4; }

    }

    /// <summary>
    /// Same wrap as AvanceJoueurEnCours, applied to the seat receiving the deal.
    /// </summary>
    public static void AvanceJoueurRecevantLaDonne()
    {
        jeu_JoueurRecevantLaDonne = jeu_JoueurRecevantLaDonne + jeu_SensRotation;
        if (jeu_JoueurRecevantLaDonne > 4) { jeu_JoueurRecevantLaDonne = 1; }
        if (jeu_JoueurRecevantLaDonne < 1) { jeu_JoueurRecevantLaDonne = 4; }
    }

    /// <summary>
    /// Same wrap, applied to the dealer.
    /// </summary>
    public static void AvanceDonneur()
    {
        jeu_DonneurEnCours = jeu_DonneurEnCours + jeu_SensRotation;
        if (jeu_DonneurEnCours > 4) { jeu_DonneurEnCours = 1; }
        if (jeu_DonneurEnCours < 1) { jeu_DonneurEnCours = 4; }
    }

    /// <summary>
    /// Random take decision: it draws 1 to 99 and continues only above 50, a chance of 49 in 99. In
    /// round 1 trump becomes the proposed card's suit; in round 2 suits are drawn from 1 to 3 until
    /// one differs from the proposed suit. Any other round, or a low draw, leaves jeu_CoulAtout at
    /// 0 and returns 0. The field is cleared first, so this overwrites any trump already chosen.
    /// </summary>
    public static int ChoisiSiPrendsOld(int Joueur, int Tour)
    {
        jeu_CoulAtout = 0;
        int APrendre = 0;
        int tirage = UnityEngine.Random.Range(1, 100);
        if (tirage > 50)//pas malin
        {
            Debug.Log("Dans Fonction ChoisiSiPrends --" + tirage + "/50- Atout retenu ");
            if (Tour == 1)
            {
                jeu_CoulAtout = CarteCoul(jeu_CarteProposee); // atout 
            }
            if (Tour == 2)
            {
                while (APrendre == 0 || APrendre == CarteCoul(jeu_CarteProposee)) 
                { 
                    APrendre = UnityEngine.Random.Range(1, 4); 
                }
                jeu_CoulAtout = APrendre;
            }
        }
        if (jeu_CoulAtout > 0)
        {
            Debug.Log(Joueur + " Prends au tour " + Tour + " la carte " + CarteStr(jeu_CarteProposee) + " Donc atout " + CoulStr(jeu_CoulAtout));
            return Joueur;
        }
        else
        {          
            return 0; //renvoi 0 si passe
        }      
    }

    /// <summary>
    /// Returns the seat's own list, not a copy, so callers that add or remove change the hand; any
    /// other number gets a new empty list.
    /// </summary>
    public static List<int> RenvoieTableauMain(int Joueur)
    {
        List<int> Main = new List<int>();
        if (Joueur == 1) Main = Joueur_Main1;
        if (Joueur == 2) Main = Joueur_Main2;
        if (Joueur == 3) Main = Joueur_Main3;
        if (Joueur == 4) Main = Joueur_Main4;
        return Main;
    }

    /// <summary>
    /// Face 6 is the Dame and 7 the Roi in CarteStr's table; true only for those two cards of the
    /// current trump.
    /// </summary>
    public static bool JoueCarteRoiOuDameBelote(int C)
    {
        bool isRbOrDBelote = false;
        if (CarteVal(C) == 6 && CarteCoul(C) == jeu_CoulAtout) { isRbOrDBelote = true; }
        if (CarteVal(C) == 7 && CarteCoul(C) == jeu_CoulAtout) { isRbOrDBelote = true; }
        return isRbOrDBelote;
    }

   /// <summary>
   /// Counts trump Dame and Roi in the given cards; two or more means belote, which in a real hand
   /// means both cards.
   /// </summary>
   public static bool BeloteDansjeu(List<int> main, int CoulAtout)
    {
        {
            int NbrPourBelote = 0;
            foreach (int ca in main)       //  Compte les Belotes 
            {
                if ((CarteVal(ca) == 6) && (CarteCoul(ca) == CoulAtout)) { NbrPourBelote++; }
                if ((CarteVal(ca) == 7) && (CarteCoul(ca) == CoulAtout)) { NbrPourBelote++; }
            }
            if (NbrPourBelote >= 2) { return true; } else { return false; }
        }
    }

    /// <summary>
    /// Builds the French name from face and suit: card 13 has face (12 % 8) + 1 = 5 and suit 1 + 12
    /// / 8 = 2, giving "Le Valet de coeur". Numbers outside 1 to 32 return an error text instead of
    /// throwing.
    /// </summary>
    public static string CarteStr(int C) // C 1 a 32
     {
        string[] Couleur = { "", "carreau", "coeur", "pique", "trèfle" };
        string[] Valeur = { "", "Le Sept", "Le Huit", "Le Neuf", "Le Dix", "Le Valet", "La Dame", "Le Roi", "L'As" };
        if (C > 0 && C < 33)
        {
            int Val = CarteVal(C);
            int Coul = CarteCoul(C);
            string v = Valeur[Val];
            string s = Couleur[Coul];
            return v + " de " + s;
        }
        else { return "Carte inconnue valeur de C " + C; }
    }

    /// <summary>
    /// Out-of-range suits return an error text, so callers never throw on it.
    /// </summary>
    public static string CoulStr(int C)
    {
        string[] Couleur = { "", "carreau", "coeur", "pique", "trèfle" };
        if (C > 0 && C < 5)
        {
            string s = Couleur[C];
            return s;
        }
        else { return "Erreur Fonction ClassBelote CoulStr Renvoie Pas de Couleur " + C; }
    }

    /// <summary>
    /// Singular only for 1 and -1: 1 gives "1 point" and 0 gives "0 points".
    /// </summary>
    public static string LibellePoints(int points)
    {
        return points + ((points == 1 || points == -1) ? " point" : " points");
    }

    /// <summary>
    /// Indexes the names by jeu_Preneur, so it must be 0 to 4; 0 gives the empty string and any
    /// other value throws.
    /// </summary>
    public static string PreneurStr()
    {
        string[] Nom = { "", "Vous", "Joueur de droite", "Partenaire", "Joueur de gauche" };
        string s = Nom[jeu_Preneur];
        return s;
    }

    /// <summary>
    /// Cards run in blocks of eight per suit, so face is the position in the block, from 1 (Le
    /// Sept) to 8 (L'As); card 16 gives 8. Out of range gives 0.
    /// </summary>
    public static int CarteVal(int C)
    {
        if (C > 0 && C < 33)
        {
            return ((C - 1) % 8) + 1;
        }
        else { return 0;}
    }

    /// <summary>
    /// Indexed by face - 1, from Sept to As. Plain suits score 10 for the 10, 2, 3 and 4 for Valet,
    /// Dame and Roi, and 11 for the As; in trump the 9 becomes 14 and the Valet 20. Trump is read
    /// from the global jeu_CoulAtout.
    /// </summary>
    public static int CartePts(int C)
    {
        int[] PtsNormal = { 0, 0, 0, 10, 2, 3, 4, 11 };
        int[] PtsAtout = { 0, 0, 14, 10, 20, 3, 4, 11 };
        if (C > 0 && C < 33)
        {
            if (CarteCoul(C) == jeu_CoulAtout)
            {
                return PtsAtout[CarteVal(C) - 1];
            }
            else return PtsNormal[CarteVal(C) - 1];
        }
        else { return 0; }
    }

    /// <summary>
    /// Indexed directly by face, with slot 0 unused. Plain order is 7, 8, 9, Valet, Dame, Roi, 10,
    /// As (1 to 8); trump order is 7, 8, Dame, Roi, 10, As, 9, Valet (11 to 18). Every trump rank
    /// is above every plain rank, so comparing ranks alone lets trump beat any plain card.
    /// </summary>
    public static int CarteRang(int C)
    {
        int[] RangNormal = { 0, 1, 2, 3, 7, 4, 5, 6, 8 };
        int[] RangAtout = { 0, 11, 12, 17, 15, 18, 13, 14, 16 };
        if (C > 0 && C < 33)
        {
            if (CarteCoul(C) == jeu_CoulAtout)
            {
                return RangAtout[CarteVal(C)];
            }
            else return RangNormal[CarteVal(C)];
        }
        else { return 0; }
    }

    /// <summary>
    /// Suit 1 to 4 from the block of eight: cards 1 to 8 are suit 1 and 25 to 32 are suit 4; out of
    /// range gives 0.
    /// </summary>
    public static int CarteCoul(int C)
    {
        if (C > 0 && C < 33)
        {
            return (1 + ((C - 1) / 8));
        }
        else return 0;
    }

    /// <summary>
    /// Scans the four slots and keeps the highest rank among cards of trump or of the led suit;
    /// other cards count 0 and cannot win. Returns the seat (slot index + 1), or 0 if no card
    /// qualifies. An empty slot skips the rank update, leaving Rg at a value never above RgMaitre,
    /// so the winner is unchanged.
    /// </summary>
    public static int JoueurMaitrePlis() 
    {
        int loop, Maitre = 0, C = 0, Rg=0, RgMaitre = 0;
        Maitre = 0;
        for(loop = 0;loop < 4;loop++)
        {
            C = jeu_Plis_Encours[loop];
            if(C > 0 && C < 33)
            {
                if(CarteCoul(C) == jeu_CoulAtout || CarteCoul(C) == CarteCoul(jeu_Carte_PremierePosee))
                        { Rg = CarteRang(C);} 
                    else {Rg = 0;}
                }
            if (Rg > RgMaitre)
            {
                Maitre = loop + 1;
                RgMaitre = Rg;
            }
        }
        return Maitre;
    }

    /// <summary>
    /// Same scan as JoueurMaitrePlis, but returns the winning card number, or 0 if none.
    /// </summary>
    public static int CarteMaitrePlis() 
    {
        int loop, Maitre = 0, C = 0, Rg = 0, RgMaitre = 0;
        Maitre = 0;
        for (loop = 0; loop < 4; loop++)
        {
            C = jeu_Plis_Encours[loop];
            if (C > 0 && C < 33)
            {
                if (CarteCoul(C) == jeu_CoulAtout || CarteCoul(C) == CarteCoul(jeu_Carte_PremierePosee)) { Rg = CarteRang(C); } else { Rg = 0; }
            }
            if (Rg > RgMaitre)
            {
                Maitre = C;
                RgMaitre = Rg;
            }
        }
        return Maitre;
    }

    /// <summary>
    /// False for seats or suits out of range and for an empty hand.
    /// </summary>
    public static bool MainACoul(int JNum, int coul)
    {
        if (JNum > 0 && JNum < 5 && coul > 0 && coul < 5)
        {
            List<int> main = RenvoieTableauMain(JNum);
            foreach (int C in main)
            {
                if (CarteCoul(C) == coul) return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the winning seat only when the winning card is trump and the led suit is not,
    /// meaning the trick was cut; otherwise returns -1.
    /// </summary>
    public static int Numero_JoueurQuiaCoupeEtEstMaitre() // Utile pour les defausses
    {
        int JMaitre = JoueurMaitrePlis();
        int CMaitre = CarteMaitrePlis();
        int CouleurPremierePoseeTemp = CarteCoul(jeu_Carte_PremierePosee);
        int NumeroJoueurQuiACoupe = -1;
        bool bEstMaitreEtapeCoupe = false;
        if (CarteCoul(CMaitre) == jeu_CoulAtout && jeu_CoulAtout != CouleurPremierePoseeTemp)
        {
            bEstMaitreEtapeCoupe = true;
        }
      
        if (bEstMaitreEtapeCoupe)
        {
            NumeroJoueurQuiACoupe = JMaitre;
        }
        return NumeroJoueurQuiACoupe;
    }

    /// <summary>
    /// Walks point values 0 to 20 and, for each, the hand in order, returning the first card with
    /// that value in the wanted suit (coul 0 means any suit). The result is the lowest-scoring
    /// card, ties going to the earlier card in the list, or -1 if nothing matches. A Roi (4) and a
    /// 7 (0) of the suit give the 7.
    /// </summary>
    public static int Numero_Carte_DePlusFaibleValeur_Dans_Main(List<int> main, int coul)// un main pour chaque joueur // un main joué et coul=0 si pas de couleur
    {
        int taille = main.Count;
        int Num=-1;
        for (int jeu=0;jeu<=20;jeu++)
        {
            for (int loop = 0; loop < taille; loop++)
            {
                int c = main[loop];              
                if (coul == 0 && CartePts(c) == jeu)
                {
                    Num = c;
                    return Num;
                }
                if (CartePts(c) == jeu && coul == CarteCoul(c))
                {
                    Num = c;
                    return Num;               
                }
            }
        }
        return Num;
    }

    /// <summary>
    /// Picks a discard by the Coup value. It first finds a non-trump master card and the
    /// lowest-scoring card of that card's suit; with no master card, CarteCoul(-1) is 0, so the
    /// lowest card of the whole hand is taken instead. Candidates from the loop come only from
    /// suits that are neither trump nor led. Any Coup other than 3 or 4 returns -1.
    /// </summary>
    public static int Numero_Carte_A_Defausser_A_Autre_Couleur_SurPartenaire(List<int> mainTemp, int CouleurDemandee, int Coup)
    {
        int CarteMaitreDansMainTemp = Numero_Carte_Maitre_Dans_Main(mainTemp, 0);
        int CarteAvaleurNominaleLaPlusBasseDansMainTemp = Numero_Carte_DePlusFaibleValeur_Dans_Main(mainTemp,CarteCoul(CarteMaitreDansMainTemp));
        int CarteAVideSeule = 0;
        int CarteAPointsInutilesNonMaitrisesNonAtout = 0;
        int NumCarteChoisie = -1;
        int DixSeulDansMain = 0;
        {
            foreach (int c in mainTemp)
            {
                if (CarteCoul(c) != jeu_CoulAtout && CarteCoul(c) != CouleurDemandee)// dont la couleur n'est pas demandee pour le moment
                {
                    int LongueurTemp = mainTemp.Count(x => CarteCoul(x) == CarteCoul(c));// combien de cartes de cette couleur dans la main
                    if (LongueurTemp == 1)
                    {
                        // Carte seule dans sa couleur : on garde celle qui a le moins de points
                        if ((CarteAVideSeule == 0) || (CartePts(c) < CartePts(CarteAVideSeule)))
                        { CarteAVideSeule = c; }
                    }
                    if (LongueurTemp == 1 && CarteVal(c) == 4)
                    {
                        DixSeulDansMain = c;
                    }
                    if (CartePts(c) <= 10)
                    {
                        // on sort celle qui a le plus de points parmi celles qui en ont 10 au plus
                        if ((CarteAPointsInutilesNonMaitrisesNonAtout == 0) || (CartePts(c) > CartePts(CarteAPointsInutilesNonMaitrisesNonAtout)))
                        { CarteAPointsInutilesNonMaitrisesNonAtout = c; }
                    }
                }
            }
        }
        // The low card is dropped as a candidate when it is the master card itself or is worth
        // more than 4 points, such as a 10 or an As.
        if ((CarteMaitreDansMainTemp == CarteAvaleurNominaleLaPlusBasseDansMainTemp) || (CartePts(CarteAvaleurNominaleLaPlusBasseDansMainTemp)>4))
            CarteAvaleurNominaleLaPlusBasseDansMainTemp =0;   // la carte la plus basse est maitre dans la main ou a plus de 4 points
        string RenvoieDebug = "- Numero_Carte_A_Defausser_A_Autre_Couleur_SurPartenaire MainJouable="+ mainTemp+"\n";
        // Choix 1 - Le Coup 3 la carte de la plus basse valeur dans la couleur maitre
        if (Coup == 3)
        {           
            if ((NumCarteChoisie <= 0)&& CarteAvaleurNominaleLaPlusBasseDansMainTemp > 0)
            {
                RenvoieDebug = RenvoieDebug + "Coup 3   : Fait un appel a "+CoulStr(CarteCoul(CarteAvaleurNominaleLaPlusBasseDansMainTemp));
                NumCarteChoisie = CarteAvaleurNominaleLaPlusBasseDansMainTemp;
            }
            // Falls back to the lowest-scoring card alone in its suit, the first met on ties, when
            // the master suit gave no candidate.
            if ((NumCarteChoisie <= 0)&& CarteAVideSeule > 0)
            {
                RenvoieDebug = RenvoieDebug + "Coup 3   : Se défausse a couleur "+ CoulStr(CarteCoul(CarteAVideSeule));
                NumCarteChoisie = CarteAVideSeule;
            }
        }
        // Choix 2 - Le Coup 4 defausser un 10 seul dans sa couleur
        if (Coup == 4)
        {
            // Sheds a 10 alone in its suit first; if several qualify, the last one met in the hand
            // is kept.
            if ((NumCarteChoisie <= 0 ) && (DixSeulDansMain >0) )
            {
                RenvoieDebug = RenvoieDebug + "Coup 4   : Se défausse d'un 10 de couleur " + CoulStr(CarteCoul(DixSeulDansMain));
                NumCarteChoisie = DixSeulDansMain;
            }
            // Otherwise plays the highest-scoring eligible card worth at most 10, the first met on
            // ties.
            if ((NumCarteChoisie <= 0) && CarteAPointsInutilesNonMaitrisesNonAtout > 0)
            {
                RenvoieDebug = RenvoieDebug + "Coup 4   : Se défausse de certains points a couleur " + CoulStr(CarteCoul(CarteAPointsInutilesNonMaitrisesNonAtout));
                NumCarteChoisie = CarteAPointsInutilesNonMaitrisesNonAtout;
            }
        }

        return NumCarteChoisie;
    }
   
    /// <summary>
    /// Same walk as Numero_Carte_DePlusFaibleValeur_Dans_Main but stopping at ValMax. It returns
    /// the lowest-scoring matching card if that card is worth at most ValMax, else -1. With an As
    /// (11) and a Roi (4), ValMax 4 gives the Roi and ValMax 3 gives -1.
    /// </summary>
    public static int Numero_Carte_DePlusValeur_Max_Dans_Main(List<int> main, int coul,int ValMax)// un main pour chaque joueur
    {
        int taille = main.Count;
        int Num = -1;
        for (int jeu = 0; jeu <= ValMax; jeu++)
        {
            for (int loop = 0; loop < taille; loop++)
            {
                int c = main[loop];                
                if (coul == 0 && CartePts(c) == jeu)
                {
                    Num = c;
                    return Num;
                }
                if (CartePts(c) == jeu && coul == CarteCoul(c))
                {
                    Num = c;
                    return Num;
                }
            }
        }
        return Num;
    }

    /// <summary>
    /// Lowest-scoring card outside trump, first in hand order on ties; the bound of 20 covers plain
    /// points, which top out at 11. Returns -1 if the hand holds only trump.
    /// </summary>
    public static int Numero_Carte_DePlusFaibleValeur_Dans_MainNonAtout(List<int> main)// un main pour chaque joueur
    {
        int taille = main.Count;
        int Num = -1;
        for (int jeu = 0; jeu < 20; jeu++)
        {
            for (int loop = 0; loop < taille; loop++)
            {
                int c = main[loop];
                if (CarteCoul(c) != jeu_CoulAtout && CartePts(c) == jeu)
                {
                    Num = c;
                    return Num;
                }
            }
        }
        return Num;
    }

    /// <summary>
    /// Matches points, not face: valeur 0 finds the first 7, 8 or plain 9 alike, and 10 finds a 10.
    /// coul 0 means any suit; -1 if none matches.
    /// </summary>
    public static int Numero_Carte_Valeur_Dans_Main(List<int> main, int coul, int valeur) // un main pour chaque joueur // retourne la numero de carte d'une valeur nominale
    {
        int taille = main.Count;
        int Num = -1;
        for (int loop = 0; loop < taille; loop++)
        {
            int c = main[loop];
            if (coul == 0 && CartePts(c) == valeur) { Num = c; return c; }
            else
            {
                if (CartePts(c) == valeur && coul == CarteCoul(c))
                {
                    Num = c;
                    return c;
                }
            }
        }
        return Num; //renvoi -1 si pas trouvé
    }

    /// <summary>
    /// coul 0 returns the first master card outside trump; a positive coul returns the first master
    /// card of that suit, trump included when coul is trump. Returns -1 if none.
    /// </summary>
    public static int Numero_Carte_Maitre_Dans_Main(List<int> main, int coul) // Num = -1 si pas de carte maitre // Num = carte à jouer coul voulue ou pas coul=0
    {
       
        int Num = -1;
        for (int loop = 0; loop < main.Count; loop++) // On cherche pour toutes les carte de la main celle qui est maitre
        {
            int c = main[loop];            
            if ((coul == 0) && (Carte_Maitre(c) && CarteCoul(c) != jeu_CoulAtout))
            {
                Num = c;
                return Num;                
            }
            if (coul > 0 && Carte_Maitre(c) && CarteCoul(c) == coul)
            {
                Num = c;
                return Num;              
            }
        }
        return Num;
    }

    /// <summary>
    /// Among cards of suit coul for which ReglesIA.Bat returns true against the current winning
    /// card, keeps the lowest rank, giving the smallest card that takes the lead. Returns -1 when
    /// none does, including when no card of that suit is held.
    /// </summary>
    public static int Numero_Carte_Maitre_JusteAuDessus_Dans_Main(List<int> main, int coul)// Renvoi le numero de CARTE juste au dessus de la maitre du pli si on en est pas maitre
    {
        int carte = -1;
        int RangOpti = int.MaxValue;
        int MaitreEnCours = CarteMaitrePlis();
        foreach (int c in main)
        {
            if (CarteCoul(c) == coul && ReglesIA.Bat(c, MaitreEnCours, CarteCoul(jeu_Carte_PremierePosee), jeu_CoulAtout)	)
            {
                if (CarteRang(c) < RangOpti)
                {
                    carte = c;
                    RangOpti = CarteRang(c);
                }
            }
        }
        return carte;
    }

    /// <summary>
    /// Index of the card in the seat's list, or -1 if the card is absent or the seat is out of
    /// range.
    /// </summary>
    public static int PositionDansMainCarteNumero(int JNum, int Valeur)
    {
        if (JNum > 0 && JNum < 5)
        {
            List<int> main = RenvoieTableauMain(JNum);
            for (int loop = 0; loop < main.Count; loop++) 
            {
                if (main[loop] == Valeur) return loop;
            }
        }
        return -1;
    }

    /// <summary>
    /// Played means collected in a team pile: cards on the table in the current trick or still in
    /// hands do not count. Out-of-range numbers give false.
    /// </summary>
    public static bool CarteEstPassee(int Num)
    {
        bool isPassee = false;
        if (Num > 0 && Num < 33)
        {
            {
                foreach (int Carte in jeu_Cartes_Ramassees_Eux)
                {
                    if (Carte == Num) { isPassee = true; }
                }
                foreach (int Carte in jeu_Cartes_Ramassees_Nous)
                {
                    if (Carte == Num) { isPassee = true; }
                }
                return isPassee;
            }
        }
        else { return isPassee;  }
    }

    /// <summary>
    /// Eight cards per suit, so the result is 8 minus trumps collected, trumps in the current trick
    /// and trumps in this player's hand. Example: 3 collected, 1 on the table and 2 in hand leave 2
    /// in other hands.
    /// </summary>
    public static int AtoutsEncoreDehors(int Joueur)
    {
        int NbrAtoutsJoues = 0;
        int NbrAtout_Joueur = 0;
        List<int> main = RenvoieTableauMain(Joueur);
        foreach (int e in jeu_Cartes_Ramassees_Eux) { if (CarteCoul(e) == jeu_CoulAtout) { NbrAtoutsJoues++; } }
        foreach (int e in jeu_Cartes_Ramassees_Nous){ if (CarteCoul(e) == jeu_CoulAtout) { NbrAtoutsJoues++; } }
        foreach (int e in jeu_Plis_Encours) { if (CarteCoul(e) == jeu_CoulAtout) { NbrAtoutsJoues++; } }
        foreach (int e in main) { if (CarteCoul(e) == jeu_CoulAtout) { NbrAtout_Joueur++; } }
        return 8 - NbrAtoutsJoues - NbrAtout_Joueur; // Renvoi le nombre d'atouts ni joués ni dans la main du joueur
    }

    /// <summary>
    /// A card is master when no uncollected card of its suit ranks higher; cards in any hand, the
    /// caller's own included, and cards on the table still count as outstanding. A plain As is
    /// always master, and a plain 10 becomes master once that As is in a pile.
    /// </summary>
    public static bool Carte_Maitre(int carte)
    {
        int loop;
        bool isMaitre = true;
        for (loop = 1; loop < 33; loop++)
        {
            if (CarteCoul(loop) == CarteCoul(carte))
            {
                if (CarteRang(loop) > CarteRang(carte))
                {
                    if (CarteEstPassee(loop) == false) //pas dans la pile de pris
                    {
                        if (isMaitre == true) isMaitre = false;
                    }
                }
            }
        }
        return isMaitre;
    }

    /// <summary>
    /// True when the hand holds a card of CarteDem's suit ranking above it; false on out-of-range
    /// input or an empty hand. Testjoueur calls it with the current winning card to decide whether
    /// overtaking is possible.
    /// </summary>
    public static bool PeutMonter(int JNum, int CarteDem)
    {
        if (JNum > 0 && JNum < 5 && CarteDem > 0 && CarteDem < 33)
        {
            List<int> MainTemp = RenvoieTableauMain(JNum);
            foreach (int c in MainTemp)
            {
                if (CarteCoul(c) == CarteCoul(CarteDem) && CarteRang(c) > CarteRang(CarteDem)) return true;
            }
        }
        else return false;
        return false;
    }

    /// <summary>
    /// Seats 1 and 3 are partners, as are 2 and 4; other inputs give 0.
    /// </summary>
    public static int Partenaire(int Joueur)
    {
        switch (Joueur)
        {
            case 1: return 3;
            case 2: return 4;
            case 3: return 1;
            case 4: return 2;
            default: return 0;
        }
    }

    public static void AnalyseCarteJoueeJ1POurSavoirSiAppel(int CarteChoisie)
    {

    }

    /// <summary>
    /// Returns an empty string when the card at CarteIndex may be played, otherwise a message
    /// naming the rule broken. CarteIndex must be a valid index into the hand, which JoueCarte
    /// ensures before calling. Each rule sets its own flag independently, and the messages are then
    /// written in a fixed order.
    /// </summary>
    public static string Testjoueur(int Joueur, int CarteIndex)
    {
        List<int> main = RenvoieTableauMain(Joueur);
        
        if (jeu_Coup == 1) { return ""; } // 1 er tour on peut jouer ce qu'on veut
        int Partenaire_Temp = Partenaire(Joueur);
        bool bRetourFournirCouleur = false;
        bool bRetourCoupeEtMaitriseAtout = false;
        bool bRetourMonterAtout = false;
        bool bRetourCoupeOuSousCoupe = false;
        bool bRetourDefausseAtoutPetitNonCoupeEncore = false;
        string MessageLog = "";
        int carteTemp = main[CarteIndex]; // la carte choisie par le joueur
        int cEncours = jeu_Carte_PremierePosee;
        int CCouleurPremiere = CarteCoul(cEncours);
        // Whether the hand holds a card of the winning card's suit above it; with an empty trick
        // CarteMaitrePlis gives 0 and this is false.
        bool CarteMontableMaisPasPlus = PeutMonter(Joueur, CarteMaitrePlis() );
        int CouleurJoueur = CarteCoul(carteTemp);

        //1- JOUEUR possede l'atout et ne joue pas la couleur demandee et Partenaire pas maitre = obligation de couper
        if (CCouleurPremiere != CarteCoul(carteTemp)) // la carte jouee n'est pas de la couleur demandee
        {
            // A partner already winning the trick lifts the duty to cut.
            if (JoueurMaitrePlis() != Partenaire_Temp) // pas maitre
            {
                if (MainACoul(Joueur, jeu_CoulAtout)) // il a de l atout
                {
                    if (jeu_CoulAtout != CouleurJoueur) // bien sur il ne joue pas deja l'atout   
                    {
                        bRetourCoupeOuSousCoupe = true;
                    }
                }
            }
        }

        //2- JOUEUR possede l'atout et pas la couleur demandee et ne monte pas à l'atout et Partenaire pas maitre = obligation de Couper et Monter
        if (MainACoul(Joueur, jeu_CoulAtout) && !MainACoul(Joueur, CCouleurPremiere) && jeu_CoulAtout == CarteCoul(carteTemp))
        {

            // Cutting below the current winner while holding a higher card of that suit must
            // overtake; without one, the lower trump is flagged as a small trump.
            if (CarteRang(carteTemp) < CarteRang(CarteMaitrePlis()))
            {
                if (JoueurMaitrePlis() != Partenaire_Temp) 
                {
                    if (CarteMontableMaisPasPlus == true)
                    {
                        bRetourCoupeEtMaitriseAtout = true;
                    }
                    else
                    {
                        bRetourDefausseAtoutPetitNonCoupeEncore = true;
                    }
                }
            }
        }
        //3- JOUEUR joue l'atout et c'est l'atout demandé et il a un atout plus haut = obligation de Monter à l'atout
        if (MainACoul(Joueur, jeu_CoulAtout) && CCouleurPremiere == jeu_CoulAtout && jeu_CoulAtout == CarteCoul(carteTemp) && CarteMontableMaisPasPlus == true)
        {           
            // Unlike the cutting rules, this one applies even when the partner is winning.
            if (CarteRang(carteTemp) < CarteRang(CarteMaitrePlis()))
            {
                bRetourMonterAtout = true;
            }
        }
      
        // 5- JOUEUR possede la couleur demandee et ne la fournit pas
        if (MainACoul(Joueur, CCouleurPremiere) && CCouleurPremiere != CarteCoul(carteTemp))
        {
            bRetourCoupeOuSousCoupe = false; //Au cas ou il aurait evalué avant l'infraction
            bRetourFournirCouleur = true;
        }

        // Each message overwrites the one before, so "couper et monter" beats "couper", and
        // "monter à l'atout" beats both.
        if (bRetourFournirCouleur) MessageLog =   "Vous devez fournir la couleur demandée";
        if (bRetourCoupeOuSousCoupe) { MessageLog = "Vous devez couper";  }
        if (bRetourCoupeEtMaitriseAtout) { MessageLog = "Vous devez Couper et monter à l'atout"; }
        if (bRetourMonterAtout) { MessageLog = "Vous devez monter à l'atout"; }
        if (bRetourDefausseAtoutPetitNonCoupeEncore) { MessageLog = "Vous devez fournir un petit atout";  }
        if (!bRetourCoupeOuSousCoupe && !bRetourCoupeEtMaitriseAtout && !bRetourMonterAtout && !bRetourFournirCouleur)
        {
            MessageLog = "";
        }    

        return MessageLog; // "" si la carte est jouable, sinon le message d'infraction
    }

    /// <summary>
    /// Collects each distinct suit of the given cards in order of first appearance, trump suit
    /// included; numbers outside 1 to 32 add suit 0.
    /// </summary>
    public static List<int> RenvoieTableauCouleurAutreQueAtoutDansMain(int[] main)
    {
        {
            List<int> CouleurTemp= new List<int>();

            for(int loop=0; loop<main.Length;loop++)               
            {
                int Couleur = CarteCoul(main[loop]);
                if (CouleurTemp.Contains(Couleur) == false) 
                    CouleurTemp.Add(Couleur);
                
            }
            return CouleurTemp;
        }
    }

    /// <summary>
    /// Keeps, in hand order, every card for which Testjoueur returns an empty string; when jeu_Coup
    /// is 1 the whole hand passes.
    /// </summary>
    public static List<int> RenvoieTableauMain_UniquementCartesJouables(int Joueur)
    {
        List<int> mainTemp = RenvoieTableauMain(Joueur);
        List<int> mainAjouer = new List<int>();
        string debug = "";
        string RenvoieDebug= "- Fonction Garde_Cartes jouables de Joueur" + Joueur+"\n";
        for (int loop = 0; loop < mainTemp.Count; loop++)
        {
            debug = Testjoueur(Joueur, loop);
            if (debug == "")
                {mainAjouer.Add(mainTemp[loop]);
                RenvoieDebug = RenvoieDebug + "Garde_Carte jouable : " + CarteStr(mainTemp[loop]) + " car  c'est une carte jouable \n";
                }
            else
            {
                RenvoieDebug = RenvoieDebug + "Garde pas_ Carte non jouable: " + CarteStr(mainTemp[loop]) + " car " + debug + "\n";
            }           
        }
        return mainAjouer;
    }

    /// <summary>
    /// Passes the seat to IA.GetCarteAjouer and returns its result unchanged.
    /// </summary>
    public static  int IAChoisiCarteAJouer(int Joueur)
    {
                               
        return IA.GetCarteAjouer(Joueur);
    }

    /// <summary>
    /// Sorts seat 1's hand in place: by a suit order chosen from the trump suit, then within each
    /// suit by rising CarteRang, and finally stored reversed. Each order alternates red and black
    /// suits and puts trump last; trump coeur gives pique, carreau, trèfle, coeur. Sorted cards are
    /// zeroed in the hand so none is taken twice. The buffer holds 8 cards, so a larger hand throws
    /// IndexOutOfRangeException.
    /// </summary>
    public static void Main_OrdonneJeu()
    {
        int Loop = 0;
        int Loop2 = 0;
        int Carte = 0;
        int Coul = 0;
        int coul1 = 1;
        int coul2 = 2;
        int coul3 = 3;
        int coul4 = 4;
        int MaxMain = 0;//par sécurité
        MaxMain = Joueur_Main1.Count;

        int[] ordre = new int[4];
        int[] OrdreNormal = {coul1, coul3, coul2, coul4 };
        int[] OrdreCarreauAtout = { coul3, coul2, coul4, coul1 };
        int[] OrdreCoeurAtout = { coul3, coul1, coul4, coul2 };
        int[] OrdrepiqueAtout = { coul2, coul4, coul1, coul3 };
        int[] OrdreTrefleAtout = { coul1, coul3, coul2, coul4 };

        if (jeu_CoulAtout == 0) { ordre = OrdreNormal; }
        if (jeu_CoulAtout == 1) { ordre = OrdreCarreauAtout; }
        if (jeu_CoulAtout == 2) { ordre = OrdreCoeurAtout; }
        if (jeu_CoulAtout == 3) { ordre = OrdrepiqueAtout; }
        if (jeu_CoulAtout == 4) { ordre = OrdreTrefleAtout; }


        int[] jeu = new int[8];
        Loop2 = 0;
        for (int loop = 0; loop < 8; loop++) { jeu[loop] = 0;}
        for (Loop = 1; Loop < 5; Loop++) //On fait passer les couleurs dans l'ordre
        {
            Coul = ordre[Loop-1];
            // Ranks run 1 to 8 for plain suits and 11 to 18 for trump, so values below 20 reach
            // every card.
            for (int Vloop = 0; Vloop < 20; Vloop++)
            {
                for (int mloop = 0; mloop < MaxMain; mloop++)
                {
                    Carte = Joueur_Main1[mloop];
                    if (Carte > 0 && Carte < 33)
                    {
                        if (CarteCoul(Carte) == Coul)
                        {
                            if (CarteRang(Carte) == Vloop)
                            {
                                jeu[Loop2] = Carte;
                                Loop2++;
                                Joueur_Main1[mloop] = 0; //On Vide le jeu
                            }
                        }
                    }                  
                }
            }
        }

        // After reversal, the last sorted card, the highest card of the last suit in the order,
        // sits at index 0.
        for (int loop = 0; loop < MaxMain; loop++) { Joueur_Main1[MaxMain - 1 - loop] = jeu[loop]; }//On inverse par ce que le pop prend la derniere carte de la main
    }

    /// <summary>
    /// Decides whether a player takes, using EvaluePriseAvecAtout against a threshold of 40 that
    /// must be exceeded. Round 1 scores only the proposed suit; round 2 scores the other three and
    /// keeps the best, the lower suit number winning ties. Returns the seat with jeu_CoulAtout set,
    /// or 0 with it left at 0. The field is cleared first, and rounds other than 1 and 2 always
    /// give 0.
    /// </summary>
    public static int ChoisiSiPrends(int Joueur, int Tour)
    {
        jeu_CoulAtout = 0;
        int CouleurPropose = CarteCoul(jeu_CarteProposee);
        int ValeurComprisSeuilpourprendre = 40;
        string DebugMsgPourAfficher = "";       
        int ValeurDuJeu = 0;
        DebugMsgPourAfficher = DebugMsgPourAfficher + "Ici on est  sur ChoisiSiPrends Joueur " +Joueur+" Tour "+Tour+"  \n";

        if(Tour == 1)
        {
            ValeurDuJeu = EvaluePriseAvecAtout(Joueur, CouleurPropose);
            DebugMsgPourAfficher = DebugMsgPourAfficher + " A la couleur proposee " + CoulStr(CouleurPropose) + " evalue son jeu à " + ValeurDuJeu+" sur "+ ValeurComprisSeuilpourprendre + "\n";
            if (ValeurDuJeu > ValeurComprisSeuilpourprendre) 
            { jeu_CoulAtout = CouleurPropose; }
        }
     
        if(Tour == 2) // il prends une autre couleur pour atout que celle proposee
        {
            int couleurTemp = 0;
            int ValeurDuJeuMeilleurOptionCouleur = 0;
            
            for (int x=1;x<5;x++)
            {
                if (x!=CouleurPropose) 
                {
                    ValeurDuJeu=EvaluePriseAvecAtout(Joueur, x );
                    DebugMsgPourAfficher = DebugMsgPourAfficher+" A la couleur au choix " + CoulStr(x) + " evalue son jeu à " + ValeurDuJeu + " sur " + ValeurComprisSeuilpourprendre + "\n";
                    if (ValeurDuJeu > ValeurDuJeuMeilleurOptionCouleur)
                    {
                        ValeurDuJeuMeilleurOptionCouleur = ValeurDuJeu;
                        couleurTemp = x;
                    }
                }
            }
            // Example: if the best other suit scores 38, the player passes even though it is the
            // best option.
            if (ValeurDuJeuMeilleurOptionCouleur > ValeurComprisSeuilpourprendre)
            {
                jeu_CoulAtout = couleurTemp;
            }
            DebugMsgPourAfficher = DebugMsgPourAfficher+"Meilleur option de couleur "+CoulStr(couleurTemp)+"\n";
        }

        if(jeu_CoulAtout > 0)
        {     
            DebugMsgPourAfficher = DebugMsgPourAfficher +"<color=green> Joueur: "+Joueur+" prends au tour "+ Tour + " la carte "+CarteStr(jeu_CarteProposee)+"  atout: "+CoulStr(jeu_CoulAtout)+"</COLOR>";
            UnityEngine.Debug.Log(DebugMsgPourAfficher);
            return Joueur;
        }
        else
        {
            DebugMsgPourAfficher = DebugMsgPourAfficher + " joueur: "+Joueur + " prends pas </COLOR>";
            UnityEngine.Debug.Log(DebugMsgPourAfficher);
            return 0; //renvoi 0 si ne prends pas
        }
    }

    /// <summary>
    /// Scores the hand plus the proposed card as if CoulAtout were trump, summing
    /// CarteNotePourPrise per card. It then adds 5 for the seat after the dealer per
    /// ReglesIA.Suivant, 12 for belote, 10 for exactly four trumps or 20 for five or more, and 5
    /// for two aces or 10 for three or more. Example, no bonus applying: trump Valet and 9 (25 +
    /// 15), a plain As (11), a 10 (4) and a 7 (0), plus a proposed trump Roi (8), give 63.
    /// </summary>
    public static int EvaluePriseAvecAtout(int Joueur, int CoulAtout) // renvoie la note du jeu du joueur avec cette couleur d'atout
    {
        int CarteTemp = 0;
        int BonusPointsDone_PourSaPutanisseDeSoeurActrice_QuiNAPasPuManger = 5;
        int BonusPoints_SiBelote = 12;
        int BonusPoints_Si4_AtoutsDansMain = 10;
        int BonusPoints_Si5_AtoutsDansMain = 20;
        int BonusPoints_Si2_AsDansMain = 5;
        int BonusPoints_Si3_AsDansMain = 10;
        int ScorePointsTotalCommeToutFrancais = 0;
        
        string MessageDebug = "";
        List<int> MainTemp = RenvoieTableauMain(Joueur);
        List<int> MainTempPlusLaProposeeParLeTas = new List<int>(); // la main avec la carte proposee
        MessageDebug = MessageDebug + "Debut Evaluation du jeu du joueur : " + Joueur + " à l''atout " + CoulStr(CoulAtout) + "\n";


        for (int loop = 0; loop < MainTemp.Count; loop++)
        {
            CarteTemp = MainTemp[loop];
            MainTempPlusLaProposeeParLeTas.Add(CarteTemp);
            ScorePointsTotalCommeToutFrancais = ScorePointsTotalCommeToutFrancais + CarteNotePourPrise(CarteTemp, CoulAtout);
            MessageDebug = MessageDebug + "Compte "+CarteStr(CarteTemp) + " :--> " + ScorePointsTotalCommeToutFrancais + " \n";
        }
        // The proposed card is scored whichever suit is tested, so in round 2 it still adds its
        // value under that suit.
        MainTempPlusLaProposeeParLeTas.Add(jeu_CarteProposee);
        ScorePointsTotalCommeToutFrancais = ScorePointsTotalCommeToutFrancais + CarteNotePourPrise(jeu_CarteProposee, CoulAtout);
        MessageDebug = MessageDebug + "Compte carte proposee " + CarteStr(jeu_CarteProposee) + " :--> " + ScorePointsTotalCommeToutFrancais + " \n";



        //Evaluations complémentaires
        MessageDebug = MessageDebug + "Evaluation de base avec atout " + CoulStr(CoulAtout) + ": " + ScorePointsTotalCommeToutFrancais + " \n";

        // 4 Bonus pour le suivant du donneur
        if (Joueur == ReglesIA.Suivant(jeu_DonneurEnCours, jeu_SensRotation))
        {
            ScorePointsTotalCommeToutFrancais = ScorePointsTotalCommeToutFrancais + BonusPointsDone_PourSaPutanisseDeSoeurActrice_QuiNAPasPuManger;
            MessageDebug = MessageDebug + "Bonus Sous pissée \n";
        }

        // 6 bonus d'une belote
        if (BeloteDansjeu(MainTempPlusLaProposeeParLeTas, CoulAtout))
        {
            ScorePointsTotalCommeToutFrancais = ScorePointsTotalCommeToutFrancais + BonusPoints_SiBelote;
            MessageDebug = MessageDebug + "Bonus Belote \n";
            
        }
                   
        // 8 Bonus de 4 ou 5 atouts
        int NbrdomTemp = 0;
        for (int loop = 0; loop < MainTempPlusLaProposeeParLeTas.Count; loop++)
        {
            CarteTemp = MainTempPlusLaProposeeParLeTas[loop];
            if (CarteCoul(CarteTemp) == CoulAtout) { NbrdomTemp++; }
        }
        if (NbrdomTemp == 4)
        {
            ScorePointsTotalCommeToutFrancais = ScorePointsTotalCommeToutFrancais + BonusPoints_Si4_AtoutsDansMain;//4 atouts
            MessageDebug = MessageDebug + "Bonus 4 atouts \n";
        }

        if (NbrdomTemp >= 5)
        {
            ScorePointsTotalCommeToutFrancais = ScorePointsTotalCommeToutFrancais + BonusPoints_Si5_AtoutsDansMain;//5 atouts
            MessageDebug = MessageDebug + "Bonus 5 atouts \n";            
        }
        NbrdomTemp = 0;

        //10 Bonus des as en main
        for (int loop = 0; loop < MainTempPlusLaProposeeParLeTas.Count; loop++)
        {
            CarteTemp = MainTempPlusLaProposeeParLeTas[loop];
            // Aces are found by their 11 points, which CartePts gives the As in plain and trump
            // alike, so the global trump does not change this count.
            if (CartePts(CarteTemp) == 11) { NbrdomTemp++; }
        }
        if (NbrdomTemp == 2)
        {
            ScorePointsTotalCommeToutFrancais = ScorePointsTotalCommeToutFrancais + BonusPoints_Si2_AsDansMain;//2 as
            MessageDebug = MessageDebug + "Bonus 2 as \n";
        }
        if (NbrdomTemp >= 3)
        {
            ScorePointsTotalCommeToutFrancais = ScorePointsTotalCommeToutFrancais + BonusPoints_Si3_AsDansMain;//3 as
            MessageDebug = MessageDebug + "Bonus 3 as \n";
        }

        // On affiche ici:
        UnityEngine.Debug.Log("Evaluation complémentaire : \n" + MessageDebug);

        // On retourne la valeur Estimee du jeu
        return ScorePointsTotalCommeToutFrancais;
    }

    /// <summary>
    /// Linear scan seeded with the first element; an empty array throws IndexOutOfRangeException.
    /// </summary>
    public static int MaxValueInArray(int[] intArray)
    {
        int Maxi = intArray[0];
        for (int idx = 1; idx < intArray.Length; idx++)
        { 
            if (intArray[idx] > Maxi)
            {
                Maxi = intArray[idx];
            }
        }
        return Maxi;
    }

    public static string AfficheEnTexteContenuMain(List<int> m)
    {
        string RetourAffiche = "Main = ";
        foreach (int c in m) { RetourAffiche = RetourAffiche + "- " + CarteStr(c)+"\n "; }

        return RetourAffiche;
    }

    /// <summary>
    /// Bidding weights by face - 1, separate from CartePts: plain cards count only the 10 (4) and
    /// the As (11); in the tested suit the Valet weighs 25, the 9 15, the 10 and As 10, and every
    /// other card 8. It compares against the CoulAtout argument, so suits can be tested before
    /// jeu_CoulAtout is set.
    /// </summary>
    public static int CarteNotePourPrise(int C, int CoulAtout)
    {
        int[] PtsNormal =  { 0, 0, 0, 4, 0, 0, 0, 11 };
        int[] PtsAtout =   { 8, 8, 15, 10, 25,  8,  8, 10 };

        if (C > 0 && C < 33)
        {
            if (CarteCoul(C) == CoulAtout)
            {

                return PtsAtout[CarteVal(C) - 1];
            }
            else
            {
                return PtsNormal[CarteVal(C) - 1];
               
            }
        }
        else
        {
            
            UnityEngine.Debug.Log("<color=pink>Erreur Fonction ClassBelote CartePts</color>");
            return 0;
        }
    }

}// FIN CLASS BELOTE
