using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// La scène de l'exemple d'hôte, construite pour un test sur temps simulé, avec un fichier de préférences à lui.
/// </summary>
static class Outils
{
    internal static readonly List<string> Journal = new List<string>();

    internal static string Depot
    {
        get
        {
            for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "Assets", "StreamingAssets"))) return d.FullName;
            throw new DirectoryNotFoundException("Assets/StreamingAssets introuvable");
        }
    }

    /// <summary>
    /// Construit et charge la scène ; le même fichier de préférences rejoue un redémarrage ; avantDemarrage change la
    /// scène chargée avant sa première image (avant les Start).
    /// </summary>
    internal static string Construire(string preferences = null, Action avantDemarrage = null)
    {
        preferences ??= Path.Combine(Path.GetTempPath(), "belote-test-" + Guid.NewGuid().ToString("N") + ".json");
        // Les fenêtres de la scène précédente se ferment : UI_FenetreAnimee retient la fenêtre ouverte.
        if (Scene.Canvas != null)
            foreach (UI_FenetreAnimee fenetre in Scene.Canvas.GetComponentsInChildren<UI_FenetreAnimee>(true)) UI_FenetreAnimee.Fermer(fenetre.gameObject);
        // L'état statique du jeu repart comme au lancement ; la scène reconstruite ne le touche pas.
        Belote.MainsVide(); Belote.PlisEnCoursVide(); Belote.Jeu_Cartes_RamasseesVide(); Belote.jeu_ResultatPartieTexte.Clear();
        Belote.jeu_PtsGlobalNous = Belote.jeu_PtsGlobalEux = Belote.jeu_MeneNum = 0;
        Belote.jeu_CoulAtout = Belote.jeu_Preneur = Belote.jeu_CarteProposee = Belote.jeu_JoueurEnCours = 0;
        Belote.jeu_PointsPourGagnerPartie = 1000;
        Game_Principale.CarteClickee = null;
        Journal.Clear();
        Moteur.TempsReel = false;
        Moteur.Journal = ligne => Journal.Add(ligne);
        Moteur.OuvertureUrl = url => Journal.Add("OpenURL " + url);
        Scene.Construire(Depot, preferences);
        avantDemarrage?.Invoke();
        Moteur.Image();
        return preferences;
    }

    /// <summary>Clic du joueur sur un bouton ou une case du Canvas, qui doit y répondre.</summary>
    internal static void Clic(string chemin) => Assert.True(Moteur.Cliquer(Scene.Trouver<Selectable>(chemin)), "clic sans effet : " + chemin);
}
