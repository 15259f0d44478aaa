using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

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

    /// <summary>Construit et charge la scène ; le même fichier de préférences rejoue un redémarrage.</summary>
    internal static string Construire(string preferences = null)
    {
        preferences ??= Path.Combine(Path.GetTempPath(), "belote-test-" + Guid.NewGuid().ToString("N") + ".json");
        Journal.Clear();
        Moteur.TempsReel = false;
        Moteur.Journal = ligne => Journal.Add(ligne);
        Moteur.OuvertureUrl = url => Journal.Add("OpenURL " + url);
        Scene.Construire(Depot, preferences);
        Moteur.Image();
        return preferences;
    }
}
