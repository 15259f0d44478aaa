/*
 * Drives the host scene's Multijoueur window against a local server started per test, waiting in
 * real time for network replies while frames run on simulated time. The constructor builds the
 * scene and stores the server address before any window opens; Dispose leaves online play and then
 * stops the server. Ouvrir and CreerEtDemarrer are shared steps that click through the window and
 * assert each stage, and Client plays another seat by sending raw JSON commands over a WebSocket.
 */
using System;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Jeu en ligne : la fenêtre Multijoueur de la scène de l'hôte, reliée au serveur de doublure lancé pour chaque test.
public class EnLigneTests : IDisposable
{
    const string Fenetre = "Multijoueur/", Table1 = "Multijoueur/Tables/Table 1/";
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own server and port.
    /// </summary>
    ServeurLocal serveur = new ServeurLocal();

    public EnLigneTests()
    {
        Outils.Construire();
        // Written before any window opens, so the Multijoueur window connects to this test's
        // server and path.
        PlayerPrefs.SetString(UI_Multijoueur.CleServeur, "ws://127.0.0.1:" + serveur.Port + "/belote");
    }

    public void Dispose()
    {
        // Online play is left first, while the server still runs; the null check covers the test
        // that stops the server itself.
        Program.Executer("message Canvas RevenirAuSolo");
        serveur?.Dispose();
    }

    static string Texte(string chemin) => Scene.Trouver<Text>(chemin)?.text;
    /// <summary>
    /// A missing path gives null through ?., and comparing with true turns that into false.
    /// </summary>
    static bool Visible(string chemin) => Scene.Canvas.transform.Find(chemin)?.gameObject.activeInHierarchy == true;
    static string Message => Scene.Interface.TextMessagePourJoueur.text;

    // Le réseau va en temps réel, les images sur temps simulé : on attend au plus dix secondes réelles.
    static bool Attendre(Func<bool> condition, int secondes = 10)
    {
        DateTime fin = DateTime.Now.AddSeconds(secondes);
        bool vrai = false;
        // The result is kept in vrai so a real-time timeout reports false; the 36000 simulated
        // seconds only bound the frame loop, and Thread.Yield gives other threads a turn between
        // frames.
        Moteur.Jusqua(() => { Thread.Yield(); return (vrai = condition()) || DateTime.Now > fin; }, 36000f);
        return vrai;
    }

    static void Ouvrir()
    {
        Program.Executer("message Canvas OuvrirMultijoueur");
        // The failure message is the status text actually shown.
        Assert.True(Attendre(() => Texte(Fenetre + "Statut/Texte") == "Connecté au serveur"), Texte(Fenetre + "Statut/Texte"));
    }

    // Une table créée, réglée par l'hôte dans Panel-Options (vitesse 3, partenaire N2), démarrée.
    static void CreerEtDemarrer()
    {
        Ouvrir();
        Program.Executer("clic " + Fenetre + "Button-Creer");
        Assert.True(Attendre(() => Visible(Fenetre + "Button-Demarrer")));
        // The options are set between creating and starting the table, so the host's speed 3 and
        // N2 partner are in place when it starts.
        foreach (string clic in new[] { "MenuPrincipal/Button-Option", "Panel-Options/GroupVitesse/ToggleVitesse3", "Panel-Options/Partenaire bot/N2", "Panel-Options/Button-Ferme", Fenetre + "Button-Demarrer" })
            Program.Executer("clic " + clic);
        Assert.True(Attendre(() => Texte(Table1 + "Nom/Texte") == "Table 1 · en cours"));
    }

