using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Scores en ligne : l'onglet « Scores en ligne » de la fenêtre du score, la publication en fin de partie en 5000
// points, et le site des scores de la doublure (stubs/Serveur), lancé pour chaque test par ServeurLocal.
public class ScoresTests : IDisposable
{
    const string Site = "https://scores.example";
    const string Ligne = "Panel-Score/ScoresEnLigne/";
    static readonly HttpClient client = new HttpClient();

    // Remet l'état statique que ces tests changent ; UI_FenetreAnimee retient d'une scène à l'autre les fenêtres ouvertes.
    public void Dispose()
    {
        if (Scene.Canvas != null) { Scene.Canvas.GetComponent<UI_PublicationScore>().Abandonner(); Scene.Trouver<UI_PanelScore>("Panel-Score").HidePanel(); }
        UI_PanelEnregistrement.registered = false;
        Belote.jeu_PointsPourGagnerPartie = 1000; Belote.Jeu_PartieType = Belote.PartieType.Gt_Automatique;
        Belote.jeu_PtsGlobalNous = Belote.jeu_PtsGlobalEux = 0;
    }

    static string Texte(string chemin) => Scene.Trouver<Text>(chemin).text;

    // Les requêtes vont à un vrai serveur : le temps de l'attente, les images suivent le temps réel.
    static bool Attendre(Func<bool> condition)
    {
        Moteur.TempsReel = true;
        try { return Moteur.Jusqua(condition, 20f); }
        finally { Moteur.TempsReel = false; }
    }

    // La scène, les adresses https du jeu menées à ce serveur.
    static void Construire(ServeurLocal serveur)
    {
        Outils.Construire();
        Moteur.Adresses[Site] = serveur.Adresse;
    }

    static void OuvrirScoresEnLigne()
    {
        Program.Executer("clic MenuPrincipal/Button-Score");
        Program.Executer("clic Panel-Score/OngletEnLigne");
    }

    // Derrière le contrôle de licence : la fin d'une partie normale en 5000 points, J2 et J4 en N2, posée directement.
    static void FinDePartie5000(int nous, int eux)
    {
        UI_PanelEnregistrement.registered = true;
        Belote.jeu_PointsPourGagnerPartie = 5000; Belote.Jeu_PartieType = Belote.PartieType.Gt_Normal;
        Program.Executer("message SceneJeu DebutPartieScoresEnLigne");
        IA.ConfigureJoueur(2, NiveauIA.Niveau2); IA.ConfigureJoueur(4, NiveauIA.Niveau2);
        Belote.jeu_PtsGlobalNous = nous; Belote.jeu_PtsGlobalEux = eux;
        ClassGameState.jeu_PhaseType = ClassGameState.PhaseType.Phase_PartieFinie;
        Program.Executer("message SceneJeu FinPartieScoresEnLigne");
    }

    // Fichier de scores de départ, dans l'ordre de publication.
    static string Scores(params (string nom, string date, int difference)[] scores)
        => JsonSerializer.Serialize(scores.Select(s => new { s.nom, s.date, score = 5000, s.difference }));

    static HttpResponseMessage Ajouter(ServeurLocal serveur, string formulaire) => client.PostAsync(serveur.Adresse + "/ajoutScore.php",
        new StringContent(formulaire, Encoding.UTF8, "application/x-www-form-urlencoded")).Result;

    [Fact]
    public void OngletScoresEnLigne_MontreJourSemaineEtAnneeAvecLeursDates()
    {
        using ServeurLocal serveur = new ServeurLocal("2025-06-15", Scores(("Bob", "2025-06-10", 1500), ("Alice", "2025-06-15", 800)));
        Construire(serveur);
        OuvrirScoresEnLigne();

        Assert.True(Attendre(() => Texte(Ligne + "Pseudo0") != ""));
        Assert.Equal("Jour (15/06) — Top 3", Texte(Ligne + "TitreJour"));
        Assert.Equal("Semaine (09/06–15/06) — Top 3", Texte(Ligne + "TitreSemaine"));
        Assert.Equal("Meilleur de 2025", Texte(Ligne + "TitreAnnee"));
        Assert.Equal(new[] { "Alice +800", "Bob +1500", "Alice +800", "Bob +1500" },
            new[] { 0, 3, 4, 6 }.Select(i => Texte(Ligne + "Pseudo" + i) + " " + Texte(Ligne + "Ecart" + i)));
    }

