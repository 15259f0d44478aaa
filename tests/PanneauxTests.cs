/*
 * Drives the host example scene through clicks on its Canvas panels, then checks both the screen
 * text from Program.Ecran and the static game state. Most tests build the scene with a fresh
 * preferences file through Outils.Construire, change settings, and then rebuild with the same
 * returned path to check that the settings were saved and read back. Dispose clears the static
 * registered flag after every test, because two tests set it and static state outlives the test
 * instance.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// Options, jeu de cartes, décor, niveaux d'IA, enregistrement et liens, au travers des panneaux
// de la scène de l'exemple d'hôte. Le démarrage suivant est une reconstruction avec le même fichier de préférences.
public class PanneauxTests : IDisposable
{
    /// <summary>
    /// Re-rendered on each read, so tests that check several lines of one state copy it into a
    /// local first.
    /// </summary>
    static string Ecran => Program.Ecran();

    // Le joueur redevient non enregistré, comme au lancement.
    public void Dispose() => UI_PanelEnregistrement.registered = false;

    [Fact]
    public void Options_ChaqueChoixAppliqueEnregistreEtRelu()
    {
        string preferences = Outils.Construire();
        Outils.Clic("MenuPrincipal/Button-Option");
        foreach (string c in new[] { "GroupVitesse/ToggleVitesse3", "GroupSon/Toggle-SonOn", "GroupMelange/ToggleMelangeChaqueDonneYes", "GroupMontreScore/Toggle-ScoreOn" })
            Outils.Clic("Panel-Options/" + c);
        // The expected values show that the sound and score toggles ended unchecked after their
        // click, while speed 3 and shuffle each deal took effect at once.
        Assert.Contains("temps ×3 · son coupé", Ecran);
        Assert.Equal((true, false), (Belote.jeu_MelangeAchaqueDonne, Belote.jeu_MontreScoreFindeMene));
        // Passing the earlier path makes this rebuild read the file the first scene wrote.
        Outils.Construire(preferences);
        Outils.Clic("MenuPrincipal/Button-Option");
        string ecran = Ecran;
        Assert.Contains("ToggleVitesse3/Label : Rapide [x]", ecran);
        Assert.Contains("Toggle-SonOn/Label : Son du jeu [ ]", ecran);
        Assert.Contains("ToggleMelangeChaqueDonneYes/Label : Mélange à chaque manche [x]", ecran);
        Assert.Contains("Toggle-ScoreOn/Label : Score en fin de manche [ ]", ecran);
        Assert.Contains("temps ×3 · son coupé", ecran);
    }

    [Fact]
    public void JeuDeCartes_FaceSurToutesLesCartesMemeInactives_Enregistree()
    {
        string preferences = Outils.Construire();
        // Card 7 is hidden before the deck changes, so the assertion below also proves the face
        // reaches inactive cards.
        Scene.Carte(7).gameObject.SetActive(false);
        Outils.Clic("MenuPrincipal/Button-Option");
        Outils.Clic("Panel-Options/ChoixJeuCartes/Toggle-Vintage");
        // Each material is named after the deck plus the card number, so Vintage1 to Vintage32
        // covers all 32 cards.
        Assert.All(Enumerable.Range(1, 32), n => Assert.Equal("Vintage" + n, Scene.Carte(n).GetComponent<Renderer>().sharedMaterial.name));
        Outils.Construire(preferences);
        Moteur.Image();
        Outils.Clic("MenuPrincipal/Button-Option");
        Assert.Contains("Toggle-Vintage/Label : Rétro vintage [x]", Ecran);
        Assert.Contains("cartes : Vintage1", Ecran);
    }

    [Fact]
    public void Decor_PanoramaCharge_FichierIlisibleGardeLeDecor_Enregistre()
    {
        string preferences = Outils.Construire();
        Outils.Clic("MenuPrincipal/Button-Option");
        Outils.Clic("Panel-Options/Choix du décor/Salon émeraude");
        // Kept so that the check after the failed load can compare the skybox by reference.
        Material salon = RenderSettings.skybox;
        Assert.Contains("ciel : panorama", Ecran);
        // Un panorama qui ne se lit pas (ici absent) laisse le décor en place, sans rien enregistrer.
        Moteur.DossierDonnees = Path.Combine(Path.GetTempPath(), "belote-sans-decors");
        Outils.Clic("Panel-Options/Choix du décor/Orangerie de nuit");
        Assert.Contains("[Avertissement] Décor Windows indisponible : Orangerie de nuit", Outils.Journal);
        Assert.Same(salon, RenderSettings.skybox);
        // The failed choice leaves the previous decor toggle checked.
        Assert.Contains("Choix du décor/Salon émeraude/Label : Salon émeraude [x]", Ecran);
        Outils.Construire(preferences);
        Outils.Clic("MenuPrincipal/Button-Option");
        Assert.Contains("Choix du décor/Salon émeraude/Label : Salon émeraude [x]", Ecran);
        Assert.Contains("ciel : panorama", Ecran);
    }

    [Fact]
    public void NiveauxIA_EnregistresParSiege_J2J4TenusEnN2AvecScoresEnLigne()
    {
        string preferences = Outils.Construire();
        Outils.Clic("MenuPrincipal/Button-NewGame");
        Outils.Clic("Panel-NewGame/ChoixIA-J1/Toggle-N2");
        Outils.Clic("Panel-NewGame/ChoixIA-J4/Toggle-N1");
        Outils.Construire(preferences);
        UI_PanelEnregistrement.registered = true;   // derrière la vérification : un joueur enregistré
        Outils.Clic("MenuPrincipal/Button-NewGame");
        // The trailing newline makes the match end right after [x], so a line carrying the
        // "(inactif)" suffix cannot satisfy it.
        Assert.Contains("ChoixIA-J1/Toggle-N2/Label : N2 [x]\n", Ecran);
        Assert.Contains("ChoixIA-J4/Toggle-N1/Label : N1 [x]\n", Ecran);
        // The 5000-point format holds seats 2 and 4 at N2 and disables their toggles, overriding
        // the N1 saved for J4; J1 keeps its saved N2.
        Outils.Clic("Panel-NewGame/GroupPoints/Toggle-5000Pts");
        string ecran = Ecran;
        foreach (int j in new[] { 2, 4 })
        {
            Assert.Contains("ChoixIA-J" + j + "/Toggle-N1/Label : N1 [ ] (inactif)", ecran);
            Assert.Contains("ChoixIA-J" + j + "/Toggle-N2/Label : N2 [x] (inactif)", ecran);
        }
        Assert.Contains("ChoixIA-J1/Toggle-N2/Label : N2 [x]\n", ecran);
        Outils.Clic("Panel-NewGame/Button-Commencer");
        // Expected levels by seat: J4 is forced back to N2 and J3 keeps its N1.
        Assert.Equal(new[] { NiveauIA.Niveau2, NiveauIA.Niveau2, NiveauIA.Niveau1, NiveauIA.Niveau2 }, Enumerable.Range(1, 4).Select(IA.NiveauDuJoueur));
    }

    [Fact]
    public void Enregistrement_NomVideOuMauvaisCodeRefuses()
    {
        Outils.Construire();
        Outils.Clic("MenuPrincipal/Button-Enregistrement");
        // A code with an empty name must be refused.
        Program.Executer("saisie Panel-Enregistrement/InputField-Code 123456789012");
        Outils.Clic("Panel-Enregistrement/Button-Enregistrer");
        Assert.Contains("Panel-Enregistrement/TextEnregReussi : Mauvais code ou mauvais nom !", Ecran);
        Program.Executer("saisie Panel-Enregistrement/InputField-Nom Élodie");
        Outils.Clic("Panel-Enregistrement/Button-Enregistrer");
        string ecran = Ecran;
        // The typed name is shown in upper case without its accent, and the pair is still refused.
        Assert.Contains("Panel-Enregistrement/InputField-Nom/Text : ELODIE\n", ecran);
        Assert.Contains("Panel-Enregistrement/TextEnregReussi : Mauvais code ou mauvais nom !", ecran);
        // The menu button keeps its plain label, so registration did not take.
        Assert.Contains("MenuPrincipal/Button-Enregistrement/Text : Enregistrement", ecran);
        // Un panneau inactif au démarrage de la scène s'ouvre encore par son bouton une fois activé.
        GameObject panneau = null;
        // The callback runs after the scene is built but before its first frame, so the panel is
        // already inactive when the Start methods run; the lambda also captures it for
        // reactivation.
        Outils.Construire(null, () => (panneau = Scene.Trouver<UI_PanelEnregistrement>("Panel-Enregistrement").gameObject).SetActive(false));
        panneau.SetActive(true);
        Moteur.Image();
        Outils.Clic("MenuPrincipal/Button-Enregistrement");
        Assert.Contains("Panel-Enregistrement/Button-Enregistrer/Text : Enregistrer", Ecran);
    }

    [Fact]
    public void Enregistrement_CodeMemoriseVerifieAuDemarrage_FormatsAuDelaDe500Verrouilles()
    {
        string preferences = Outils.Construire();
        PlayerPrefs.SetString("nom", "ALICE");
        PlayerPrefs.SetString("licence", "123456789012");   // un mauvais code retenu
        PlayerPrefs.Save();
        UI_PanelEnregistrement.registered = true;
        Outils.Construire(preferences);
        // Startup re-checks the stored name and code and clears the flag that was set to true just
        // before.
        Assert.False(UI_PanelEnregistrement.registered);
        Outils.Clic("MenuPrincipal/Button-NewGame");
        string ecran = Ecran;
        Assert.Contains("MenuPrincipal/Button-Enregistrement/Text : Enregistrement", ecran);
        // Only the 500-point format stays selectable for a player who is not registered.
        Assert.Contains("GroupPoints/Toggle-500Pts/Label : 500 pts [x]\n", ecran);
        foreach (string format in new[] { "1000Pts/Label : 1 000 pts", "1500Pts/Label : 1 500 pts", "2000Pts/Label : 2 000 pts", "5000Pts/Label : 5 000 pts · scores en ligne", "12Donnes/Label : 12 manches" })
            Assert.Contains("GroupPoints/Toggle-" + format + " [ ] (inactif)", ecran);
    }

    [Fact]
    public void Liens_OuvrentLaPage_MinimisationWindowsJournalisee()
    {
        Outils.Construire();
        Outils.Clic("LienTalvatec");
        // The link goes through the OuvertureUrl hook that Outils routes into the journal.
        Assert.Equal("OpenURL https://www.talvatec.example/", Outils.Journal.Last());
        Outils.Clic("MenuPrincipal/Button-Enregistrement");
        Outils.Clic("Panel-Enregistrement/Button-SiteEditeur");
        Assert.Contains("OpenURL http://www.editeur-jeux.example", Outils.Journal);
        // The test expects the native user32 call to log a DllNotFoundException in the journal
        // instead of aborting the click.
        Assert.Contains(Outils.Journal, l => l.StartsWith("[Exception] DllNotFoundException") && l.Contains("user32"));
        Moteur.Avancer(0.5f);
        Outils.Clic("Panel-Enregistrement/Button-Ferme");
        // Once closed, no line under the panel's path remains in the screen text.
        Assert.DoesNotContain("Panel-Enregistrement/", Ecran);
    }
}
