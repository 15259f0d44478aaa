/*
 * Plays the game through the host scene on simulated time: Outils.Construire rebuilds the scene
 * for each test, clicks and typed commands go through Outils.Clic and Program.Executer, and
 * Moteur.Avancer or Moteur.Jusqua runs frames, the latter until a condition holds or a
 * simulated-time cap passes. Results are read from the screen dump Program.Ecran, the log lines in
 * Outils.Journal and the static Belote state. Commencer opens a new game from the menu, and
 * CommencerJusqua repeats normal games until the wanted situation for player 1 comes up before
 * another seat takes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static ClassGameState.PhaseType;

// Démarrage et partie solo au travers de la scène de l'exemple d'hôte, sur temps simulé : le joueur clique et tape
// ses commandes, le test lit l'écran (Program.Ecran) ou les préférences relues au démarrage suivant.
public class JeuTests
{
    static string Ecran => Program.Ecran();
    /// <summary>
    /// Read anew at each use, so polling loops see the current phase.
    /// </summary>
    static ClassGameState.PhaseType Phase => Game_Principale.Gm.GetGameState();
    static UI_PanelPrends1 Prends1 => Scene.Trouver<UI_PanelPrends1>("Panel-Prends1");
    static UI_PanelPrends2 Prends2 => Scene.Trouver<UI_PanelPrends2>("Panel-Prends2");

    // Vitesse rapide dans les options, puis Nouvelle partie dans le mode voulu.
    static void Commencer(bool automatique, bool rapide = false)
    {
        // The speed toggle is clicked in the options panel, which is closed again before the New
        // game menu is opened.
        if (rapide)
            foreach (string c in new[] { "MenuPrincipal/Button-Option", "Panel-Options/GroupVitesse/ToggleVitesse3", "Panel-Options/Button-Ferme" }) Outils.Clic(c);
        Outils.Clic("MenuPrincipal/Button-NewGame");
        Outils.Clic("Panel-NewGame/GroupPartie/Toggle-" + (automatique ? "Automatique" : "Normal"));
        Outils.Clic("Panel-NewGame/Button-Commencer");
    }

    // Partie normale recommencée jusqu'à ce que la condition tienne avant qu'un autre joueur ne prenne.
    static void CommencerJusqua(Func<bool> condition, Action joueur1 = null)
    {
        // Up to 100 deals; only the first try sets the fast speed, and later tries start a new
        // game without touching the options.
        for (int essai = 0; essai < 100; essai++)
        {
            Commencer(false, essai == 0);
            // joueur1 runs on every poll; reaching Phase_Distribue_3 ends the try, as by then
            // another seat has taken, and 120 simulated seconds cap it.
            Moteur.Jusqua(() => { joueur1?.Invoke(); return condition() || Phase == Phase_Distribue_3; }, 120f);
            // Checked again because the wait may have ended on the phase or on the cap instead.
            if (condition()) return;
        }
        Assert.Fail("condition jamais atteinte");
    }

    [Fact]
    public void Demarrage_MenuCadreEtPaquet_MiseAJourSansEffet()
    {
        Outils.Construire();
        // One simulated second lets the scene's start-up code run before the screen is read.
        Moteur.Avancer(1f);
        string ecran = Ecran;
        foreach (string bouton in new[] { "NewGame/Text : Nouvelle partie", "Score/Text : Score", "Option/Text : Options", "QuitGame/Text : Quitter", "Enregistrement/Text : Enregistrement" })
            Assert.Contains("MenuPrincipal/Button-" + bouton + "\n", ecran);
        Assert.Contains("Informations/Contenu/TextInfo : ", ecran);
        Assert.Contains("cartes : Origine1 · ciel : d'origine · temps ×2 · son actif", ecran);
        // Card n must hold value n for each n from 1 to 32.
        Assert.All(Enumerable.Range(1, 32), n => Assert.Equal(n, Scene.Carte(n).value));
        // La recherche de mise à jour lit le registre de Windows : ici elle s'arrête sur une exception journalisée.
        Assert.Contains(Outils.Journal, l => l.StartsWith("[Exception] DllNotFoundException") && l.Contains("UI_MiseAJourWindows.Start"));
    }

    [Fact]
    public void NouvellePartie_LesChoixDuPanneauLancentLaPartie()
    {
        Outils.Construire();
        // Relancée pendant une donne qui a un preneur : la nouvelle partie ne garde ni preneur ni atout.
        Commencer(true);
        // A trump colour above zero shows the deal has a taker.
        Assert.True(Moteur.Jusqua(() => Belote.jeu_CoulAtout > 0, 120f));
        Outils.Clic("MenuPrincipal/Button-NewGame");
        Assert.Contains("Panel-NewGame/Button-Commencer/Text : Commencer", Ecran);
        foreach (string c in new[] { "GroupPartie/Toggle-Automatique", "GroupRotation/Toggle-rotationAH", "ChoixIA-J3/Toggle-N2", "Button-Commencer" })
            Outils.Clic("Panel-NewGame/" + c);
        Assert.True(Moteur.Jusqua(() => Phase == Phase_ChoisiQuiPrend, 60f));
        Moteur.Image();
        string ecran = Ecran;
        Assert.DoesNotContain("Panel-NewGame/", ecran);
        Assert.Contains("TextInfo : 500 points | Score   Nous 0   ·   Eux 0", ecran);
        // While bids are open, J1's hand line holds exactly five ';'.
        Assert.Equal(5, ecran.Split('\n').Single(l => l.StartsWith("Main J1 :")).Count(c => c == ';'));
        // Toggle-rotationAH is expected to give jeu_SensRotation 1, and ChoixIA-J3 with N2 to put
        // seat 3 at Niveau2.
        Assert.Equal((Belote.PartieType.Gt_Automatique, 1, NiveauIA.Niveau2), (Belote.Jeu_PartieType, Belote.jeu_SensRotation, IA.NiveauDuJoueur(3)));
    }

    [Fact]
    public void PartieAutomatique_LesQuatreSiegesJouentJusquAuResultat()
    {
        Outils.Construire();
        Commencer(true, true);
        // 900 simulated seconds bound a whole fast game.
        Assert.True(Moteur.Jusqua(() => Scene.Canvas.transform.Find("AnnonceResultat") != null, 900f));
        int nous = Belote.jeu_PtsGlobalNous, eux = Belote.jeu_PtsGlobalEux;
        string ecran = Ecran;
        Assert.True(Math.Max(nous, eux) >= 500);
        // CompareTo plus one picks the verdict: 520 against 310 gives 2, VICTOIRE, and equal
        // totals give 1, MATCH NUL.
        Assert.Matches("AnnonceResultat/.* : " + new[] { "DÉFAITE", "MATCH NUL", "VICTOIRE" }[nous.CompareTo(eux) + 1] + "\n", ecran);
        // The gap is shown through LibellePoints of the absolute difference; a tie shows no gap.
        Assert.Contains("TextInfo : " + (nous == eux ? "Match nul" : (nous > eux ? "Victoire de " : "Défaite de ") + Belote.LibellePoints(Math.Abs(nous - eux))) + " | Dernière manche", ecran);
        // The result banner comes before the game reaches Phase_PartieFinie.
        Assert.True(Moteur.Jusqua(() => Phase == Phase_PartieFinie, 30f));
        // Chaque donne comptée : huit plis, huit cartes par siège, une ligne dans la colonne Nous.
        string[] donnes = Scene.Trouver<UI_PanelScore>("Panel-Score").ZoneTexteNous.text.Split('\n');
        // The last Nous line starts with the final total.
        Assert.StartsWith(nous + " (", donnes.Last());
        Assert.Equal(donnes.Length, Outils.Journal.Count(l => l.Contains("Phase Fin de la Mene")));
        Assert.Equal(8 * donnes.Length, Outils.Journal.Count(l => l.Contains("Phase jeu Ramasse pli")));
        for (int j = 1; j <= 4; j++)
            Assert.Equal(8 * donnes.Length, Outils.Journal.Count(l => l.Contains("JOUEUR QUI JOUE: " + j + " ")));
    }

    [Fact]
    public void DonneQuePersonneNePrend_RedistribueeSousLeMemeNumero()
    {
        Outils.Construire();
        bool encheres = false;
        // Le joueur 1 répond Non aux deux tours ; on attend une donne où les trois autres passent aussi.
        CommencerJusqua(() => encheres && Phase == Phase_NouvelleMene, () =>
        {
            // Read as Phase_ChoisiQuiPrend || (encheres && not Distribue_3): the flag turns on
            // with bidding and stays on until a deal's third distribution, so NouvelleMene with it
            // set means all four passed.
            encheres = Phase == Phase_ChoisiQuiPrend || encheres && Phase != Phase_Distribue_3;
            if (Prends1.visible) Outils.Clic("Panel-Prends1/Button-Non");
            if (Prends2.visible) Outils.Clic("Panel-Prends2/Button-Non");
        });
        Assert.Contains("Personne n'a pris apres deux tours", Outils.Journal);
        Assert.True(Moteur.Jusqua(() => Phase == Phase_ChoisiQuiPrend, 60f));
        Moteur.Image();
        string[] donnes = Outils.Journal.Where(l => l.Contains("Nouvelle donne !")).ToArray();
        // The last two deal lines are the same, so the redeal keeps its number.
        Assert.Equal(donnes[^2], donnes[^1]);
        Assert.Contains("Nouvelle donne ! Numéro 1 ", donnes[^1]);
        // Nothing has been scored.
        Assert.Contains("TextInfo : 500 points | Score   Nous 0   ·   Eux 0", Ecran);
    }

    [Fact]
    public void PriseDuJoueur1_OuiAuPremierTour()
    {
        Outils.Construire();
        CommencerJusqua(() => Prends1.visible);
        string ecran = Ecran;
        Assert.Contains("Panel-Prends1/TextPrends : Prenez-vous la carte retournée ?", ecran);
        Assert.Contains("TextMessagePourJoueur : À vous de prendre ou de passer", ecran);
        // The turned card's colour, read before the click, is the expected trump.
        int couleur = Belote.CarteCoul((byte)Belote.jeu_CarteProposee);
        Outils.Clic("Panel-Prends1/Button-Oui");
        Moteur.Avancer(0.5f);
        ecran = Ecran;
        Assert.DoesNotContain("Panel-Prends1/", ecran);
        Assert.Contains("TextInfo : Preneur  Vous | Atout  " + Belote.CoulStr(couleur), ecran);
        Assert.Contains(" J1 Prends;", ecran);
    }

    [Fact]
    public void PriseDuJoueur1_CouleurAuSecondTour_RetourneeInterdite()
    {
        Outils.Construire();
        CommencerJusqua(() => Prends2.visible, () => { if (Prends1.visible) Outils.Clic("Panel-Prends1/Button-Non"); });
        // The next colour in the cycle 1 to 4: Coeur 2 gives Pique 3, and Trefle 4 wraps to
        // Carreau 1.
        int retournee = Belote.CarteCoul((byte)Belote.jeu_CarteProposee), choisie = retournee % 4 + 1;
        string[] boutons = { "", "Carreau", "Coeur", "Pique", "Trefle" };
        Assert.Contains("Panel-Prends2/TextPrends : Choisissez une couleur", Ecran);
        // The button of the turned card's colour must refuse the click.
        Assert.False(Moteur.Cliquer(Scene.Trouver<UnityEngine.UI.Button>("Panel-Prends2/Button-" + boutons[retournee])));
        Outils.Clic("Panel-Prends2/Button-" + boutons[choisie]);
        Moteur.Avancer(0.5f);
        string ecran = Ecran;
        Assert.DoesNotContain("Panel-Prends2/", ecran);
        Assert.Contains("TextInfo : Preneur  Vous | Atout  " + Belote.CoulStr(choisie), ecran);
        // The hand line shows accented names, unlike the button names.
        Assert.Contains(" J1 " + new[] { "", "Carreau", "Cœur", "Pique", "Trèfle" }[choisie] + ";", ecran);
    }

    [Fact]
    public void JeuDuJoueur1_CarteInterditeRefuseeAvecLaRegle_CartePermiseJouee()
    {
        Outils.Construire();
        Game_Principale jeu = Scene.Jeu;
        // An empty string means playable; any other text is the rule that forbids the card.
        Func<int, bool> permise = c => jeu.GameVerifieSiCarteEstJouable(c) == "";
        int interdite = 0;
        Commencer(false, true);
        // Le joueur 1 prend, et joue une carte permise tant qu'il n'a pas de carte interdite en main.
        Assert.True(Moteur.Jusqua(() =>
        {
            if (Prends1.visible) Outils.Clic("Panel-Prends1/Button-Oui");
            if (Prends2.visible) Outils.Clic("Panel-Prends2/Button-Non");
            if (!jeu.AttendCarteJoueur1) return false;
            // FirstOrDefault gives 0 when every card is permitted, so 0 means none forbidden;
            // cards are numbered from 1.
            interdite = Belote.Joueur_Main1.FirstOrDefault(c => !permise(c));
            // Playing a permitted card moves the deal on until a hand holds a forbidden one.
            if (interdite == 0) Program.Executer("carte " + Belote.Joueur_Main1.First(permise));
            return interdite != 0;
        }, 900f));
        Moteur.Avancer(0.5f);
        Program.Executer("carte " + interdite);
        Moteur.Avancer(0.5f);
        // The refusal shown is the rule string for that card.
        Assert.Contains("TextMessagePourJoueur : " + jeu.GameVerifieSiCarteEstJouable(interdite) + "\n", Ecran);
        Assert.True(jeu.AttendCarteJoueur1);
        Assert.Contains(interdite, Belote.Joueur_Main1);
        int carte = Belote.Joueur_Main1.First(permise);
        Program.Executer("carte " + carte);
        // Accepted once the card sits in slot 0 of the current trick.
        Assert.True(Moteur.Jusqua(() => Belote.jeu_Plis_Encours[0] == carte, 5f));
        Assert.Contains(" J1 " + carte + "=", Ecran);
        Assert.DoesNotContain(carte, Belote.Joueur_Main1);
    }

    [Fact]
    public void Annonces_PassePrendsCouleurBeloteEtReBelote()
    {
        Outils.Construire();
        Commencer(true, true);
        HashSet<string> vues = new HashSet<string>();
        string[] couleurs = { "Carreau", "Cœur", "Pique", "Trèfle" };
        Assert.True(Moteur.Jusqua(() =>
        {
            for (int j = 1; j <= 4; j++)
            {
                Transform annonce = Scene.Jeu.transform.Find("Annonce-J" + j);
                // The mesh name of the letters is the announcement's word, stored as J<seat>
                // <word>.
                if (annonce.gameObject.activeSelf) vues.Add("J" + j + " " + annonce.Find("Lettres").GetComponent<MeshFilter>().sharedMesh.name);
            }
            // A finished game restarts, so rarer announcements get more deals.
            if (Phase == Phase_PartieFinie) Commencer(true);
            // Substring(3) drops the J<seat> prefix; Belote and ReBelote must come from the same
            // seat.
            return vues.Any(v => v.EndsWith(" Passe")) && vues.Any(v => v.EndsWith(" Prends")) && vues.Any(v => couleurs.Contains(v.Substring(3)))
                && vues.Any(v => v.EndsWith(" Belote") && vues.Contains(v.Replace("Belote", "ReBelote")));
        }, 3000f), string.Join(", ", vues));
    }

    [Fact]
    public void FenetreDuScore_FinDeDonneOngletsContinuerEtMenu()
    {
        Outils.Construire();
        UI_PanelScore score = Scene.Trouver<UI_PanelScore>("Panel-Score");
        Commencer(true, true);
        Assert.True(Moteur.Jusqua(() => score.visible, 300f));
        Moteur.Avancer(0.5f);
        string ecran = Ecran;
        foreach (string camp in new[] { "Nous", "Eux" })
        {
            Assert.Contains("ScoresPartie/Text" + camp + " : " + camp + "\n", ecran);
            // Each column shows a total with a signed change in brackets.
            Assert.Matches("Scroll View " + camp + "/Texte" + camp + @" : \d+ \([+-]?\d+\)\n", ecran);
        }
        Assert.Contains("Scroll View Details/TexteDetails : <b>Manche 1</b> | <b>Nous ", ecran);
        Outils.Clic("Panel-Score/OngletDernierPli");
        ecran = Ecran;
        Assert.DoesNotContain("ScoresPartie/", ecran);
        // The last trick of round 1 is trick 8.
        Assert.Contains("Panel-Score/DernierPli/TitrePli : Manche n° 1 — Pli n° 8\n", ecran);
        string gagnant = Regex.Match(ecran, @"DernierPli/GagnantPli : Pli remporté par le joueur ([1-4]) \((Nous|Eux)\)").Groups[1].Value;
        string[] sieges = Enumerable.Range(0, 4).Select(i => Regex.Match(ecran, "DernierPli/Joueur" + i + " : " + (i + 1) + @"\. Joueur ([1-4]) \((Nous|Eux)\)\n").Groups[1].Value).ToArray();
        // The four trick lines name four distinct players, and the winner is among them.
        Assert.Equal(new[] { "1", "2", "3", "4" }, sieges.OrderBy(s => s));
        Assert.Contains(gagnant, sieges);
        Outils.Clic("Panel-Score/OngletPartie");
        Assert.Contains("Panel-Score/ScoresPartie/TextNous : Nous\n", Ecran);
        Outils.Clic("Panel-Score/Button-Continue");
        Assert.DoesNotContain("Panel-Score/", Ecran);
        // The Score button opens the window, with Continuer, and a second click closes it.
        Outils.Clic("MenuPrincipal/Button-Score");
        Assert.Contains("Panel-Score/Button-Continue/Text : Continuer", Ecran);
        Outils.Clic("MenuPrincipal/Button-Score");
        Assert.DoesNotContain("Panel-Score/", Ecran);
    }

    [Fact]
    public void Molette_RapprocheEtEloigneLaCamera()
    {
        Outils.Construire();
        Moteur.Avancer(1f);
        Assert.Contains("Caméra : 11.00 -10.00", Ecran);
        // 120 moves 1.2 along the view: the first value drops by 1.2 × sin 50° ≈ 0.92 to 10.08,
        // and the second rises by 1.2 × cos 50° ≈ 0.77 to -9.23.
        Program.Executer("molette 120");
        Moteur.Avancer(1f);
        Assert.Contains("Caméra : 10.08 -9.23", Ecran);   // 1,2 vers l'avant de la caméra inclinée de 50°
        Program.Executer("molette -120");
        Moteur.Avancer(1f);
        Assert.Contains("Caméra : 11.00 -10.00", Ecran);
        // Au-delà de la borne (ZoomAmount ±10, soit 100 le long de la vue) la caméra s'arrête, puis revient au départ.
        Program.Executer("molette 20000");
        Moteur.Avancer(1f);
        // At the cap of 100 along the view: 11 − 76.60 = -65.60 and -10 + 64.28 = 54.28.
        Assert.Contains("Caméra : -65.60 54.28", Ecran);
        // -10000 asks for -100 along the view, which brings the camera from the cap exactly back
        // to the start.
        Program.Executer("molette -10000");
        Moteur.Avancer(1f);
        Assert.Contains("Caméra : 11.00 -10.00", Ecran);
        // Passé de la vitesse lente à la rapide, plusieurs appels tombent dans une image : le cran n'est compté qu'une fois.
        Outils.Clic("MenuPrincipal/Button-Option");
        Outils.Clic("Panel-Options/GroupVitesse/ToggleVitesse1");
        Moteur.Avancer(1f);
        Outils.Clic("Panel-Options/GroupVitesse/ToggleVitesse3");
        Program.Executer("molette 120");
        Moteur.Avancer(1f);
        // One notch still moves just 1.2, as at the start.
        Assert.Contains("Caméra : 10.08 -9.23", Ecran);
    }

    [Fact]
    public void Quitter_SauveLesPreferences_ReluesAuDemarrageSuivant()
    {
        // Construire returns the saved preferences, which a second Construire starts from.
        string preferences = Outils.Construire();
        Outils.Clic("MenuPrincipal/Button-Option");
        Outils.Clic("Panel-Options/GroupVitesse/ToggleVitesse1");
        Outils.Clic("MenuPrincipal/Button-QuitGame");
        // The quit is recorded as a request, and the save appears in the log.
        Assert.True(Moteur.QuitterDemande);
        Assert.Contains(Outils.Journal, l => l.StartsWith("Application ending and saved after"));
        Outils.Construire(preferences);
        // GetInt's default is 0, so reading -1 shows the key was written.
        Assert.Equal(-1, PlayerPrefs.GetInt("jeu_SensRotation", 0));   // écrit par OnApplicationQuit seulement
        Outils.Clic("MenuPrincipal/Button-Option");
        // The slow speed chosen before quitting is back, both ticked and in the status line.
        Assert.Contains("ToggleVitesse1/Label : Lente [x]", Ecran);
        Assert.Contains("temps ×1", Ecran);
    }
}
