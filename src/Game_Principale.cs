/*
 * Runs a four-player Belote game on a Unity scene as a chain of coroutines that hand control to
 * one another by setting the phase in the shared Gm state. A new game resets the static Belote
 * state. Each deal advances the dealer, cuts and animates the stack, deals five cards, runs two
 * bidding rounds on a proposed card, then deals the rest. Play is eight tricks of four cards, with
 * player 1 answering through clicks and the other players through Belote and IA calls. The tricks
 * are then collected and scored. After every wait a coroutine rechecks the phase, so stopping or
 * an error ends it early. Card visuals live in a table indexed by card number, built once at
 * start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

[System.Serializable]
public class Game_Principale : MonoBehaviour
{
    // Animator
    public Animator animat;
    
    /// <summary>
    /// These four levels reach the players only when GameNouvellePartie passes them to
    /// IA.ConfigureJoueur. GameChargementDesPreferencesJoueur overwrites them from PlayerPrefs at
    /// start, and GameSauvegardeDesPreferencesJoueur stores them. An edit made during a game
    /// therefore takes effect at the next new game.
    /// </summary>
    [Header("Intelligence artificielle (appliquée à la nouvelle partie)")]
    public NiveauIA iaJoueur1 = NiveauIA.Niveau1;
    public NiveauIA iaJoueur2 = NiveauIA.Niveau2;
    public NiveauIA iaJoueur3 = NiveauIA.Niveau1;
    public NiveauIA iaJoueur4 = NiveauIA.Niveau2;

    /// <summary>
    /// Indexed directly by card number, so slot 0 stays empty and slots 1 to 32 hold the visual
    /// whose Carte3DObjet.value equals that index.
    /// </summary>
    private readonly Carte3DObjet[] cartesVisuelles = new Carte3DObjet[33];
    /// <summary>
    /// Pending click from player 1: GameAccepteClicCarte sets it and GameProposeCoupJoueur1
    /// consumes and resets it. While it is non-null, further clicks are refused.
    /// </summary>
    public static GameObject CarteClickee;
    public static ClassGameState Gm = new ClassGameState();
    private GameObject paquetVisuel;
    /// <summary>
    /// Handle of the running card message coroutine, kept so that a new message or an accepted
    /// click can stop it early.
    /// </summary>
    private Coroutine messageCarte;
    /// <summary>
    /// True only for a game started with a target of exactly 5000 points. resultatPropose then
    /// limits the publication offer to once per game.
    /// </summary>
    private bool partieScoresEnLigne;
    private bool resultatPropose;

    /// <summary>Dernier pli joué, effacé à chaque nouvelle donne.</summary>
    public ReleveDernierPli DernierPli { get; private set; }

    /// <summary>
    /// True only while GameProposeCoupJoueur1 is waiting. GameAccepteClicCarte refuses clicks
    /// whenever it is false.
    /// </summary>
    public bool AttendCarteJoueur1 { get; private set; }

    /// <summary>
    /// Number of the player currently being asked to bid, or 0 when no one is being asked.
    /// </summary>
    internal int JoueurPriseSolo { get; private set; }

    /// <summary>
    /// Set once the round's final points are computed, and cleared at each new deal and on
    /// interruption.
    /// </summary>
    internal bool ResultatMancheSolo { get; private set; }

    /// <summary>
    /// Runs at each new game, after the interruption has cleared the mode. With a target of exactly
    /// 5000, it forces the normal game type and sets players 2 and 4 to Niveau2 before
    /// GameNouvellePartie configures and saves the levels.
    /// </summary>
    private void DebutPartieScoresEnLigne()
    {
        resultatPropose = false;
        partieScoresEnLigne = Belote.jeu_PointsPourGagnerPartie == 5000;
        if (!partieScoresEnLigne) return;
        Belote.Jeu_PartieType = Belote.PartieType.Gt_Normal;
        iaJoueur2 = iaJoueur4 = NiveauIA.Niveau2;
    }

    /// <summary>
    /// Runs on every interruption, including the one at the start of each new game. The publication
    /// window is told to abandon only when the Canvas carries one.
    /// </summary>
    private void InterruptionScoresEnLigne()
    {
        partieScoresEnLigne = false;
        UI_PublicationScore publication = Publication();
        if (publication != null) publication.Abandonner();
    }

    /// <summary>
    /// Offers the result only when every condition still holds at the end: online mode, no offer
    /// made yet, a target of 5000, the normal type, Niveau2 for both players 2 and 4, the finished
    /// phase, and one side at 5000 or more. resultatPropose is set before the window is looked up,
    /// so a missing window or a rejected score is not retried.
    /// </summary>
    private void FinPartieScoresEnLigne()
    {
        if (!partieScoresEnLigne || resultatPropose) return;
        bool ia2 = IA.NiveauDuJoueur(2) == NiveauIA.Niveau2;
        bool ia4 = IA.NiveauDuJoueur(4) == NiveauIA.Niveau2;
        bool termine = Gm.GetGameState() == ClassGameState.PhaseType.Phase_PartieFinie;
        bool important = (Belote.jeu_PtsGlobalNous >= 5000
                       || Belote.jeu_PtsGlobalEux >= 5000);
        if (Belote.jeu_PointsPourGagnerPartie != 5000
            || Belote.Jeu_PartieType != Belote.PartieType.Gt_Normal
            || !ia2 || !ia4 || !termine || !important) return;
        resultatPropose = true;
        UI_PublicationScore publication = Publication();
        if (publication == null) { Debug.LogWarning("Fenêtre de publication des scores absente."); return; }
        // An ArgumentOutOfRangeException raised while building or showing the result is turned
        // into an error text in the window instead of escaping.
        try { publication.Afficher(new ResultatScoreEnLigne(Belote.jeu_PtsGlobalNous, Belote.jeu_PtsGlobalEux)); }
        catch (ArgumentOutOfRangeException) { publication.AfficherErreur("Ce résultat dépasse les limites de publication du site."); }
    }

    /// <summary>
    /// Takes a snapshot of the finished trick together with its round, trick number, leader,
    /// rotation, winner and trump. If any card number falls outside 1 to 32, the previous snapshot,
    /// or null, stays.
    /// </summary>
    private void MemoriserDernierPli(int premierJoueur)
    {
        // Ignore un pli dont une carte est invalide.
        foreach (int carte in Belote.jeu_Plis_Encours)
            if (carte < 1 || carte > 32) return;
        DernierPli = new ReleveDernierPli(Belote.jeu_Plis_Encours, Belote.jeu_MeneNum,
            Belote.jeu_TourNum, premierJoueur, Belote.jeu_SensRotation,
            Belote.JoueurMaitrePlis(), Belote.jeu_CoulAtout);
    }

    private void EffacerDernierPli() => DernierPli = null;

    /// <summary>
    /// Both the stop and the error phase count as stopped. Every coroutine here tests this after
    /// its waits.
    /// </summary>
    private bool PartieArretee
        => Gm.GetGameState() == ClassGameState.PhaseType.Phase_Stop
        || Gm.GetGameState() == ClassGameState.PhaseType.Phase_Erreur;

    /// <summary>
    /// Its lowercase name means Unity does not call it each frame. It does nothing here.
    /// </summary>
    public virtual void update()
    {
    }

    /// <summary>
    /// GameInit runs as its own coroutine, so the two-second wait that follows does not delay it.
    /// </summary>
    public virtual IEnumerator Start()
    {
        StartCoroutine(GameInit());
        yield return new WaitForSeconds(2);
    }

    /// <summary>
    /// Halts every coroutine this component started, including card moves awaited here, and resets
    /// the waiting flags directly. No state is left pointing at a click or bid that will never be
    /// handled. Bidding panels and card animations are also cancelled.
    /// </summary>
    public virtual void GameInterruptionDePartieEncours()
    {
        InterruptionScoresEnLigne();
        //Arret ttes les coroutines
        StopAllCoroutines();
        messageCarte = null;
        // Skipped when PanelScore is null, so an interruption before the score panel exists still
        // completes.
        UI_Interface.PanelScore?.GetComponentInParent<UI_Interface>().EnvoieMessageAJoueur("");
        MasquerAnnoncesAnimees();
        AttendCarteJoueur1 = false;
        JoueurPriseSolo = 0;
        ResultatMancheSolo = false;
        CarteClickee = null;

        //Stop l'anim des cartes
        for (int i = 1; i < 33; i++)
        {
            // Card visuals that do not exist yet are skipped, so this works before
            // GameFabricationDesCartes has run.
            var carte = GameGetCarteobject(i);
            if (carte != null) carte.SendMessage("AnnuleAnimationsEnCours");
        }

        // These panels have to exist in the scene, because they are used without a null check.
        var panelPrends1 = GameObject.Find("Panel-Prends1");
        var panelPrends2 = GameObject.Find("Panel-Prends2");
        panelPrends1.SendMessage("HidePanel");
        panelPrends2.SendMessage("HidePanel");
        Debug.Log("Partie interrompue par joueur");
    }

    /// <summary>
    /// True while Gm exists and the phase is neither stop, error nor finished.
    /// </summary>
    internal bool PartieSoloEnCours
        => Gm != null && !PartieArretee
        && Gm.GetGameState() != ClassGameState.PhaseType.Phase_PartieFinie;

    /// <summary>
    /// Leaves a game without resetting the global scores. It interrupts, sets the stop phase,
    /// empties hands, the trick and collected cards, and clears taker, trump and round number. It
    /// then stacks every card visual at the dealer's spot and resets the score panel and texts.
    /// </summary>
    internal void QuitterPartieSolo()
    {
        GameInterruptionDePartieEncours();
        Gm.SetGameState(ClassGameState.PhaseType.Phase_Stop);
        EffacerDernierPli();
        Belote.MainsVide();
        Belote.PlisEnCoursVide();
        Belote.Jeu_Cartes_RamasseesVide();
        Belote.jeu_Preneur = 0;
        Belote.jeu_CoulAtout = 0;
        Belote.jeu_MeneNum = 0;

        ReninitArriveeCarteJoueeSurTable();
        Vector3 origine = GameGetPositionDuPaquet();
        // Card n is placed at height 0.04 + n × Epaisseur, so the stack follows card numbers and
        // not the shuffled pile. Card 3, for example, sits three thicknesses above the base.
        for (int carte = 1; carte < cartesVisuelles.Length; carte++)
        {
            var visuel = cartesVisuelles[carte];
            if (visuel == null) continue;
            visuel.RetireSurvol();
            visuel.transform.parent.SetPositionAndRotation(
                new Vector3(origine.x, 0.04f + TrajetCartesTable.Epaisseur * carte, origine.z), Quaternion.identity);
        }

        // Unlike the interruption, these lines expect PanelScore and a Canvas with UI_Interface to
        // exist.
        var panelScore = UI_Interface.PanelScore.GetComponent<UI_PanelScore>();
        panelScore.HidePanel();
        panelScore.SendMessage("ScoreColumnClear");
        var canvas = GameObject.Find("Canvas").GetComponent<UI_Interface>();
        canvas.TextInfo.text = "En attente de preneur";
        canvas.EnvoieMessageAJoueur("");
    }

    /// <summary>
    /// The order matters. The interruption and the stop phase halt the running coroutines first.
    /// The online check may then force the levels of players 2 and 4 before IA.ConfigureJoueur
    /// applies them and they are saved. The counters, hands and scores are reset last, before the
    /// new-round phase is set.
    /// </summary>
    public virtual void GameNouvellePartie()
    {
        GameInterruptionDePartieEncours();
        Gm.SetGameState(ClassGameState.PhaseType.Phase_Stop);
        EffacerDernierPli();
        DebutPartieScoresEnLigne();
        // Création des joueurs et de leurs mains respectives (Classe Joueur)
        IA.ConfigureJoueur(1, iaJoueur1);
        IA.ConfigureJoueur(2, iaJoueur2);
        IA.ConfigureJoueur(3, iaJoueur3);
        IA.ConfigureJoueur(4, iaJoueur4);
        GameSauvegardeDesPreferencesJoueur();

        // Recommence une nouvelle partie avec nouveau donneur aléatoire
        Belote.jeu_DonneurEnCours = UnityEngine.Random.Range(1, 5);

        //Nouveau paquet de cartes
        Belote.CreationDuPaquet();

        //RAZ des variables de jeu
        Belote.jeu_MeneNum = 0;
        Belote.jeu_Preneur = 0;
        Belote.jeu_CoulAtout = 0;
        Belote.jeu_PtsEnLitige = 0;
        Belote.jeu_PtsGlobalNous = 0;
        Belote.jeu_PtsGlobalEux = 0;
        Belote.jeu_Coup = 0;
        Belote.jeu_Carte_Choisie = 0;
        Belote.jeu_Carte_PremierePosee = 0;
        Belote.MainsVide();
        Belote.PlisEnCoursVide();
        Belote.Jeu_Cartes_RamasseesVide();

        Belote.Melange();
        // The stored speed becomes the time scale: at 2, every WaitForSeconds here passes twice as
        // fast in real time, while WaitForSecondsRealtime waits are unaffected.
        Time.timeScale = Belote.jeu_Speed;

        // Vide les colonnes du panel scores
        GameObject panelScoreCol = GameObject.Find("Panel-Score");
        if (panelScoreCol != null)
        {
            panelScoreCol.SendMessage("ScoreColumnClear");
        }

        Gm.SetGameState(ClassGameState.PhaseType.Phase_NouvelleMene);
    }

    /// <summary>
    /// Increments the round number before the three-second wait. GameChoisiPreneur decrements it
    /// again when everyone passes, so a redeal is not counted. After the wait it advances the
    /// dealer, clears per-deal values, optionally shuffles, cuts, empties hands, animates the
    /// stack, then asks for the five-card deal.
    /// </summary>
    public virtual IEnumerator GameNouvelleDonne() 
    {
        // Annonce la nouvelle donne, Efface les plis en cours du pli précédent, Melange/Coupe les cartes, Distribue les 8 cartes par personne
        EffacerDernierPli();
        JoueurPriseSolo = 0;
        ResultatMancheSolo = false;
        Belote.jeu_MeneNum++;
        yield return new WaitForSeconds(3);
        if (PartieArretee) yield break;
        Debug.Log("<color=blue> Nouvelle donne ! Numéro " + Belote.jeu_MeneNum + " </color>");
        Belote.AvanceDonneur();
        Belote.jeu_Preneur = 0;
        Belote.jeu_ResultatPartieTexte.Clear();
        Belote.jeu_BeloteAnnonceeParJoueurNum = 0;
        Belote.jeu_TourNum = 0;

        // Melange le paquet à chaque donne si activé dans les Options
        if (Belote.jeu_MelangeAchaqueDonne) Belote.Melange();
        // Choisi aléatoirement la position du talon pour couper le paquet de cartes
        int talon = Belote.Coupe();

        //RAZ des variables Joueurs
        Belote.MainsVide();
        Belote.PlisEnCoursVide();
        Belote.Jeu_Cartes_RamasseesVide();
        yield return GameSyncroniseLePaquetAvecLaClasseBelote(talon);
        if (PartieArretee) yield break;
        //Sort et distribue les cartes de  5 cartes par joueurs + atout
        Gm.SetGameState(ClassGameState.PhaseType.Phase_Distribue_5);
    }

    /// <summary>
    /// Loads preferences, which needs Panel-Options and Panel-NewGame in the scene, and builds the
    /// card visuals once. Nothing follows the two waits.
    /// </summary>
    public virtual IEnumerator GameInit()
    {
        GameChargementDesPreferencesJoueur();
        GameFabricationDesCartes();
        yield return new WaitForSeconds(2);
        yield return new WaitForSeconds(2);
    }

    /// <summary>
    /// Plays one trick. The coup counter is reset, the trick number incremented and the leader
    /// recorded for the snapshot. For other players, each play is preceded by a scaled wait of 1 +
    /// 0.09 × timeScale seconds. At timeScale 2 that is 1.18 scaled seconds, which is 0.59 real
    /// seconds. Player 1 in a normal game plays without that delay.
    /// </summary>
    public virtual IEnumerator GamejeuEncours()
    {
        Debug.Log(Belote.CarteStr(1) + "  " + Belote.CarteRang(1) + "    " + Belote.CarteStr(2) + "  " + Belote.CarteRang(2));
        Belote.jeu_Coup = 0;
        Belote.jeu_TourNum++;
        int premierJoueurDuPli = Belote.jeu_JoueurEnCours;

        while (Belote.jeu_Coup < 4)
        {
            bool tourHumain = Belote.jeu_JoueurEnCours == 1 && Belote.Jeu_PartieType == Belote.PartieType.Gt_Normal;
            if (!tourHumain) yield return new WaitForSeconds(1 + 0.09f * Time.timeScale);
            if (PartieArretee) yield break;
            Belote.jeu_Coup++;
            Debug.Log("<color=red>*******  COUP: " + Belote.jeu_Coup + "   ---   JOUEUR QUI JOUE: " + Belote.jeu_JoueurEnCours + " *****************</color>");
            if (tourHumain) {
                // Waits until player 1's coroutine stores a playable card in jeu_Carte_Choisie or
                // the game stops.
                yield return StartCoroutine(nameof(GameProposeCoupJoueur1));
            } else {
                // Any exception from the card choice puts the game in the error phase and ends the
                // trick.
                try { Belote.jeu_Carte_Choisie = Belote.IAChoisiCarteAJouer(Belote.jeu_JoueurEnCours); }
                catch (Exception erreur) { GameSignaleErreur(erreur); yield break; }
            }
            if (PartieArretee) yield break;
            // The choice is checked again against the hand. Testjoueur returns an empty string for
            // a legal card, so a card that is missing or rejected stops the game with an error.
            int indexChoisi = Belote.PositionDansMainCarteNumero(Belote.jeu_JoueurEnCours, Belote.jeu_Carte_Choisie);
            if (indexChoisi < 0 || Belote.Testjoueur(Belote.jeu_JoueurEnCours, indexChoisi) != "")
            {
                GameSignaleErreur(new InvalidOperationException("Carte choisie devenue illégale"));
                yield break;
            }
            Debug.Log("<color=red>Carte choisie " + Belote.CarteStr(Belote.jeu_Carte_Choisie) + "</color>");
            //Position la carte choisie sur la zone arrivée
            PositionneHauteurArriveeCarteJoueeSurTable();
            GameObject carte = GameGetCarteobject(Belote.jeu_Carte_Choisie);
            int trajetJoueur = Belote.jeu_JoueurEnCours;
            Carte3DObjet physiqueAJouer = carte.GetComponent<Carte3DObjet>();
            physiqueAJouer.AnnuleAnimationsEnCours();
            physiqueAJouer.RetireSurvol();
            Transform pivot = physiqueAJouer.transform.parent;
            // Player 1's card leaves from its place on the rack. Other players' cards are first
            // moved to their seat position before travelling to the arrival point.
            if (trajetJoueur != 1)
            {
                pivot.position = GameObject.Find("P" + trajetJoueur + "Position").transform.position;
            }
            Vector3 positionArrivee = GameObject.Find("P" + trajetJoueur + "Arrivee").transform.position;
            yield return TrajetCartesTable.Deplacer(new[] { pivot }, new[] { positionArrivee }, TrajetCartesTable.FaceRetournee, 0.78f);
            if (PartieArretee) yield break;
            physiqueAJouer.JoueSonPoseCarte();
            // The first card of the trick is kept as the card led.
            if (Belote.jeu_Coup == 1) Belote.jeu_Carte_PremierePosee = Belote.jeu_Carte_Choisie;
            //Test si la carte est un Roi ou une Dame puis si atout alors GameAnnimMessageJoueur " Belote "
            if (Belote.JoueCarteRoiOuDameBelote(Belote.jeu_Carte_Choisie))
            {
                if (Belote.jeu_BeloteAnnonceeParJoueurNum == Belote.jeu_JoueurEnCours)
                {
                    GameAnnimMessageJoueur(Belote.jeu_JoueurEnCours, "ReBelote");
                }
                if (Belote.BeloteDansjeu(Belote.RenvoieTableauMain(Belote.jeu_JoueurEnCours), Belote.jeu_CoulAtout) && Belote.jeu_BeloteAnnonceeParJoueurNum == 0)
                {
                    Belote.jeu_BeloteAnnonceeParJoueurNum = Belote.jeu_JoueurEnCours;
                    GameAnnimMessageJoueur(Belote.jeu_JoueurEnCours, "Belote");
                }
            }
            Belote.JoueCarte(Belote.jeu_JoueurEnCours, Belote.jeu_Carte_Choisie);
            //Passe au joueur suivant du pli en cours
            Belote.AvanceJoueurEnCours();
        }
        // Runs after all four cards are down: the snapshot is taken, player 1's hand is redrawn
        // after a pause, and the arrival points are reset before collection.
        MemoriserDernierPli(premierJoueurDuPli);
        yield return new WaitForSeconds(1.2f);
        if (PartieArretee) yield break;
        // Réaffiche les cartes du joueur 1
        GameAfficheCartesJ1();
        // Prépare le ramassage du pli
        ReninitArriveeCarteJoueeSurTable();
        Gm.SetGameState(ClassGameState.PhaseType.Phase_RammassePlis);
    }

    /// <summary>Accepte le clic du joueur 1 sur une carte jouable pendant son tour.</summary>
    public bool GameAccepteClicCarte(GameObject carte, int numero)
    {
        if (!AttendCarteJoueur1 || PartieArretee
            || Gm.GetGameState() != ClassGameState.PhaseType.Phase_JeuEncours
            || Belote.Jeu_PartieType != Belote.PartieType.Gt_Normal
            || Belote.jeu_JoueurEnCours != 1 || CarteClickee != null
            || GameVerifieSiCarteEstJouable(numero) != "")
            return false;
        if (messageCarte != null) { StopCoroutine(messageCarte); messageCarte = null; UI_Interface.PanelScore.GetComponentInParent<UI_Interface>().EnvoieMessageAJoueur(""); }
        CarteClickee = carte;
        return true;
    }

    /// <summary>
    /// The error phase makes PartieArretee true, so each running coroutine ends at its next check.
    /// </summary>
    public void GameSignaleErreur(Exception erreur)
    {
        Debug.LogError("Partie arrêtée : " + erreur.Message);
        Gm.SetGameState(ClassGameState.PhaseType.Phase_Erreur);
    }

    /// <summary>
    /// Polls once per frame and ignores clicks whose card is not playable. When the game stops, it
    /// leaves without changing jeu_Carte_Choisie, and the caller checks PartieArretee right after.
    /// The finally block clears both flags on either exit.
    /// </summary>
    public virtual IEnumerator GameProposeCoupJoueur1()
    {
        CarteClickee = null;
        AttendCarteJoueur1 = true;
        try {
            while (!PartieArretee)
            {
                yield return null;
                if (CarteClickee == null) continue;
                GameObject cliquee = CarteClickee;
                CarteClickee = null;
                // The value is read from the first child's Carte3DObjet, so the clicked object
                // must be the card's parent.
                int carteClickee = cliquee.transform.GetChild(0).GetComponent<Carte3DObjet>().RenvoieValeurCarte();
                if (GameVerifieSiCarteEstJouable(carteClickee) != "") continue;
                Belote.jeu_Carte_Choisie = carteClickee;
                yield break;
            }
        } finally {
            AttendCarteJoueur1 = false;
            CarteClickee = null;
        }
    }

    /// <summary>
    /// Round 1 shows a take-or-pass panel, where taking makes player 1 the taker with the proposed
    /// card's colour as trump. Round 2 shows a colour panel. Both re-show their panel each frame if
    /// it became hidden while no animated window is busy. Every flag is cleared before leaving, so
    /// the next use starts clean.
    /// </summary>
    public virtual IEnumerator GameProposePriseJoueur1(int tour)
    {
        bool sortie = false;
        if (tour == 1)
        {
            GameObject PanelPrends1 = GameObject.Find("Panel-Prends1");
            PanelPrends1.SendMessage("ShowPanel");
            sortie = false;
            
            while (!sortie)
            {
                yield return null;
                var fenetre = PanelPrends1.GetComponent<UI_PanelPrends1>();
                if (!fenetre.visible && !UI_FenetreAnimee.Occupee)
                    fenetre.ShowPanel();
                if (fenetre.Prends || fenetre.PrendsPas)
                {
                    if (fenetre.Prends == true)
                    {
                        Belote.jeu_Preneur = 1;
                        Belote.jeu_CoulAtout = Belote.CarteCoul(Belote.jeu_CarteProposee);
                        Debug.Log("Preneur est joueur UN apres click dans la fenetre");
                    }
                    if (fenetre.PrendsPas == true)
                    {
                        Debug.Log("Joueur UN n'a pas pris apres click ");

                    }
                    fenetre.Prends = false;
                    fenetre.PrendsPas = false;
                    sortie = true;
                }
            }
            PanelPrends1.SendMessage("HidePanel");
        }
        if (tour == 2)
        {
            GameObject PanelPrends2 = GameObject.Find("Panel-Prends2");
            PanelPrends2.SendMessage("ShowPanel", Belote.CarteCoul(Belote.jeu_CarteProposee));
            sortie = false;
            int Atout = 0;
            while (!sortie)
            {
                yield return null;
                var fenetre = PanelPrends2.GetComponent<UI_PanelPrends2>();
                if (!fenetre.visible && !UI_FenetreAnimee.Occupee)
                    fenetre.ShowPanel(Belote.CarteCoul(Belote.jeu_CarteProposee));
                // Each button maps to a colour code, with 5 for passing. If several flags are set
                // in the same frame, the later test wins, so passing overrides a colour.
                if (fenetre.PrendsACoeur == true) { Atout = 2;}
                if (fenetre.PrendsACarreau == true) { Atout = 1; }
                if (fenetre.PrendsAPique == true) { Atout = 3; }
                if (fenetre.PrendsATrefle == true) { Atout = 4; }
                if (fenetre.PrendsPas == true) {Atout = 5; }
                if (Atout != 0) sortie = true;
                fenetre.PrendsPas = false;
                fenetre.PrendsACoeur = false;
                fenetre.PrendsACarreau = false;
                fenetre.PrendsAPique = false;
                fenetre.PrendsATrefle = false;
            }
            // Only codes 1 to 4 make player 1 the taker. Code 5 leaves the taker at 0.
            if (Atout > 0 && Atout < 5)
            {
                // atout en plus d'un pas prendre
                Belote.jeu_Preneur = 1;
                Belote.jeu_CoulAtout = Atout;
                Debug.Log("Preneur est joueur UN 2nd tour apres click dans la fenetre, Atout " + Belote.CoulStr(Belote.jeu_CoulAtout));
            }
            PanelPrends2.SendMessage("HidePanel");
        }
    }

    /// <summary>
    /// Ends a round. Piles are rebuilt, collected cards gathered to the centre and final points
    /// computed. When the game is over, the result is shown in real time. The score display then
    /// starts without being awaited. When the game is finished or end-of-round scores are shown, an
    /// eight-second scaled wait follows before the finished or new-round phase is set.
    /// </summary>
    public virtual IEnumerator GameMeneFinie()
    {
        bool Fini = false;
        // Reconstruit les piles de chaque joueur avec leurs plis pour calculs
        Belote.ReconstruitPiles();
        yield return RassemblerPlisSolo();
        Belote.CalculePointsFinauxRealises();
        ResultatMancheSolo = true;
        Debug.Log("Score final nous : " + Belote.jeu_PtsGlobalNous + " eux : " + Belote.jeu_PtsGlobalEux);
        //Affiche résultat dernier tour de la partie
        // Efface le texte du ScoreColonne
        GameObject.Find("Panel-Score").SendMessage("ScoreTextPointsFinMeneClear");
        Fini = GameVerifieSiFinDePartie();
        if (Fini)
        {
            var interfaceJeu = UI_Interface.PanelScore.GetComponentInParent<UI_Interface>();
            yield return new WaitForSecondsRealtime(0.65f);
            UI_StyleBelote.Resultat(interfaceJeu, Belote.jeu_PtsGlobalNous.CompareTo(Belote.jeu_PtsGlobalEux));
            yield return new WaitForSecondsRealtime(UI_StyleBelote.DureeResultat);
        }
        StartCoroutine(GameAfficheScores(Fini));
        // Clearing the trump here is safe for the display, because StartCoroutine has already run
        // GameAfficheScores up to its first yield, and it reads the trump before that point.
        Belote.jeu_CoulAtout = 0;
        if (Fini || Belote.jeu_MontreScoreFindeMene)
        {
            yield return new WaitForSeconds(8);
        }

        if (Fini)
        {
            Gm.SetGameState(ClassGameState.PhaseType.Phase_PartieFinie);
            // Runs after the finished phase is set, since the online result is offered only in
            // that phase.
            FinPartieScoresEnLigne();
        }
        else
        {
            Gm.SetGameState(ClassGameState.PhaseType.Phase_NouvelleMene);
        }

    }

    /// <summary>
    /// True when the round count equals the maximum, or either side has reached the points target.
    /// With a target of 1000, a side at 1010 ends the game.
    /// </summary>
    public virtual bool GameVerifieSiFinDePartie()
    {
        return (Belote.jeu_MeneMaxPourGagnerPartie == Belote.jeu_MeneNum || Belote.jeu_PtsGlobalNous >= Belote.jeu_PointsPourGagnerPartie || Belote.jeu_PtsGlobalEux >= Belote.jeu_PointsPourGagnerPartie);
    }


    /// <summary>
    /// The public overload always shows a non-final round summary.
    /// </summary>
    public virtual IEnumerator GameAfficheScores() => GameAfficheScores(false);

    /// <summary>
    /// Always fills the score columns, summary and round texts. The panel is shown and waited on
    /// only for the final round or when end-of-round scores are enabled. A normal game closes it
    /// after eight scaled seconds, while other game types wait for its modal button.
    /// </summary>
    private IEnumerator GameAfficheScores(bool finale)
    {
        GameObject PanelScore = GameObject.Find("Panel-Score");
        bool montrer = (finale || Belote.jeu_MontreScoreFindeMene);
        // Indexed by the taker's number: players 1 and 3 are Nous, 2 and 4 are Eux, and 0, meaning
        // no taker, gives an empty text.
        string[]      textPreneur = { "", "Nous", "Eux", "Nous", "Eux" };
        string       lgScoresNous = UI_PanelScore.LigneManche(Belote.jeu_MenePointsNous, Belote.jeu_PtsGlobalNous);
        string        lgScoresEux = UI_PanelScore.LigneManche(Belote.jeu_MenePointsEux, Belote.jeu_PtsGlobalEux);

        // Affiche le panel scores
        if (montrer) PanelScore.SendMessage("ShowPanel");

        // Affiche les points marqués dans le panel score animé
        PanelScore.SendMessage("ScoreColumnAddNous", lgScoresNous);
        PanelScore.SendMessage("ScoreColumnAddEux", lgScoresEux);
        PanelScore.GetComponent<UI_PanelScore>().ResumerManche(
            Belote.jeu_MeneNum, Belote.jeu_MenePointsNous, Belote.jeu_MenePointsEux,
            Belote.jeu_PtsGlobalNous, Belote.jeu_PtsGlobalEux, finale);

        // Affiche les points marqués dans le panel du panel score animé
        PanelScore.SendMessage("ScoreTextPointsFinMeneAdd", "Preneur  " + textPreneur[Belote.jeu_Preneur]);
        PanelScore.SendMessage("ScoreTextPointsFinMeneAdd", "Atout  " + Belote.CoulStr(Belote.jeu_CoulAtout));
        foreach (string result in Belote.jeu_ResultatPartieTexte) {
            // Les en-têtes « Points des plis », « Dix de der » et « Presque capot »
            // ne sont pas repris dans la fenêtre du score.
            if (result.StartsWith("Points des plis", StringComparison.Ordinal)
                || result.StartsWith("Dix de der", StringComparison.Ordinal)
                || result.StartsWith("Presque capot", StringComparison.Ordinal)) continue;
            PanelScore.SendMessage("ScoreTextPointsFinMeneAdd", result);
        }

        if (!montrer) yield break;
        bool sortie = false;
        while (!sortie)
        {
            yield return null;
            if (Belote.Jeu_PartieType == Belote.PartieType.Gt_Normal) {
                yield return new WaitForSeconds(8);
                sortie = true;
            }
            // Attend la fermeture du panneau par le bouton de la fenêtre
            if (PanelScore.GetComponent<UI_PanelScore>().ModalButtonClicked)
                sortie = true;
        }
        PanelScore.SendMessage("HidePanel");
    }

    /// <summary>
    /// Sends the coup number to the current player's arrival point, so the card's height on the
    /// table depends on its order in the trick.
    /// </summary>
    public virtual void PositionneHauteurArriveeCarteJoueeSurTable()
    {
        GameObject Parrivee = null;
        switch (Belote.jeu_JoueurEnCours)
        {
            case 1:
                Parrivee = GameObject.Find("P1Arrivee");
                break;
            case 2:
                Parrivee = GameObject.Find("P2Arrivee");
                break;
            case 3:
                Parrivee = GameObject.Find("P3Arrivee");
                break;
            case 4:
                Parrivee = GameObject.Find("P4Arrivee");
                break;
        }
        Parrivee.SendMessage("RegleHauteurpourJoueur", Belote.jeu_Coup);
    }

    /// <summary>
    /// All four arrival points are reset, each receiving the current player's number.
    /// </summary>
    public virtual void ReninitArriveeCarteJoueeSurTable()
    {
        GameObject.Find("P1Arrivee").SendMessage("ReplacePArriveeAOrigine", Belote.jeu_JoueurEnCours);
        GameObject.Find("P2Arrivee").SendMessage("ReplacePArriveeAOrigine", Belote.jeu_JoueurEnCours);
        GameObject.Find("P3Arrivee").SendMessage("ReplacePArriveeAOrigine", Belote.jeu_JoueurEnCours);
        GameObject.Find("P4Arrivee").SendMessage("ReplacePArriveeAOrigine", Belote.jeu_JoueurEnCours);
    }

    /// <summary>
    /// Nous cards come first, then Eux. Card i is placed i + 1 thicknesses above the point midway
    /// between the arrival points of players 1 and 3.
    /// </summary>
    private IEnumerator RassemblerPlisSolo()
    {
        // Les cartes ramassées (Nous + Eux) sont ramenées en un paquet au centre de la table.
        List<int> ramassees = new List<int>(Belote.jeu_Cartes_Ramassees_Nous);
        ramassees.AddRange(Belote.jeu_Cartes_Ramassees_Eux);
        Vector3 centreTable = TrajetCartesTable.Centre(
            GameObject.Find("P1Arrivee").transform, GameObject.Find("P3Arrivee").transform);
        Transform[] pivots = new Transform[ramassees.Count];
        Vector3[] cibles = new Vector3[ramassees.Count];
        for (int i = 0; i < ramassees.Count; i++)
        {
            pivots[i] = GameGetCarteobject(ramassees[i]).transform.parent;
            cibles[i] = centreTable + Vector3.up * (TrajetCartesTable.Epaisseur * (i + 1));
        }
        yield return TrajetCartesTable.Deplacer(pivots, cibles, Quaternion.identity, 1.4f);
    }

    /// <summary>
    /// Collects the trick for the winning team. The team's card count is read before
    /// AjoutePliDansPile, so new cards stack above the existing pile: with 8 already collected, the
    /// four cards go to pile positions 8 to 11. The winner then leads the next trick. The eighth
    /// trick ends the deal.
    /// </summary>
    public virtual IEnumerator GameRamassePlis()
    {
        //Avance d'un tour et trouve l'équipe du maître des plis
        int JoueurMaitre = Belote.JoueurMaitrePlis();
        bool equipeNous = ReglesIA.Equipe(JoueurMaitre) == 0;
        int nombreCartes = (equipeNous
            ? Belote.jeu_Cartes_Ramassees_Nous
            : Belote.jeu_Cartes_Ramassees_Eux).Count;
        Transform table = GameObject.Find("Table").transform;
        Transform arriveeGagnant = GameObject.Find($"P{JoueurMaitre}Arrivee").transform;
        // Le gagnant revient depuis la place pour emporter le pli complet.
        Transform sortieGagnant = GameObject.Find($"P{JoueurMaitre}Position").transform;
        // Les quatre cartes du pli sont emportées ensemble vers la pile de l'équipe gagnante.
        Transform[] pivots = new Transform[4];
        Vector3[] cibles = new Vector3[4];
        for (int i = 0; i < 4; i++)
        {
            Carte3DObjet physique = GameGetCarteobject(Belote.jeu_Plis_Encours[i]).GetComponent<Carte3DObjet>();
            physique.AnnuleAnimationsEnCours();
            pivots[i] = physique.transform.parent;
            cibles[i] = TrajetCartesTable.Pile(table, equipeNous ? 0 : 1, nombreCartes + i);
            // The collection sound plays once per trick, not once per card.
            if (i == 0) physique.JoueSonRamasseCarte();
        }
        yield return TrajetCartesTable.Ramasser(
            pivots, arriveeGagnant, sortieGagnant, JoueurMaitre - 1, equipeNous ? 0 : 1, cibles);
        Belote.AjoutePliDansPile(JoueurMaitre);
        Belote.CompteLesPoints();
        Belote.jeu_JoueurEnCours = JoueurMaitre;
        Belote.PlisEnCoursVide();
        Debug.Log("**++***Tour numéro " + Belote.jeu_TourNum + " sur 8");

        if (Belote.jeu_TourNum == 8)
        {
            //Calcul des points de la manche
            Gm.SetGameState(ClassGameState.PhaseType.Phase_DonneFinie);
        }
        else
        {
            Gm.SetGameState(ClassGameState.PhaseType.Phase_JeuEncours);
        }
    }


    /// <summary>
    /// Two bidding rounds of four asks each. The receiving player is advanced eight times in all,
    /// even after a taker is found, so it ends where it started. GameDistribue3CartesSurJoueurs
    /// continues from there. Only the stop phase is checked here, not the error phase.
    /// </summary>
    public virtual IEnumerator GameChoisiPreneur()
    {
        // Affiche le choix du premier preneur ou passe son tour
        Debug.Log("Recherche Preneur");
        yield return new WaitForSeconds(2);
        Belote.jeu_Preneur = 0;
        int tour = 1;
        int tourdeprise = 0;
        //Prends  *************************************************************
        while (tour < 3)
        {
            for (int i = 1; i < 5; i++)
            {

                Belote.AvanceJoueurRecevantLaDonne();
                if (Gm.GetGameState() == ClassGameState.PhaseType.Phase_Stop) yield break;
                if (Belote.jeu_Preneur == 0)
                {
                    JoueurPriseSolo = Belote.jeu_JoueurRecevantLaDonne;
                    yield return new WaitForSeconds(2); // IA
                    if (Gm.GetGameState() == ClassGameState.PhaseType.Phase_Stop) yield break;
                    // test si joueur 1 pour ouvrir fenetre de choix sinon choix de l'IA
                    if (Belote.jeu_JoueurRecevantLaDonne == 1 && Belote.Jeu_PartieType == Belote.PartieType.Gt_Normal) yield return StartCoroutine(nameof(GameProposePriseJoueur1), tour);

                    else
                    {
                        Belote.jeu_Preneur = IA.ChoisiSiPrends(Belote.jeu_JoueurRecevantLaDonne, tour);
                    }

                    if (Belote.jeu_Preneur > 0)
                    {
                        // In round 2 the announcement shows the chosen trump colour, in round 1
                        // the word "Prends".
                        GameAnnimMessageJoueur(Belote.jeu_JoueurRecevantLaDonne, tour == 2 ? Belote.CoulStr(Belote.jeu_CoulAtout) : "Prends");
                    }
                    else
                    {
                        tourdeprise = tour;
                       
                        if (tour == 1 && Belote.jeu_Preneur == 0)
                            GameAnnimMessageJoueur(Belote.jeu_JoueurRecevantLaDonne, "Passe");
                        if (tour == 2 && Belote.jeu_Preneur == 0)
                            GameAnnimMessageJoueur(Belote.jeu_JoueurRecevantLaDonne, "Passe");
                    }
                }
            }
            tour++;

        } // end of while tour 1 et 2

        // Tout le monde a passé => donne la main au joueur suivant et relance les distributions
        JoueurPriseSolo = 0;
        yield return new WaitForSeconds(2);
        if (Gm.GetGameState() == ClassGameState.PhaseType.Phase_Stop) yield break;
        // When everyone has passed, the round number is decremented so the redeal reuses it, and a
        // new round is requested.
        if (Belote.jeu_Preneur == 0)
        {
            print("Personne n'a pris apres deux tours");
            yield return new WaitForSeconds(2);
            Belote.jeu_MeneNum--;
            if (Gm.GetGameState() == ClassGameState.PhaseType.Phase_Stop) yield break;
            Gm.SetGameState(ClassGameState.PhaseType.Phase_NouvelleMene);
        }

        if (Belote.jeu_Preneur > 0)
        {
            Debug.Log("Le preneur est le joueur " + Belote.jeu_Preneur + " au tour " + tourdeprise);
            Gm.SetGameState(ClassGameState.PhaseType.Phase_Distribue_3);
        }


    }

    // Affiche le message d'un joueur en cours de jeu

    private void AfficherAnnonceAnimee(int joueur, string texte)
    {
        // The Annonces3D component is added on first use and reused afterwards.
        Annonces3D calque = GetComponent<Annonces3D>();
        if (calque == null) calque = gameObject.AddComponent<Annonces3D>();
        calque.Afficher(joueur, texte);
    }

    private void MasquerAnnoncesAnimees()
    {
        Annonces3D calque = GetComponent<Annonces3D>();
        if (calque != null) calque.MasquerTout();
    }

    public virtual void GameAnnimMessageJoueur(int joueurNum, string texte)
    {
        AfficherAnnonceAnimee(joueurNum, texte);
    }

    public virtual void RendinvisibleLesTextes()
    {
        MasquerAnnoncesAnimees();
    }

    /// <summary>
    /// Builds the card visuals only once per component. The prefab must load from Resources and
    /// contain exactly 32 Carte3DObjet, inactive ones included, with values 1 to 32 each appearing
    /// once. Otherwise an InvalidOperationException is thrown.
    /// </summary>
    public virtual void GameFabricationDesCartes()
    {
        if (paquetVisuel != null) return;
        GameObject prefab = Resources.Load<GameObject>("Prefab/Paquet32Cartes");
        if (prefab == null) throw new InvalidOperationException("Paquet de 32 cartes préparées absent.");
        paquetVisuel = Instantiate(prefab);
        paquetVisuel.name = "Paquet32Cartes";
        Carte3DObjet[] cartes = paquetVisuel.GetComponentsInChildren<Carte3DObjet>(true);
        if (cartes.Length != 32) throw new InvalidOperationException("Le paquet doit contenir 32 cartes.");
        foreach (Carte3DObjet carte in cartes)
        {
            int id = carte.value;
            if (id < 1 || id > 32 || cartesVisuelles[id] != null)
                throw new InvalidOperationException("Identité de carte absente ou dupliquée.");
            cartesVisuelles[id] = carte;
        }
    }

    /// <summary>
    /// Returns null for numbers outside 1 to 32 or for slots not yet filled.
    /// </summary>
    public virtual GameObject GameGetCarteobject(int num)
    {
        if (num < 1 || num > 32 || cartesVisuelles[num] == null) return null;
        return cartesVisuelles[num].gameObject;
    }

    /// <summary>
    /// Places player 1's cards on the rack in hand order, using slots 1 to n.
    /// </summary>
    public virtual void GameAfficheCartesJ1()
    {
        int compteur1 = 0;
        foreach (int carteligne in Belote.Joueur_Main1)
        {
            compteur1++;
            GameGetCarteobject(carteligne).SendMessage("PlaceCarteSurChevalet", compteur1);
        }
    }

    /// <summary>
    /// Sorts player 1's hand and redraws it, doing nothing once the game is stopped.
    /// </summary>
    public virtual void GameOrdonne8cartesJ1()
    {
        if (Gm.GetGameState() == ClassGameState.PhaseType.Phase_Stop) return;
        Belote.Main_OrdonneJeu();
        // réaffiche la main ordonnées après 3 cartes sur chevalet pour le joueur 1
        GameAfficheCartesJ1();
    }
    public virtual void GameOrdonne5cartesJ1()
    {
        if (Gm.GetGameState() == ClassGameState.PhaseType.Phase_Stop) return;
        Belote.Main_OrdonneJeu();
        // réaffiche la main ordonnée pour le joueur 1
        GameAfficheCartesJ1();
    }

    /// <summary>
    /// Shows player 1's five cards, then moves on to bidding.
    /// </summary>
    public virtual void GamePlace5cartesJ1()
    {
        Debug.Log("Place les 5 cartes :" + Belote.Joueur_Main1);

        if (Gm.GetGameState() == ClassGameState.PhaseType.Phase_Stop) return;
        GameAfficheCartesJ1();
        Gm.SetGameState(ClassGameState.PhaseType.Phase_ChoisiQuiPrend);
    }

    /// <summary>
    /// Hand indices 5 to 7 go to rack slots 6 to 8. After a pause the full hand of eight is sorted,
    /// and the current player, set to the last receiver by the second deal, is advanced to lead the
    /// first trick.
    /// </summary>
    public virtual IEnumerator GamePlace3cartesJ1()
    {
        for (int compteur1 = 6; compteur1 < 9; compteur1++)
        {
            if (Gm.GetGameState() == ClassGameState.PhaseType.Phase_Stop) yield break;
            GameGetCarteobject(Belote.Joueur_Main1[compteur1 - 1]).SendMessage("PlaceCarteSurChevalet", compteur1);
        }
        yield return new WaitForSeconds(2.1f);
        if (PartieArretee) yield break;
        GameOrdonne8cartesJ1();
        Belote.AvanceJoueurEnCours(); // démarre les cartes à la gauche du donneur
        Gm.SetGameState(ClassGameState.PhaseType.Phase_JeuEncours);
    }

    /// <summary>
    /// The dealer's spot is derived from that player's arrival point and seat position.
    /// </summary>
    public virtual Vector3 GameGetPositionDuPaquet()
    {
        int donneur = Belote.jeu_DonneurEnCours;
        return TrajetCartesTable.PositionDonneur(
            GameObject.Find($"P{donneur}Arrivee").transform,
            GameObject.Find($"P{donneur}Position").transform);
    }

    /// <summary>
    /// Card rank r is placed in slot (r + 32 − k) % 32, where k is the number of cards lifted. With
    /// k = 10, rank 10 lands in slot 0 and rank 0 in slot 22. Heights follow the slot. The cut is
    /// then animated toward the player on the dealer's left, as given by the rotation.
    /// </summary>
    public virtual IEnumerator GameSyncroniseLePaquetAvecLaClasseBelote(int cartesSoulevees)
    {
        Vector3 donneur = GameGetPositionDuPaquet();
        // Empile le paquet dans l'ordre de la coupe devant le donneur, puis anime la coupe.
        Transform[] pivots = new Transform[32];
        Vector3[] cibles = new Vector3[32];
        for (int rang = 0; rang < 32; rang++)
        {
            Carte3DObjet physique = GameGetCarteobject(Belote.jeu_Pile[rang + 1]).GetComponent<Carte3DObjet>();
            physique.AnnuleAnimationsEnCours();
            physique.positionDansLaPile = rang + 1;
            int apresCoupe = (rang + pivots.Length - cartesSoulevees) % pivots.Length;
            pivots[apresCoupe] = physique.transform.parent;
            cibles[apresCoupe] = new Vector3(donneur.x, 0.04f + TrajetCartesTable.Epaisseur * (apresCoupe + 1), donneur.z);
        }
        yield return TrajetCartesTable.Deplacer(pivots, cibles, Quaternion.identity, 1.35f);
        int gaucheDuDonneur = ReglesIA.Suivant(Belote.jeu_DonneurEnCours, -Belote.jeu_SensRotation);
        Vector3 direction = GameObject.Find($"P{gaucheDuDonneur}Arrivee").transform.position - donneur;
        yield return TrajetCartesTable.Couper(pivots, cartesSoulevees, donneur, direction);
    }

    /// <summary>
    /// Deals 20 cards from the top, pile[32] down to pile[13], starting with the player after the
    /// dealer. Plays 1 to 12 give packets of three to each player. At play 13 the count passes
    /// three, the next player is reached and the packet size drops to two, so each player ends with
    /// 3 + 2 = 5 cards.
    /// </summary>
    public virtual IEnumerator GameDistribue5CartesSurJoueurs()
    {
        GameObject carte = null;
        int Nb = 0, NbMax = 3;
        Belote.jeu_JoueurRecevantLaDonne = Belote.jeu_DonneurEnCours;
        Belote.AvanceJoueurRecevantLaDonne(); // le joueur le plus à gauche du donneur reçoit les premiers cartes
        for (int compteur1 = 1; compteur1 < 21; compteur1++)
        {
            if (Gm.GetGameState() == ClassGameState.PhaseType.Phase_Stop) yield break;
            if (++Nb > NbMax) // max 3 cartes de chaque joueurs  par distribution
            {
                Belote.AvanceJoueurRecevantLaDonne();
                Nb = 1;                                 // car on va jouer la première carte du paquet de 3
                if (compteur1 > 12) NbMax = 2;          // le 5ème pour les joueurs sauf le premier de la donne qui en a déjà 3
                yield return new WaitForSeconds(0.2f);
            }
            // Play 1 takes pile[32] and play 20 takes pile[13].
            int cartepile = Belote.jeu_Pile[33 - compteur1];
            carte = GameGetCarteobject(cartepile);
            carte.SendMessage("DistribueCarte", Belote.jeu_JoueurRecevantLaDonne);
            GameSendCartesToMainDansClassBelote(Belote.jeu_JoueurRecevantLaDonne, cartepile);
            carte.SendMessage("RetourneCarteFaceVersLeHaut");
            yield return new WaitForSeconds(0.2f);
        } // prêt une main pour 5 cartes par personne

        yield return new WaitForSeconds(2);
        GameOrdonne5cartesJ1();
        if (Gm.GetGameState() == ClassGameState.PhaseType.Phase_Stop) yield break;
        // The first deal consumed pile[32] down to pile[13], so pile[12] is the next card and is
        // turned up for bidding next to pile[11].
        Belote.jeu_CarteProposee = Belote.jeu_Pile[12]; // 6ème carte du paquet au Dealer (2+(1*4)+1 donne 11  -1 à cause du tableau de cartes commence à 0 à 10 en fait , 12 sera la premiere carte du joueur suivant)
        var carteProposee = GameGetCarteobject(Belote.jeu_CarteProposee).GetComponent<Carte3DObjet>();
        var carteDonneur = GameGetCarteobject(Belote.jeu_Pile[11]).GetComponent<Carte3DObjet>();
        carteProposee.AnnuleAnimationsEnCours();
        yield return carteProposee.AnimerRetournement(0.38f, 0.55f, 0.4f,
            TrajetCartesTable.PositionCarteRetournee(carteProposee, carteDonneur));
        Debug.Log("<color=green>Atout proposé à Joueur " + Belote.jeu_JoueurRecevantLaDonne + " Carte : " + Belote.jeu_CarteProposee + " " + Belote.CarteStr(Belote.jeu_CarteProposee) + "</color>");
        if (PartieArretee) yield break;
        Gm.SetGameState(ClassGameState.PhaseType.Phase_PlaceLescartesJoueur_1);
    }

    /// <summary>
    /// The proposed card goes to the taker first. Plays 22 to 32 then deal pile[11] down to
    /// pile[1]; play 21 is skipped because 33 − 21 = 12 is the proposed card. The taker's packet is
    /// two and the others' three: 3 + 3 + 3 + 2 = 11 cards. The last receiver becomes the current
    /// player.
    /// </summary>
    public virtual IEnumerator GameDistribue3CartesSurJoueurs()
    {
        GameObject carte = null;
        int Nb = 0, NbMax = 3;
        // Je donne d'abord la carte proposée au Preneur
        int cartepile = Belote.jeu_CarteProposee;
        carte = GameGetCarteobject(cartepile);
        carte.SendMessage("DistribueCarte", Belote.jeu_Preneur);
        GameSendCartesToMainDansClassBelote(Belote.jeu_Preneur, cartepile);
        yield return new WaitForSeconds(2);

        //On reprend la  distribution à 3 cartes chez chaque joueur, le preneur n'en reçoit plus que 2
        Belote.AvanceJoueurRecevantLaDonne(); // le joueur suivant au donneur reçoit les 2ème 3 cartes
        for (int compteur1 = 22; compteur1 < 33; compteur1++)
        {
            if (Gm.GetGameState() == ClassGameState.PhaseType.Phase_Stop) yield break;
            Nb++;
            if (Belote.jeu_JoueurRecevantLaDonne == Belote.jeu_Preneur) NbMax = 2; else NbMax = 3;
            if (Nb > NbMax)                    // max 3 cartes de chaque joueurs  par distribution
            {
                Belote.AvanceJoueurRecevantLaDonne();
                Nb = 1;                                 // car on va jouer la première carte du paquet de 3
                yield return new WaitForSeconds(0.2f);
            }
            cartepile = Belote.jeu_Pile[33 - compteur1];
            carte = GameGetCarteobject(cartepile);
            carte.SendMessage("DistribueCarte", Belote.jeu_JoueurRecevantLaDonne);
            GameSendCartesToMainDansClassBelote(Belote.jeu_JoueurRecevantLaDonne, cartepile);
            carte.SendMessage("RetourneCarteFaceVersLeHaut");
            yield return new WaitForSeconds(0.2f);
        } // prêt une main pour 8 cartes par personne

        yield return new WaitForSeconds(1);
        if (Gm.GetGameState() == ClassGameState.PhaseType.Phase_Stop) yield break;
        // définition du premier joueur en cours après choix de l'atout pendant la partie , démarre le joueur le plus à gauche du donneur et ainsi de suite
        Belote.jeu_JoueurEnCours = Belote.jeu_JoueurRecevantLaDonne;
        Gm.SetGameState(ClassGameState.PhaseType.Phase_PlaceLescartesJoueur_1ApresChoixAtout);
    }

    /// <summary>
    /// Player numbers outside 1 to 4 add nothing.
    /// </summary>
    public virtual void GameSendCartesToMainDansClassBelote(int Joueur, int carte)
    {
        // ajoute dans la main en cours les cartes des joueurs

        if (Joueur == 1) Belote.Joueur_Main1.Add(carte);
        if (Joueur == 2) Belote.Joueur_Main2.Add(carte);
        if (Joueur == 3) Belote.Joueur_Main3.Add(carte);
        if (Joueur == 4) Belote.Joueur_Main4.Add(carte);
    }


    /// <summary>
    /// Returns Testjoueur's text for the card's position in player 1's hand, where an empty string
    /// means playable. A card not in the hand gives a non-empty text.
    /// </summary>
    public virtual string GameVerifieSiCarteEstJouable(int CarteNum)
    {
        System.Collections.Generic.List<int> Main = Belote.RenvoieTableauMain(1);
        string retour = "";
        for (int compte = 0; compte < Main.Count; compte++)
        {
            if (CarteNum == Main[compte])
            {
                retour = Belote.Testjoueur(1, compte);
            }
        }
        if (Main.Contains(CarteNum)) return retour;
        return "xxxxx";
    }


    /// <summary>
    /// Restarts the message timer, so the newest message always gets its full two seconds.
    /// </summary>
    public void GameAfficheMessagePeutOuPasJouer(string erreur)
    {
        // Annule le message précédent pour afficher tout de suite le message de la carte
        if (messageCarte != null) StopCoroutine(messageCarte);
        messageCarte = StartCoroutine(AfficherErreurCarte(erreur));
    }

    /// <summary>
    /// The handle is cleared at the end, so a later click finds no message left to stop.
    /// </summary>
    private IEnumerator AfficherErreurCarte(string erreur)
    {
        var interfaceJeu = UI_Interface.PanelScore.GetComponentInParent<UI_Interface>();
        interfaceJeu.EnvoieMessageAJoueur(erreur);
        // Temps réel : le message reste affiché deux secondes même si le temps du jeu est ralenti ou pausé.
        yield return new WaitForSecondsRealtime(2f);
        interfaceJeu.EnvoieMessageAJoueur("");
        messageCarte = null;
    }

    /// <summary>
    /// The rotation prefers a stored UI_SensRotation, then jeu_SensRotation, then −1. The loaded
    /// values are pushed to Panel-Options and Panel-NewGame, which must both be present in the
    /// scene.
    /// </summary>
    public virtual void GameChargementDesPreferencesJoueur()
    {
        Belote.jeu_Speed = PlayerPrefs.GetInt("jeu_Speed", 2);                    // Charge la vitesse du jeu Normale
        Belote.jeu_MelangeAchaqueDonne = PlayerPrefs.GetInt("PanelOptions_SetOnLoadToggleValuejeu_MelangeAchaqueDonne", 0) == 1;
        Belote.jeu_SonDuJeu = PlayerPrefs.GetInt("PanelOptions_SetOnLoadToggleValuejeu_Son", 1) == 1;                   // Charge le son du jeu activé
        Belote.jeu_SensRotation = PlayerPrefs.GetInt("UI_SensRotation",
            PlayerPrefs.GetInt("jeu_SensRotation", -1));    // Charge le Sens de rotation du jeu par défaut >Sens Carte trigo
        Belote.jeu_MontreScoreFindeMene = PlayerPrefs.GetInt("jeu_MontreScoreFinMene", 1) == 1;  // montre score en fin de partie

        // Niveaux des joueurs choisi IA 1 ou IA 2
        // Pour chaque joueur "IA_Joueur" + 1
        iaJoueur1 = ChargeNiveauIA("IA_Joueur1", 1);
        iaJoueur2 = ChargeNiveauIA("IA_Joueur2", 2);
        iaJoueur3 = ChargeNiveauIA("IA_Joueur3", 1);
        iaJoueur4 = ChargeNiveauIA("IA_Joueur4", 2);

        // Applique les options sur la page options panel via un SendMessage
        GameObject.Find("Panel-Options").SendMessage("PanelOptions_SetOnLoadToggleValueMontreScoreFindeMeneDujeu",
            Belote.jeu_MontreScoreFindeMene);
        GameObject.Find("Panel-Options").SendMessage("PanelOptions_SetOnLoadToggleValuejeu_Speed", Belote.jeu_Speed);
        GameObject.Find("Panel-Options").SendMessage("PanelOptions_SetOnLoadToggleValuejeu_MelangeAchaqueDonne",
            Belote.jeu_MelangeAchaqueDonne);
        GameObject.Find("Panel-Options").SendMessage("PanelOptions_SetOnLoadToggleValueSonDujeu", Belote.jeu_SonDuJeu);
        // Applique le sens du jeu sur the Fenetre de preferences Nouvelle partie
        GameObject.Find("Panel-NewGame").SendMessage("PanelNewGame_SetOnLoadToggleValuejeu_SensRotation", Belote.jeu_SensRotation);
    }

    /// <summary>
    /// The rotation is written under jeu_SensRotation only, so at load a stored UI_SensRotation
    /// still takes precedence.
    /// </summary>
    public virtual void GameSauvegardeDesPreferencesJoueur()
    {
        PlayerPrefs.SetInt("jeu_Speed", Belote.jeu_Speed); //Transfert des preferences vitesse du jeu de la classe Belote vers le joueur

        PlayerPrefs.SetInt("PanelOptions_SetOnLoadToggleValuejeu_MelangeAchaqueDonne",
            Belote.jeu_MelangeAchaqueDonne ? 1 : 0);
        PlayerPrefs.SetInt("PanelOptions_SetOnLoadToggleValuejeu_Son", Belote.jeu_SonDuJeu ? 1 : 0);
        PlayerPrefs.SetInt("jeu_SensRotation", Belote.jeu_SensRotation);
        PlayerPrefs.SetInt("jeu_MontreScoreFinMene", Belote.jeu_MontreScoreFindeMene ? 1 : 0);


        PlayerPrefs.SetInt("IA_Joueur1", (int)iaJoueur1);
        PlayerPrefs.SetInt("IA_Joueur2", (int)iaJoueur2);
        PlayerPrefs.SetInt("IA_Joueur3", (int)iaJoueur3);
        PlayerPrefs.SetInt("IA_Joueur4", (int)iaJoueur4);
        PreferencesJeu.Sauver();
    }

    /// <summary>
    /// Preferences are saved again on quit, so changes made since the last new game are kept.
    /// </summary>
    void OnApplicationQuit()
    {
        Debug.Log("Application ending and saved after " + Time.time + " seconds");
        GameSauvegardeDesPreferencesJoueur();
    }



    public bool PartieScoresEnLigne => partieScoresEnLigne;

    /// <summary>
    /// Returns null when there is no Canvas, or when it has no UI_PublicationScore.
    /// </summary>
    private UI_PublicationScore Publication()
    {
        GameObject canvas = GameObject.Find("Canvas");
        return canvas == null ? null : canvas.GetComponent<UI_PublicationScore>();
    }

    /// <summary>
    /// A stored 2 gives Niveau2, and any other stored value gives Niveau1.
    /// </summary>
    private static NiveauIA ChargeNiveauIA(string cle, int defaut)
        => PlayerPrefs.GetInt(cle, defaut) == 2 ? NiveauIA.Niveau2 : NiveauIA.Niveau1;
}
