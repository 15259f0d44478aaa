/*
 * Picks a card for a level 1 AI player from game state read through Belote. GetCarteAjouer asks
 * ChoixMeilleureCarte for a rule-based choice, falls back to ChoixCarteValideParDefaut when that
 * returns 0 or less, and throws unless the result is among the playable cards. ChoixMeilleureCarte
 * first gathers flags about trump, masters, partner and opponents. It then applies leading rules
 * on the first card of a trick, following rules on later cards, and overrides on the fourth card.
 * The reasoning is collected into one text that is logged at the end.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public static class IANiveau1
{

    /// <summary>
    /// Runs once, before the first use of any member of the class, and only logs.
    /// </summary>
    static IANiveau1()
    {
        Debug.Log("Initialisation de Classe IA");
    }

    public static int CarteChoisie;
    /// <summary>Méthode statique pour renvoyer la carte que le joueur doit jouer</summary>
    public static int GetCarteAjouer(int Joueur)
    {

        int CarteJoue = ChoixMeilleureCarte(Joueur);

        // Both 0 and -1 count as no choice here, since the choice starts at 0 and the helpers used
        // by ChoixMeilleureCarte report a missing card with -1.
        if (CarteJoue <= 0)
        {
            CarteJoue = ChoixCarteValideParDefaut(Joueur);
            Debug.Log("GetCarteAjouer avec avec Ai _ A pas trouvé de carte ajouer, choisit cartes valides par defaut ");
        } // fin de if (CarteJoue <= 0)


        // Vérification d'utilisation, de validité
        // Test 01 Vérifie si la carte Joué appartient a la main du joueur
        if (!Belote.RenvoieTableauMain_UniquementCartesJouables(Joueur).Contains(CarteJoue))
        { // si la carte choisie n'est pas dans la main du joueur
            throw new InvalidOperationException("Niveau 1 : aucune carte légale pour le joueur " + Joueur);
        } // fin de if (!...Contains(CarteJoue))

        return CarteJoue;

    } // fin de GetCarteAjouer

    /// <summary>
    /// Méthode qui renvoie la dernière carte jouable de la main du joueur
    /// </summary>
    public static int ChoixCarteValideParDefaut(int Joueur)
    {
        // retour du choix de la carte 
        // Uses the full hand, not only playable cards, because Testjoueur takes a hand index.
        List<int> mainJoueurCarteST = Belote.RenvoieTableauMain(Joueur);

        int CarteChoisieLocale = 0;
        string Reponse = "";
        string message = "";
        message += "- Ai _ GetcarteParDefaut \n";

        // Each card that Testjoueur accepts overwrites the previous pick, so the last accepted
        // card in hand order is returned, and the result stays 0 if none is accepted. Example: in
        // a hand A, B, C where A and C are accepted, the method returns C.
        for (int IndexCarte = 0; IndexCarte < mainJoueurCarteST.Count; IndexCarte++)
        {//Début de la boucle si le joueur peux jouer carte code TEST PAR TEST
            Reponse = Belote.Testjoueur(Joueur, IndexCarte);
            if (Reponse == "")
            {
                // Carte jouable

                CarteChoisieLocale = mainJoueurCarteST[IndexCarte];


                message += "TEST JOUEUR_ Carte jouable : " + Belote.CarteStr(mainJoueurCarteST[IndexCarte]) + " " + Reponse + "\n"; ;

            }
            else
            {
                message += "TEST JOUEUR_ Carte non jouable: " + Belote.CarteStr(mainJoueurCarteST[IndexCarte]) + " " + Reponse + "\n"; ;
            } // fin de if (Reponse == "")
        } // Fin de la boucle for
        message += "Ai _ GetcarteParDefaut Choisie " + Belote.CarteStr(CarteChoisieLocale) + "\n";
        UnityEngine.Debug.Log("<color=white>" + message + "</color>");
        return CarteChoisieLocale;
    } // Fin de ChoixCarteValideParDefaut

     public static int ChoixMeilleureCarte(int Joueur)
    {
        bool TestCoulpourFournir = false;         bool OpposantsSansAtout = false;         int LaCarteChoisie = 0;
          string AnalyseAvanceeContenu = "";
        // Every card search below works on this playable list, while MainACoul and the ownership
        // test near the end are queried by seat instead.
        List<int> mainJoueurCarteMT = Belote.RenvoieTableauMain_UniquementCartesJouables(Joueur);
        int Atout = Belote.jeu_CoulAtout;
        int Coup = Belote.jeu_Coup;
        int CouleurDemandee = 0;
        // For the call, CarteRetourAppelAs is looked up with colour 0 and value 11, and its colour
        // becomes CouleurAppel. CarteRetourAppel is then looked up in that colour with 4. Both are
        // used only when the partner wins and no discard is found.
        int CarteRetourAppelAs = Belote.Numero_Carte_Valeur_Dans_Main(mainJoueurCarteMT, 0, 11);
        int CouleurAppel = Belote.CarteCoul(CarteRetourAppelAs);
        int CarteRetourAppel = Belote.Numero_Carte_DePlusValeur_Max_Dans_Main(mainJoueurCarteMT, CouleurAppel, 4);
        int JoueurPreneur = Belote.jeu_Preneur;
        bool AtoutsDehors = false;         bool MaitreHorsAtoutEnMain = false;         bool AtoutMaitreEnMain = false;
        int CarteMaitreDemandee = -1;         bool MainAAtout = false;
        int Partenaire = Belote.Partenaire(Joueur);
        bool AdversaireACoupe = false;
        int JoueurEnnemy1 = 0;
        int JoueurEnnemy2 = 0;
        // The seat returned here is compared with the two opponent seats below to set
        // AdversaireACoupe.
        int JoueurAMonEncontre = Belote.Numero_JoueurQuiaCoupeEtEstMaitre();
        // Opponents are the seats just before and just after the player, with seat 4 wrapping
        // round to seat 1: seat 1 faces 4 and 2, and seat 3 faces 2 and 4. A seat outside 1 to 4
        // leaves both at 0.
        switch (Joueur)
        {
            case 1:
                JoueurEnnemy1 = 4; JoueurEnnemy2 = 2;
                break;

            case 2:
                JoueurEnnemy1 = 1; JoueurEnnemy2 = 3;
                break;

            case 3:
                JoueurEnnemy1 = 2; JoueurEnnemy2 = 4;
                break;

            case 4:
                JoueurEnnemy1 = 3; JoueurEnnemy2 = 1;
                break;
        } // fin de switch
        if (Belote.MainACoul(Joueur, Atout))
            MainAAtout = true;
        if (JoueurAMonEncontre == JoueurEnnemy1 || JoueurAMonEncontre == JoueurEnnemy2)
        {

            AdversaireACoupe = true; // un de nos ennemi peux pisser sur nous
        }
        bool PartenaireMaitre = false;         if (Belote.JoueurMaitrePlis() == Partenaire)
            PartenaireMaitre = true;
        if (Belote.Numero_Carte_Maitre_Dans_Main(mainJoueurCarteMT, Atout) > 0)
            AtoutMaitreEnMain = true;         if (Belote.Numero_Carte_Maitre_Dans_Main(mainJoueurCarteMT, 0) > 0)
            MaitreHorsAtoutEnMain = true;         if (Belote.AtoutsEncoreDehors(Joueur) > 0)
            AtoutsDehors = true;
        // OpposantsSansAtout needs both opponents flagged; with only one flagged, the taker's side
        // still leads trump below.
        if (Belote.jeu_Analyse_JoueurAplusAtout[JoueurEnnemy1] && Belote.jeu_Analyse_JoueurAplusAtout[JoueurEnnemy2])
        {

            OpposantsSansAtout = true;
        }
        // The led colour and the master in it exist only from the second card on. On the first
        // card CouleurDemandee stays 0 and CarteMaitreDemandee stays -1.
        if (Coup > 1)
        {
            CouleurDemandee = Belote.CarteCoul(Belote.jeu_Carte_PremierePosee);
            TestCoulpourFournir = Belote.MainACoul(Joueur, CouleurDemandee);
            CarteMaitreDemandee = Belote.Numero_Carte_Maitre_Dans_Main(mainJoueurCarteMT, CouleurDemandee);
        } // fin de if (Coup > 1)

        // The text built here and in the branches below is only logged at the end and never
        // changes the choice.
        AnalyseAvanceeContenu += "Point de situation avant réflexion du joueur : " + Joueur + ""; ;
        AnalyseAvanceeContenu += "Atouts encore dehors pour joueur : " + Belote.AtoutsEncoreDehors(Joueur) + " Coup: " + Coup + " </color>\n ";
        AnalyseAvanceeContenu += "Partenaire maitre ? : " + PartenaireMaitre + "\n ";
        AnalyseAvanceeContenu += "Joueur qui est maitre  : " + Belote.JoueurMaitrePlis() + "\n ";
        AnalyseAvanceeContenu += "Opposants ont coupé ? : " + AdversaireACoupe + "\n ";
        AnalyseAvanceeContenu += "QQun à coupé et est maitre ? : Joueur numéro : " + JoueurAMonEncontre + "\n ";
        AnalyseAvanceeContenu += "Joueur 1 fournit a plus d'atout : " + Belote.jeu_Analyse_JoueurAplusAtout[1] + "\n";
        AnalyseAvanceeContenu += "Joueur 2 fournit a plus d'atout : " + Belote.jeu_Analyse_JoueurAplusAtout[2] + "\n";
        AnalyseAvanceeContenu += "Joueur 3 fournit a plus d'atout : " + Belote.jeu_Analyse_JoueurAplusAtout[3] + "\n";
        AnalyseAvanceeContenu += "Joueur 4 fournit a plus d'atout : " + Belote.jeu_Analyse_JoueurAplusAtout[4] + "\n";
        AnalyseAvanceeContenu += "-----------------------\n";

        AnalyseAvanceeContenu += "- Ai Main : " + mainJoueurCarteMT.Count + " cartes : " + Belote.AfficheEnTexteContenuMain(mainJoueurCarteMT) + "\n ";

        // On lead, the first rule that yields a positive card wins, because every later step runs
        // only while the choice is still 0 or -1.
        if (Coup == 1)
        {
            AnalyseAvanceeContenu += "- Ai _ Reflechis dans le cadre du premier coup\n";
            // The taker's team draws trumps first: it leads a master trump while trumps remain
            // outside and the opponents are not both flagged as out of them.
            if (Joueur == JoueurPreneur || Partenaire == JoueurPreneur)
            {
                if (AtoutMaitreEnMain && AtoutsDehors)
                {
                    if (!OpposantsSansAtout)
                    {
                        AnalyseAvanceeContenu += "- Ai _ Décision : Preneur Joue un atout maitre il en reste dehors\n";
                        LaCarteChoisie = Belote.Numero_Carte_Maitre_Dans_Main(mainJoueurCarteMT, Atout);
                    }
                    else
                    {
                        AnalyseAvanceeContenu += "- Ai _ Décision : Preneur ne joue pas un atout maitre opposant n'en ont plus\n";
                    }
                } // fin de if (AtoutMaitreEnMain ... )
                // Compared with 0 rather than -1 because the master-trump step above either sets a
                // positive card or leaves the initial 0.
                if (LaCarteChoisie == 0 && AtoutsDehors && !OpposantsSansAtout)
                {
                    AnalyseAvanceeContenu += "- Ai _ Décision : Preneur Joue une carte non maitre à l'atout\n";
                    LaCarteChoisie = Belote.Numero_Carte_DePlusFaibleValeur_Dans_Main(mainJoueurCarteMT, Atout);
                    if (LaCarteChoisie == -1) AnalyseAvanceeContenu += "- Ai _  Constat : Pas datout non maitre trouvé";
                    // Together the two tests keep the lowest trump only when it is worth 4 points
                    // or less. For example, 20 fails the first test, 10 fails the second, and 0 or
                    // 4 pass. A rejected card becomes -1 so the later steps take over.
                    if (Belote.CartePts(LaCarteChoisie) > 11)
                    {
                        AnalyseAvanceeContenu += "- Ai _  Constat : On ne va pas partir au 14 pour faire tomber le Valet";
                        LaCarteChoisie = -1;
                    } // fin de if (Belote.CartePts(LaCarteChoisie) > 11)

                    if (Belote.CartePts(LaCarteChoisie) > 4 && Belote.CartePts(LaCarteChoisie) < 14)
                    {
                        AnalyseAvanceeContenu += "- Ai _  Constat : On ne va pas partir au 10 ou a l'AS pour faire tomber le Valet ou le 14";
                        LaCarteChoisie = -1;
                    } // fin de if (Belote.CartePts(LaCarteChoisie) > 4 && Belote.CartePts(LaCarteChoisie) < 14)

                } // fin de if (LaCarteChoisie == 0 && AtoutsDehors && !OpposantsSansAtout)

                if (MaitreHorsAtoutEnMain && LaCarteChoisie <= 0)
                {
                    AnalyseAvanceeContenu += "- Ai _ Décision : Preneur Joue une carte maitre non atout\n";
                    LaCarteChoisie = Belote.Numero_Carte_Maitre_Dans_Main(mainJoueurCarteMT, 0);
                    // When the partner has called a colour, a master worth under 10 points is
                    // dropped to -1 so the call answer below can be played instead.
                    if (Belote.jeu_Analyse_JoueurA_FaitAppel[Partenaire] > 0)
                    {
                        if (Belote.CartePts(LaCarteChoisie) < 10)
                            LaCarteChoisie = -1;
                    }
                    else
                    {
                        if (LaCarteChoisie == -1) AnalyseAvanceeContenu += "- Ai _  Constat : Pas de carte maitre  maitre trouvee";
                    }
                } // fin de if (MaitreHorsAtoutEnMain && LaCarteChoisie <= 0)
            } // fin de if (Joueur == JoueurPreneur ||  Partenaire == JoueurPreneur)

            // The defending side leads a master outside trump if it holds one; otherwise the call
            // answer and the low-card fallback below apply.
            if (Joueur != JoueurPreneur && Partenaire != JoueurPreneur && LaCarteChoisie <= 0)
            {
                if (MaitreHorsAtoutEnMain)
                {
                    AnalyseAvanceeContenu += "- Ai _ Décision : Preneur Joue une carte maitre non atout\n";
                    LaCarteChoisie = Belote.Numero_Carte_Maitre_Dans_Main(mainJoueurCarteMT, 0);
                    if (LaCarteChoisie == -1)
                    {
                        AnalyseAvanceeContenu += "- Ai _  Constat : Pas de carte atout non maitre trouvee par le preneur\n";
                    } // fin de if (LaCarteChoisie == -1)
                } // fin de if (MaitreHorsAtoutEnMain)
            } // fin de if (Joueur != JoueurPreneur && Partenaire != JoueurPreneur && LaCarteChoisie <= 0)

            // Answers the partner's call, on either side, with the lowest card of the called
            // colour when the player holds that colour.
            if (LaCarteChoisie <= 0 && Belote.jeu_Analyse_JoueurA_FaitAppel[Partenaire] > 0)
            {
                AnalyseAvanceeContenu += "- Ai _ Constat : Joueur essaye de repondre a un Appel a " + Belote.CoulStr(Belote.jeu_Analyse_JoueurA_FaitAppel[Partenaire]) + "\n";
                if (Belote.MainACoul(Joueur, Belote.jeu_Analyse_JoueurA_FaitAppel[Partenaire]))
                {
                    LaCarteChoisie = Belote.Numero_Carte_DePlusFaibleValeur_Dans_Main(mainJoueurCarteMT, Belote.jeu_Analyse_JoueurA_FaitAppel[Partenaire]);
                    AnalyseAvanceeContenu += "Joueur a choisi pour l'appel " + Belote.CarteStr(LaCarteChoisie) + "\n";
                } // fin de if (Belote.MainACoul(Joueur, Belote.jeu_Analyse_JoueurA_FaitAppel[Partenaire]))
            } // fin de if (LaCarteChoisie <= 0 && Belote.jeu_Analyse_JoueurA_FaitAppel[Partenaire] > 0)

            // As a last resort on lead, plays the cheapest card outside trump.
            if (LaCarteChoisie <= 0)
            {
                LaCarteChoisie = Belote.Numero_Carte_DePlusFaibleValeur_Dans_MainNonAtout(mainJoueurCarteMT);
                AnalyseAvanceeContenu += "- Ai _ Décision : Joueur pas de carte maitre  au premier coup Joue une carte de faible valeur non Atout\n";
            } // fin de if (LaCarteChoisie <= 0)
        } // fin de if (Coup == 1)

        if (Coup > 1)
        {
            AnalyseAvanceeContenu += "- Ai _ Reflechis dans le cadre du deuxième, troisième, et (quatrième coup modifiable)\n";
            // With the master of the led colour the player takes the trick, unless an opponent has
            // trumped and leads; in that case it spends the cheapest card of that colour.
            if (CarteMaitreDemandee > 0)
            {
                AnalyseAvanceeContenu += "- Ai _  Constat : Je possede une carte maitre à la couleur demandée\n";
                if (!AdversaireACoupe)
                {
                    LaCarteChoisie = Belote.Numero_Carte_Maitre_Dans_Main(mainJoueurCarteMT, CouleurDemandee);
                    AnalyseAvanceeContenu += "- Ai _  Décision : Pas coupé donc joue une carte maitre à la couleur demandée\n";
                }
                else
                {
                    AnalyseAvanceeContenu += "- Ai _  Décision : Ne joue pas une carte maitre à la couleur demandée car elle a été coupée\n";
                    LaCarteChoisie = Belote.Numero_Carte_DePlusFaibleValeur_Dans_Main(mainJoueurCarteMT, CouleurDemandee);
                } // fin de if (!AdversaireACoupe)
            } // fin de if (CarteMaitreDemandee > 0)
            if (CarteMaitreDemandee <= 0)
            {
                AnalyseAvanceeContenu += "- Ai _  Constat : Je ne possede pas de carte maitre à la couleur demandée\n";
                if (TestCoulpourFournir)
                {
                    AnalyseAvanceeContenu += "- Ai _  Constat : Mais je peux fournir  à la couleur demandée\n";
                    LaCarteChoisie = Belote.Numero_Carte_DePlusFaibleValeur_Dans_Main(mainJoueurCarteMT, CouleurDemandee);
                    AnalyseAvanceeContenu += "- Ai _ Décision : Joue une carte de faible valeur à la couleur demandée\n";
                } // fin de if (TestCoulpourFournir)
                // When void in the led colour, the player overtrumps with the master trump if an
                // opponent has trumped and leads. Otherwise it trumps low, unless the partner
                // already wins.
                if (!TestCoulpourFournir)
                {

                    AnalyseAvanceeContenu += "- Ai _  Constat : Et je ne peux pas fournir  à la couleur demandée\n";
                    if (AtoutMaitreEnMain && AdversaireACoupe)
                    {
                        AnalyseAvanceeContenu += "- Ai _  Decision : Mais j'ai de l'atout apparement c'est coupé je monte\n";
                        LaCarteChoisie = Belote.Numero_Carte_Maitre_Dans_Main(mainJoueurCarteMT, Atout);
                    }
                    else if (MainAAtout && !PartenaireMaitre)
                    {
                        AnalyseAvanceeContenu += "- Ai _  Decision : Mais j'ai de l'atout non maitre et je coupe ou pisse\n";
                        LaCarteChoisie = Belote.Numero_Carte_DePlusFaibleValeur_Dans_Main(mainJoueurCarteMT, Atout);
                    } // fin de if (AtoutMaitreEnMain && AdversaireACoupe ... )

                    // When the player has no trump or the partner wins, the discard from
                    // Numero_Carte_A_Defausser_A_Autre_Couleur_SurPartenaire is played only if the
                    // partner wins and the card is positive. Failing that, the call card needs a
                    // partner win and both call cards positive.
                    if (!MainAAtout || PartenaireMaitre)
                    {
                        AnalyseAvanceeContenu += "- Ai _  Constat : Je ne peux pas couper\n";
                        int CarteID = Belote.Numero_Carte_A_Defausser_A_Autre_Couleur_SurPartenaire(mainJoueurCarteMT, CouleurDemandee, Coup);
                        AnalyseAvanceeContenu += "- Ai _  Constat : Je voudrais bien me defausser du " + Belote.CarteStr(CarteID) + "\n"; ;
                        if (PartenaireMaitre && CarteID > 0)
                        {
                            LaCarteChoisie = CarteID;
                            AnalyseAvanceeContenu += "- Ai _ Décision : Partenaire MAITRE et peux pas fournir je me defausse de " + Belote.CarteStr(CarteID) + "\n";
                        }
                        else
                        {
                            AnalyseAvanceeContenu += "- Ai _ Constat : Partenaire PAS maitre, pas  de defausse, je ne peux pas fournir je joue une carte de faible valeur non atout, mais je choisis pas là \n";
                            if (PartenaireMaitre && CarteRetourAppelAs > 0 && CarteRetourAppel > 0)
                            {
                                AnalyseAvanceeContenu += "- Ai _ Décision : Joueur fait un Appel a " + Belote.CoulStr(CouleurAppel) + "\n";
                                LaCarteChoisie = CarteRetourAppel;
                            }
                            else
                            {
                                AnalyseAvanceeContenu += "- Ai _ Constat : Partenaire pas maitre ou pas d'As ou carte  pour faire appel\n";
                            }
                        } // fin de if   (Belote.JoueurMaitrePlis() ==  Partenaire && CarteID > 0)
                    } // fin de if (!MainAAtout || PartenaireMaitre)
                    // Any path above that left 0 or -1 ends with the cheapest card outside trump.
                    if (LaCarteChoisie <= 0)
                    {
                        LaCarteChoisie = Belote.Numero_Carte_DePlusFaibleValeur_Dans_MainNonAtout(mainJoueurCarteMT);
                        AnalyseAvanceeContenu += "- Ai _ Décision : Joueur pas de carte pour fournir, peut pas couper, joue une carte de faible valeur\n";
                    } // fin de if (LaCarteChoisie <= 0)
                } // fin de if (!TestCoulpourFournir)
            } // fin de if (CarteMaitreDemandee <= 0)
        } // fin de if (Coup > 1)


        // Runs after the rules for Coup > 1 and can replace their choice, since this seat plays
        // the last of the four cards in the trick.
        if (Coup == 4)
        {
            if (CarteMaitreDemandee > 0 && !AdversaireACoupe)
            {
                // Replaces the master picked earlier with the card from
                // Numero_Carte_Maitre_JusteAuDessus_Dans_Main when no opponent has trumped and
                // leads.
                LaCarteChoisie = Belote.Numero_Carte_Maitre_JusteAuDessus_Dans_Main(mainJoueurCarteMT, CouleurDemandee);
                AnalyseAvanceeContenu += "- Ai _ Nouvelle Décision : Joueur au quatrieme coup Joue une carte maitre Juste au dessus à la couleur demandée, impasse\n";
            } // fin de if (CarteMaitreDemandee > 0 && !AdversaireACoupe)
            if (PartenaireMaitre && TestCoulpourFournir)
            {
                // With the partner winning and the player following, a ten-point card is looked
                // for only if the current choice is worth under 10 points.
                if (Belote.CartePts(LaCarteChoisie) < 10)
                {
                    int CarteRetourDix = Belote.Numero_Carte_Valeur_Dans_Main(mainJoueurCarteMT, CouleurDemandee, 10);
                    // AsConnu is true when card CouleurDemandee * 8 has already been played, lies
                    // in the current trick, or is in the player's whole hand; for colour 2 that is
                    // card 16. The earlier choice stands whenever that card is accounted for.
                    int AsCouleurDemandee = CouleurDemandee * 8;
                    bool AsConnu = Belote.CarteEstPassee(AsCouleurDemandee) ||
                                  Array.IndexOf(Belote.jeu_Plis_Encours, AsCouleurDemandee) >= 0 ||
                                   Belote.RenvoieTableauMain(Joueur).Contains(AsCouleurDemandee);
                    if (CarteRetourDix > 0 && AsConnu == false)
                    {   // le dix n'est que deux carte une dans ma main ou en encours les deux autres code pour la couleur, je dvrais avoir les deux
                        LaCarteChoisie = CarteRetourDix;
                        AnalyseAvanceeContenu += "- Ai _ Fermeture sur partenaire : sauve le dix avant le retour de l'as\n";
                    } // fin de if (CarteRetourDix > 0 && AsConnu == false)
                } // fin de if (Belote.CartePts(LaCarteChoisie) < 10)
            } // fin de if (PartenaireMaitre && TestCoulpourFournir)
        } // fin de if (Coup == 4)

        AnalyseAvanceeContenu += "Ai _Refexion avancée a Choisi " + Belote.CarteStr((byte)LaCarteChoisie) + "\n"; ;
        Debug.Log("<color=white>" + AnalyseAvanceeContenu + "</color>");
        return LaCarteChoisie;
    } // FIN DE MEthodes Choix de la meilleure carte


    /// <summary>Methode qui transmet la carte jouee a la memoire de l'IA</summary>
    /// <param name="J"> Joueur qui a jouee la carte </param>
    /// <param name="CarteJouee"> Carte en valeur int active </param>
    public static void AnalyseLesCartespassees(int J, int CarteJouee, bool FournitPas, int CoulDappel)
    {
        // Feeds each played card to MemoireIA under the seat that played it.
        MemoireIA.ObserverCarte(J, CarteJouee);
    }
    public static void Alert(string text, int value)
    {
        // Logged as an error with the value in parentheses: text "X" with value 3 gives "X (3)".
        UnityEngine.Debug.LogError(text + " (" + value + ")");
    }
} // fin de class IANiveau1
