// Exemple d'hôte (pas Unity) : fait tourner les images en temps réel et lit les commandes tapées.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Réglages : [--preferences] FICHIER (par défaut ~/.3dbelote-preferences), --adresse ORIGINE=ADRESSE (répétable ;
/// par défaut les origines https du code vers http://127.0.0.1:8765), --serveur ADRESSE (le serveur du jeu en ligne ;
/// par défaut ws://127.0.0.1:8765/belote), --depot DOSSIER (celui qui contient Assets/).
/// La fin de l'entrée ne quitte pas : la partie continue jusqu'à « quitter » ou Application.Quit.
/// </summary>
public static class Program
{
    /// <summary>
    /// Origins that Main maps to the local address by default; an --adresse option with the same
    /// origin replaces the entry, since both land in one dictionary keyed by origin.
    /// </summary>
    static readonly string[] Origines = { "https://scores.example", "https://www.scores-belote.example", "https://www.talvatec.example" };

    /// <summary>
    /// Reads the options, builds the scene and hands the address map and the server to the engine,
    /// then loops: each pass runs every typed command queued so far, runs one frame with
    /// Moteur.Image, and echoes TextInfo and TextMessagePourJoueur when they change; only
    /// Moteur.QuitterDemande ends it.
    /// </summary>
    public static void Main(string[] arguments)
    {
        string preferences = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".3dbelote-preferences");
        // The repository is searched upward from the working folder first, then from the
        // executable's folder, and "." is used when neither leads to Assets/StreamingAssets;
        // --depot overrides all three.
        string depot = Depot(Directory.GetCurrentDirectory()) ?? Depot(AppContext.BaseDirectory) ?? ".";
        Dictionary<string, string> adresses = new Dictionary<string, string>();
        foreach (string origine in Origines) adresses[origine] = "http://127.0.0.1:8765";
        string serveur = "ws://127.0.0.1:8765/belote";
        // i also advances inside the body when an option consumes its value, so each option takes
        // exactly the argument after it.
        for (int i = 0; i < arguments.Length; i++)
        {
            string nom = arguments[i];
            // A bare argument is the preferences file; with several, the last one wins.
            if (!nom.StartsWith("--")) { preferences = nom; continue; }
            // An option given last gets "" as its value, which for --adresse falls to the
            // unknown-option branch because it has no '='.
            string valeur = ++i < arguments.Length ? arguments[i] : "";
            // For --adresse the text is split at the first '=' only, so the address may itself
            // contain '='; the origin loses any trailing slashes, so it replaces the same origin
            // written without one. Any unrecognised option prints the usage and Main returns
            // before building anything.
            if (nom == "--preferences") preferences = valeur;
            else if (nom == "--depot") depot = valeur;
            else if (nom == "--serveur") serveur = valeur;
            else if (nom == "--adresse" && valeur.Contains('=')) adresses[valeur.Split('=', 2)[0].TrimEnd('/')] = valeur.Split('=', 2)[1];
            else { Console.Error.WriteLine("Réglage inconnu : " + nom + " (--preferences FICHIER, --adresse ORIGINE=ADRESSE, --serveur ADRESSE, --depot DOSSIER)"); return; }
        }
        // UTF-8 output, so the accented French texts print as written.
        Console.OutputEncoding = Encoding.UTF8;
        // Construire starts by resetting the engine and ends by loading the scene; the address map
        // and the server preference are written after it.
        Scene.Construire(Path.GetFullPath(depot), preferences);
        foreach (var paire in adresses) Moteur.Adresses[paire.Key] = paire.Value;
        // UI_Multijoueur.Ouvrir reads this key and falls back to its own default address only when
        // the key is absent.
        PlayerPrefs.SetString(UI_Multijoueur.CleServeur, serveur);
        Moteur.TempsReel = true;

