using System;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Le serveur de doublure (stubs/Serveur), construit avec les tests, lancé comme processus enfant sur un port libre,
/// avec un fichier de scores à lui ; arrêté par Dispose.
/// </summary>
sealed class ServeurLocal : IDisposable
{
    readonly Process processus;
    readonly string fichierScores = Path.Combine(Path.GetTempPath(), "belote-scores-" + Guid.NewGuid().ToString("N") + ".json");

    /// <summary>Adresse http de base, par exemple « http://127.0.0.1:41234 ».</summary>
    public string Adresse { get; }
    public int Port => new Uri(Adresse).Port;

    /// <summary>date : le jour pris pour « aujourd'hui » (AAAA-MM-JJ) ; scores : le contenu JSON du fichier de départ.</summary>
    public ServeurLocal(string date = null, string scores = null)
    {
        if (scores != null) File.WriteAllText(fichierScores, scores);
        // Même chemin de sortie que celui des tests : tests/bin/Debug/net10.0 -> stubs/Serveur/bin/Debug/net10.0.
        string sortie = Path.GetRelativePath(Path.Combine(Outils.Depot, "tests"), AppContext.BaseDirectory);
        ProcessStartInfo depart = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
        foreach (string argument in new[] { Path.Combine(Outils.Depot, "stubs", "Serveur", sortie, "Serveur.dll"), "--port", "0", "--scores", fichierScores })
            depart.ArgumentList.Add(argument);
        if (date != null) { depart.ArgumentList.Add("--date"); depart.ArgumentList.Add(date); }
        processus = Process.Start(depart);
        string ligne;
        while ((ligne = processus.StandardOutput.ReadLine()) != null && !ligne.StartsWith("Serveur prêt : ")) { }
        if (ligne == null) { Dispose(); throw new InvalidOperationException("Le serveur de doublure n'a pas démarré."); }
        Adresse = ligne.Substring("Serveur prêt : ".Length).Split(' ')[0];
    }

    public void Dispose()
    {
        if (!processus.HasExited) { processus.Kill(true); processus.WaitForExit(); }
        processus.Dispose();
        File.Delete(fichierScores);
    }
}