    [Fact]
    public void Actualiser_RechargeLeClassement()
    {
        using ServeurLocal serveur = new ServeurLocal();
        Construire(serveur);
        OuvrirScoresEnLigne();
        Assert.True(Attendre(() => Texte(Ligne + "Pseudo0") == "Aucun score"));

        Ajouter(serveur, "nom=Alice&score=5200&difference=1200");
        Program.Executer("clic Panel-Score/ActualiserClassement");

        Assert.True(Attendre(() => Texte(Ligne + "Pseudo0") == "Alice"));

        // La fenêtre désactivée pendant la requête : réactivée, elle recharge le classement.
        Ajouter(serveur, "nom=Bob&score=5500&difference=1500");
        Program.Executer("clic Panel-Score/ActualiserClassement");
        GameObject panneau = Scene.Trouver<UI_PanelScore>("Panel-Score").gameObject;
        panneau.SetActive(false);
        panneau.SetActive(true);
        Assert.True(Attendre(() => Texte(Ligne + "Pseudo0") == "Bob"));
    }

    [Fact]
    public void SiteArrete_LOngletDitLesScoresIndisponibles()
    {
        ServeurLocal serveur = new ServeurLocal();
        serveur.Dispose();
        Construire(serveur);
        OuvrirScoresEnLigne();

        Assert.True(Attendre(() => Texte(Ligne + "Statut").StartsWith("Scores temporairement indisponibles.")));
    }

    [Fact]
    public void FinDePartie5000_OuvreLaPublicationAvecLeResultat()
    {
        Outils.Construire();
        FinDePartie5000(5123, 3456);

        Assert.True(Scene.Trouver<RectTransform>("Panel-Publication").gameObject.activeSelf);
        Assert.Equal("Votre équipe (J1 et J3) : 5123 points\nIA N2 (J2 et J4) : 3456 points\nÉcart pour le classement : +1667",
            Texte("Panel-Publication/TextBilan"));
    }

    [Fact]
    public void Publier_SansPseudo_DemandeUnPseudo()
    {
        Outils.Construire();
        FinDePartie5000(5123, 3456);

        Program.Executer("clic Panel-Publication/Button-Publier");

        Assert.Equal("Saisissez votre pseudo avant de publier.", Texte("Panel-Publication/TextMessage"));
    }

    [Fact]
    public void Publier_AvecPseudo_PublieEtLeClassementMontreLeScore()
    {
        using ServeurLocal serveur = new ServeurLocal();
        Construire(serveur);
        // Classement déjà chargé avant la publication : la publication doit le faire relire.
        OuvrirScoresEnLigne();
        Assert.True(Attendre(() => Texte(Ligne + "Pseudo0") == "Aucun score"));
        FinDePartie5000(5123, 3456);

        Program.Executer("saisie Panel-Publication/InputField-Pseudo Zoé");
        Program.Executer("clic Panel-Publication/Button-Publier");
        Assert.True(Attendre(() => Texte("Panel-Publication/TextMessage") != "Publication en cours…"));
        Assert.Equal("Score publié ! L'écart de +1667 points a été inscrit.", Texte("Panel-Publication/TextMessage"));
        Program.Executer("clic Panel-Publication/Button-Fermer");
        OuvrirScoresEnLigne();

        Assert.True(Attendre(() => Texte(Ligne + "Pseudo0") == "Zoé"));
        Assert.Equal("+1667", Texte(Ligne + "Ecart0"));
    }
}