        // Console.ReadLine blocks, so a background thread reads the lines and the frame loop only
        // polls the queue; when input ends, the thread stops and the loop keeps running.
        ConcurrentQueue<string> file = new ConcurrentQueue<string>();
        new Thread(() => { string ligne; while ((ligne = Console.ReadLine()) != null) file.Enqueue(ligne); }) { IsBackground = true }.Start();
        string info = "", message = "";
        while (!Moteur.QuitterDemande)
        {
            while (!Moteur.QuitterDemande && file.TryDequeue(out string commande)) Executer(commande);
            // A command just run may have requested quitting; the frame is then skipped.
            if (Moteur.QuitterDemande) break;
            Moteur.Image();
            // info and message start at "", so an empty text prints nothing at first, and
            // afterwards only changes are printed.
            Suivre("TextInfo", Scene.Interface.TextInfo.text, ref info);
            Suivre("TextMessagePourJoueur", Scene.Interface.TextMessagePourJoueur.text, ref message);
        }
    }

    /// <summary>
    /// Walks from the folder up through its parents and returns the first one holding
    /// Assets/StreamingAssets, or null once past the root; started in Assets/Scripts of a
    /// repository, it returns the repository folder.
    /// </summary>
    static string Depot(string dossier)
    {
        for (DirectoryInfo d = new DirectoryInfo(dossier); d != null; d = d.Parent)
            if (Directory.Exists(Path.Combine(d.FullName, "Assets", "StreamingAssets"))) return d.FullName;
        return null;
    }

    /// <summary>
    /// precedent is the caller's memory of the last printed text; it is updated before printing, so
    /// the same text is never printed twice in a row.
    /// </summary>
    static void Suivre(string nom, string texte, ref string precedent)
    {
        if (texte == precedent) return;
        precedent = texte;
        Console.WriteLine(nom + " : " + Ligne(texte));
    }

    /// <summary>
    /// Flattens a text onto one line: null becomes "", and "Nous\nEux" becomes "Nous | Eux".
    /// </summary>
    static string Ligne(string texte) => (texte ?? "").Replace("\n", " | ");

    /// <summary>Exécute une commande tapée ; une erreur est écrite sur stderr et la partie continue.</summary>
    public static void Executer(string ligne)
    {
        // At most two parts, the command word and the untouched rest, so "saisie CHEMIN two words"
        // keeps "CHEMIN two words" as the rest.
        string[] mots = ligne.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        if (mots.Length == 0) return;
        string reste = mots.Length > 1 ? mots[1] : "";
        // Any exception in a command, such as a number that fails to parse or an object that is
        // not found, is caught below, so one bad line never stops the frame loop.
        try
        {
            switch (mots[0])
            {
                case "clic":
                    // Trouver returns null for a path absent from the Canvas; whatever the cause,
                    // a false result from Moteur.Cliquer is reported on stderr.
                    if (!Moteur.Cliquer(Scene.Trouver<Selectable>(reste))) Console.Error.WriteLine("clic sans effet : " + reste);
                    break;
                case "saisie":
                    // The field path ends at the first space; the text is everything after it,
                    // spaces included, or "" when none is given.
                    string[] champ = reste.Split(' ', 2);
                    Moteur.Saisir(Scene.Trouver<InputField>(champ[0]), champ.Length > 1 ? champ[1] : "");
                    break;
                case "carte":
                    // Simulates a click on card N: the collider under the pointer and the mouse
                    // position at the card's screen projection are set first, and the left-button
                    // release comes last, so it happens over that card.
                    Carte3DObjet carte = Scene.Carte(int.Parse(reste));
                    Moteur.ColliderSousPointeur = carte.GetComponent<Collider>();
                    Moteur.PositionSouris = Camera.main.WorldToScreenPoint(carte.transform.position);
                    Moteur.RelacherBoutonGauche();
                    break;
                case "molette":
                    // Invariant culture, so "-0.5" parses with a dot whatever the machine's
                    // locale.
                    Moteur.Molette(float.Parse(reste, System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case "message":
                    // Splits into object name, method and an optional argument that keeps its
                    // spaces; "message SceneJeu Methode 3" sends the int 3, while a non-numeric
                    // argument is sent as a string.
                    string[] m = reste.Split(' ', 3);
                    GameObject objet = GameObject.Find(m[0]);
                    if (m.Length < 3) objet.SendMessage(m[1]);
                    else if (int.TryParse(m[2], out int entier)) objet.SendMessage(m[1], entier);
                    else objet.SendMessage(m[1], m[2]);
                    break;
                case "ecran":
                    Console.Write(Ecran());
                    break;
                case "quitter":
                    Application.Quit();
                    break;
                default:
                    Console.Error.WriteLine("Commandes : clic CHEMIN, saisie CHEMIN TEXTE, carte N, molette D, message OBJET METHODE [ARG], ecran, quitter");
                    break;
            }
        }
        catch (Exception erreur)
        {
            // The whole line is echoed with the exception message, then the loop continues.
            Console.Error.WriteLine("Commande impossible : " + ligne + " (" + erreur.Message + ")");
        }
    }

    /// <summary>Les textes visibles du Canvas, la main du joueur 1 et les cartes posées sur la table.</summary>
    public static string Ecran()
    {
        // Builds a text snapshot between a "--- écran" line and a "---" line: one line per visible
        // Canvas text, then the hand, the table, the announcements and the view state.
        StringBuilder ecran = new StringBuilder("--- écran\n");
        // Passing false skips inactive objects; texts that are empty or have a zero horizontal
        // scale are left out too, since they show nothing.
        foreach (Text texte in Scene.Canvas.GetComponentsInChildren<Text>(false))
            if (texte.text != "" && texte.transform.lossyScale.x != 0f)
            {
                ecran.Append(Chemin(texte.transform)).Append(" : ").Append(Ligne(texte.text));
                // L'état des cases et des boutons que le texte nomme.
                Selectable element = texte.GetComponentInParent<Selectable>();
                // A text inside a toggle, such as its Label, gets [x] or [ ] from the toggle's
                // state; one under a non-interactable control gets "(inactif)".
                if (element is Toggle toggle) ecran.Append(toggle.isOn ? " [x]" : " [ ]");
                if (element != null && !element.IsInteractable()) ecran.Append(" (inactif)");
                ecran.Append('\n');
            }
        ecran.Append("Main J1 :");
        // En ligne, la main est faite des cartes de la copie du paquet que le pointeur peut prendre.
        List<int> main = Belote.Joueur_Main1;
        // When the online deck copy exists, the solo hand is replaced by the cards 1 to 32 of that
        // copy whose collider is enabled, in card order.
        if (GameObject.Find("PaquetMultijoueur") != null)
        {
            main = new List<int>();
            for (int n = 1; n <= 32; n++)
                if (GameObject.Find("PaquetMultijoueur/Pivot" + n + "/Carte" + n)?.GetComponent<Collider>().enabled == true) main.Add(n);
        }
        foreach (int carte in main) ecran.Append(' ').Append(carte).Append('=').Append(Belote.CarteStr(carte)).Append(';');
        ecran.Append("\nTable :");
        // Slot j - 1 of jeu_Plis_Encours holds player j's card in the current trick; 0 means no
        // card, and that player is skipped.
        for (int j = 1; j <= 4; j++)
            if (Belote.jeu_Plis_Encours[j - 1] != 0)
                ecran.Append(" J").Append(j).Append(' ').Append(Belote.jeu_Plis_Encours[j - 1]).Append('=').Append(Belote.CarteStr(Belote.jeu_Plis_Encours[j - 1])).Append(';');
        // The turned-up card is added only while the game is in the bidding phase.
        if (Game_Principale.Gm.GetGameState() == ClassGameState.PhaseType.Phase_ChoisiQuiPrend)
            ecran.Append(" retournée ").Append(Belote.jeu_CarteProposee).Append('=').Append(Belote.CarteStr(Belote.jeu_CarteProposee));
        // Les annonces en cours d'Annonces3D, par le nom du mot affiché.
        ecran.Append("\nAnnonces :");
        // Each announcement object Annonce-J1 to Annonce-J4 under the game object is listed while
        // active, by the name of its Lettres mesh, which Scene names after the word.
        for (int j = 1; j <= 4; j++)
        {
            Transform annonce = Scene.Jeu.transform.Find("Annonce-J" + j);
            if (annonce != null && annonce.gameObject.activeSelf)
                ecran.Append(" J").Append(j).Append(' ').Append(annonce.Find("Lettres").GetComponent<MeshFilter>().sharedMesh.name).Append(';');
        }
        // Ce que la vue 3D et le son montreraient : la caméra, la face des cartes, le ciel, l'allure, le son.
        Transform camera = Camera.main.transform;
        // Card 1 stands for the whole deck when reporting the face style; "-" is written when it
        // is not found.
        Carte3DObjet premiere = Scene.Carte(1);
        // Camera height and depth with two decimals, the face material name, whether the sky is
        // still the one Scene set, Time.timeScale and whether audio is paused.
        ecran.Append("\nCaméra : ").Append(camera.position.y.ToString("0.00")).Append(' ').Append(camera.position.z.ToString("0.00"))
            .Append(" · cartes : ").Append(premiere == null ? "-" : premiere.GetComponent<Renderer>().sharedMaterial.name)
            .Append(" · ciel : ").Append(RenderSettings.skybox == Scene.Ciel ? "d'origine" : "panorama")
            .Append(" · temps ×").Append(Time.timeScale).Append(" · son ").Append(AudioListener.pause ? "coupé" : "actif");
        return ecran.Append("\n---\n").ToString();
    }

    /// <summary>
    /// Recursive path from below the Canvas, in the form Scene.Trouver accepts: a toggle's label
    /// gives "Panel-NewGame/GroupPartie/Toggle-Normal/Label".
    /// </summary>
    static string Chemin(Transform t) => t.parent == null || t.parent == Scene.Canvas.transform ? t.name : Chemin(t.parent) + "/" + t.name;
}