    // Un autre joueur : un simple client WebSocket qui envoie ses commandes.
    ClientWebSocket Client(params string[] commandes)
    {
        ClientWebSocket client = new ClientWebSocket();
        // Wait blocks until connected; each command goes out as one complete text message.
        client.ConnectAsync(new Uri("ws://127.0.0.1:" + serveur.Port + "/belote"), CancellationToken.None).Wait();
        foreach (string commande in commandes)
            client.SendAsync(Encoding.UTF8.GetBytes(commande), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
        return client;
    }

    [Fact]
    public void Ouvrir_QuitteLaPartieSoloEtMontreLesTables()
    {
        Program.Executer("clic MenuPrincipal/Button-NewGame");
        Program.Executer("clic Panel-NewGame/Button-Commencer");
        // A solo game runs first so the test can check that opening the window ends it.
        Assert.True(Moteur.Jusqua(() => Scene.Jeu.PartieSoloEnCours, 5f));
        using ClientWebSocket bob = Client("{\"type\":\"nom\",\"nom\":\"Bob\"}", "{\"type\":\"creer\"}");

        Ouvrir();
        Assert.True(Attendre(() => Texte(Table1 + "Siège 1/Texte") == "Bob"));
        Assert.False(Scene.Jeu.PartieSoloEnCours);
        Assert.Equal("libre", Texte(Table1 + "Siège 2/Texte"));
        Assert.True(Visible(Table1 + "Button-Rejoindre"));
        Assert.True(Visible(Fenetre + "Button-Creer"));
        Assert.Equal("Créez une table ou rejoignez-en une", Message);
    }

    [Fact]
    public void CreerEtDemarrer_LesReglagesDeLHoteEtDesBotsAuxPlacesLibres()
    {
        CreerEtDemarrer();
        Assert.StartsWith("Joueur ", Texte(Table1 + "Siège 1/Texte"));
        // The partner seat 3 gets the chosen N2; the other free seats 2 and 4 get N1.
        Assert.Equal(new[] { "IA N1", "IA N2", "IA N1" }, new[] { 2, 3, 4 }.Select(s => Texte(Table1 + "Siège " + s + "/Texte")));
        Assert.Equal(3f, Time.timeScale);
        Assert.False(Visible(Fenetre + "Button-Demarrer") || Visible(Fenetre + "Button-Creer"));
        Assert.True(Attendre(() => GameObject.Find("PaquetMultijoueur") != null && Message.EndsWith("de prendre ou de passer")));
    }

    [Fact]
    public void UneDonneEnLigne_EncheresCartesJouablesEtFenetreDuScore()
    {
        CreerEtDemarrer();
        UI_PanelScore score = Scene.Trouver<UI_PanelScore>("Panel-Score");
        int essai = 0;
        bool encheri = false;
        // Au 1er tour on passe, au 2e on prend dans la première couleur permise : la donne se joue toujours.
        // À son tour de jeu, on pointe l'une après l'autre les cartes de la main : seule une jouable part.
        // Une donne prise par un bot avant qu'on ait parlé est suivie d'une autre.
        Assert.True(Attendre(() =>
        {
            // Cliquer's result marks a bid as made; Any stops at the first colour button that
            // accepts the click.
            if (Moteur.Cliquer(Scene.Trouver<Button>("Panel-Prends1/Button-Non"))
                || new[] { "Carreau", "Coeur", "Pique", "Trefle" }.Any(c => Moteur.Cliquer(Scene.Trouver<Button>("Panel-Prends2/Button-" + c))))
                encheri = true;
            else if (Message == "À vous de jouer")
            {
                // The hand is taken as the card objects, among the 32, whose collider is enabled.
                int[] main = Enumerable.Range(1, 32).Where(n => GameObject.Find("PaquetMultijoueur/Pivot" + n + "/Carte" + n)?.GetComponent<Collider>().enabled == true).ToArray();
                // essai keeps counting across polls, so a refused card is followed by the next
                // one: with five cards, try 7 points at the third.
                if (main.Length > 0) Program.Executer("carte " + main[essai++ % main.Length]);
            }
            // A score window before our bid closes a deal we never spoke in, so it is dismissed
            // and the loop waits for the next deal.
            if (score.visible && !encheri) Moteur.Cliquer(Scene.Trouver<Button>("Panel-Score/Button-Continue"));
            return score.visible && encheri;
        }, 60));
        string detail = Texte("Panel-Score/ScoresPartie/Scroll View Details/TexteDetails");
        Assert.StartsWith("<b>Manche ", detail);
        Assert.Contains("\nPreneur  ", detail);
        // The Nous line must end in a total followed by its gain, either (+n) or (0).
        Assert.Matches(@"\d+ \((\+\d+|0)\)$", Texte("Panel-Score/ScoresPartie/Scroll View Nous/TexteNous"));
        Assert.Equal("Cliquez sur Continuer pour la manche suivante", Message);
        // Un refus du serveur (enchère ou carte non permise) s'afficherait dans le statut.
        Assert.Equal("Connecté au serveur", Texte(Fenetre + "Statut/Texte"));

        Program.Executer("clic Panel-Score/Button-Continue");
        Assert.True(Attendre(() => Message.EndsWith("de prendre ou de passer")));
        Assert.False(score.visible);
    }

    [Fact]
    public void UnSecondJoueurRejointLaTable_LaListeLeMontreAvecSaMedaille()
    {
        Ouvrir();
        Program.Executer("clic " + Fenetre + "Button-Creer");
        Assert.True(Attendre(() => Visible(Fenetre + "Button-Demarrer")));

        using ClientWebSocket bob = Client("{\"type\":\"nom\",\"nom\":\"Bob\",\"licence\":true}", "{\"type\":\"rejoindre\",\"table\":1}");
        Assert.True(Attendre(() => Texte(Table1 + "Siège 2/Texte") == "Bob"));
        Assert.NotNull(Scene.Canvas.transform.Find(Table1 + "Siège 2/Médaille de licence"));
        Assert.Null(Scene.Canvas.transform.Find(Table1 + "Siège 1/Médaille de licence"));
        Assert.Equal("libre", Texte(Table1 + "Siège 3/Texte"));
    }

    [Fact]
    public void RetourAuSolo_FermeLaFenetreEtRendLesPanneauxAuSolo()
    {
        CreerEtDemarrer();
        Assert.True(Attendre(() => GameObject.Find("PaquetMultijoueur") != null));

        Program.Executer("clic " + Fenetre + "Button-Fermer");
        // One frame lets the closing take effect before the checks.
        Moteur.Image();
        Assert.False(Scene.Interface.MultijoueurOuvert || Visible("Multijoueur"));
        Assert.Null(GameObject.Find("PaquetMultijoueur"));
        Assert.True(Visible("Panel-Options/GroupMelange"));
        // The time scale falls back from the online speed to the solo setting.
        Assert.Equal(Belote.jeu_Speed, Time.timeScale);
        Program.Executer("clic MenuPrincipal/Button-NewGame");
        Program.Executer("clic Panel-NewGame/Button-Commencer");
        Assert.True(Moteur.Jusqua(() => Scene.Jeu.PartieSoloEnCours, 5f));
    }

    [Fact]
    public void LeServeurDisparait_LeJeuDitPourquoiEtRevientAuSolo()
    {
        CreerEtDemarrer();
        // Set to null so Dispose does not stop it a second time.
        serveur.Dispose(); serveur = null;

        Assert.True(Attendre(() => !Scene.Interface.MultijoueurOuvert));
        // Les textes du jeu solo s'écrivent à l'image suivante.
        Moteur.Image();
        Assert.Matches("^Jeu en ligne interrompu : .+", Message);
        Assert.Matches("^Connexion perdue : .+", Texte(Fenetre + "Statut/Texte"));
        Assert.Null(GameObject.Find("PaquetMultijoueur"));
        Assert.True(Visible("Panel-Options/GroupMelange"));
    }
}
