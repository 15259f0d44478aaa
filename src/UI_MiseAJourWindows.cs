/*
 * Offers an in-app update for a Windows install. The Start coroutine checks that the running build
 * matches the install location recorded in the registry, fetches a small JSON manifest and
 * validates it. It then waits until no game, multiplayer view or menu panel is open before showing
 * a dialog. The dialog's action button downloads the setup to a temporary file, checks its size
 * and SHA-256 against the manifest, renames it and writes a Zone.Identifier stream; a later click
 * re-checks the hash, launches the setup and quits. The telechargement, annulation and fichier
 * fields carry this state between the button handlers and the download coroutine.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Win32.SafeHandles;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

internal sealed class UI_MiseAJourWindows : MonoBehaviour {
    private const string Hote = "https://www.talvatec.example";
    private const string Manifeste = Hote + "/version-3dbelote-3.php";
    private const string Page = Hote + "/3dbelote-3";

    /// <summary>
    /// The public fields match the manifest's JSON keys by name, which JsonUtility needs to fill
    /// them; a missing key leaves null or 0, which Valide rejects.
    /// </summary>
    [Serializable] private sealed class Livraison {
        public string version, setup, sha256;
        public long octets;
    }

    private Livraison livraison;
    private RectTransform dialogue;
    private Text texte, libelleAction, libelleFermer;
    private Button action;
    /// <summary>
    /// telechargement is true only while Telecharger runs, annulation asks Telecharger to stop, and
    /// fichier holds the verified setup path once a download succeeds.
    /// </summary>
    private bool telechargement, annulation;
    private string fichier;

    [System.Runtime.InteropServices.DllImport("kernel32.dll", SetLastError = true, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern SafeFileHandle CreateFileW(string nom, uint acces, uint partage, IntPtr securite, uint creation, uint attributs, IntPtr modele);
    [System.Runtime.InteropServices.DllImport("advapi32.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    private static extern int RegGetValueW(IntPtr ruche, string cle, string nom, uint types,
        IntPtr type, StringBuilder valeur, ref uint taille);

    /// <summary>
    /// Any failed step ends the coroutine quietly, so no dialog appears. That covers a run outside
    /// the recorded install, a failed request, a manifest over 4096 bytes, malformed JSON and an
    /// entry that Valide rejects. The request allows no redirect and times out after 7 seconds.
    /// </summary>
    private IEnumerator Start() {
        if (!InstallationLocale()) yield break;
        using UnityWebRequest demande = UnityWebRequest.Get(Manifeste);
        demande.timeout = 7; demande.redirectLimit = 0;
        yield return demande.SendWebRequest();
        if (demande.result != UnityWebRequest.Result.Success || demande.downloadedBytes > 4096) yield break;
        try { livraison = JsonUtility.FromJson<Livraison>(demande.downloadHandler.text); }
        catch (ArgumentException) { yield break; }
        if (!Valide(livraison)) yield break;
        UI_Interface ui = GetComponent<UI_Interface>();
        Game_Principale solo = FindAnyObjectByType<Game_Principale>();
        // Polls every 0.4 real seconds, unaffected by time scale, until no solo game is running,
        // multiplayer is closed and all four menu panels are hidden, so the dialog never covers a
        // game in progress.
        while ((solo != null && solo.PartieSoloEnCours) || ui.MultijoueurOuvert ||
            UI_Interface.PanelNewGame.GetComponent<UI_PanelNewGame>().visible ||
            UI_Interface.PanelScore.GetComponent<UI_PanelScore>().visible ||
            UI_Interface.PanelOptions.GetComponent<UI_PanelOptions>().visible ||
            UI_Interface.PanelEnregistrement.GetComponent<UI_PanelEnregistrement>().visible)
            yield return new WaitForSecondsRealtime(.4f);
        Ouvrir(ui);
    }

    /// <summary>
    /// Reads the InstallLocation string from the uninstall registry key. It succeeds only if that
    /// folder holds the game executable and equals the parent of Application.dataPath, ignoring
    /// case and trailing separators. Any registry error or any of the listed exceptions yields
    /// false.
    /// </summary>
    private static bool InstallationLocale() {
        try {
            StringBuilder dossier = new StringBuilder(2048);
            // RegGetValueW takes the buffer size in bytes; with UTF-16 characters, 2048 characters
            // give 4096 bytes.
            uint taille = (uint)(dossier.Capacity * 2);
            if (RegGetValueW(new IntPtr(unchecked((int)0x80000001)),
                @"Software\Microsoft\Windows\CurrentVersion\Uninstall\Talvatec3DBelote3",
                "InstallLocation", 0x00000002, IntPtr.Zero, dossier, ref taille) != 0) return false;
            string emplacement = dossier.ToString();
            return !string.IsNullOrWhiteSpace(emplacement) && File.Exists(Path.Combine(emplacement, "3DBelote.exe")) &&
                string.Equals(Path.GetFullPath(emplacement).TrimEnd('\\', '/'),
                Directory.GetParent(Application.dataPath).FullName.TrimEnd('\\', '/'),
                StringComparison.OrdinalIgnoreCase);
        } catch (Exception erreur) when (erreur is IOException || erreur is UnauthorizedAccessException ||
            erreur is ArgumentException || erreur is System.Security.SecurityException) { return false; }
    }

    private static bool Valide(Livraison info) => info != null &&
        Version.TryParse(info.version, out Version nouvelle) &&
        Version.TryParse(Application.version, out Version actuelle) && nouvelle > actuelle &&
        nouvelle.Build >= 0 && nouvelle.Revision < 0 &&
        info.version == nouvelle.ToString(3) && info.octets >= 1024 && info.octets <= 536_870_912 &&
        info.sha256 != null && info.sha256.Length == 64 && Array.TrueForAll(info.sha256.ToCharArray(), Uri.IsHexDigit) &&
        info.setup == Hote + "/PRG/3DBelote3-" + info.version + "-Setup.exe";

    /// <summary>
    /// Builds a full-screen dimming layer with a framed window centred on it, holding a title, a
    /// size message, two buttons and a link to the download page, then opens it through the
    /// animation helper. The size is shown in MiB with at most one decimal in French format:
    /// 52428800 bytes shows as 50 Mo, and 1572864 bytes as 1,5 Mo.
    /// </summary>
    private void Ouvrir(UI_Interface ui) {
        dialogue = UI_StyleBelote.Zone(transform, "Mise à jour", Vector2.zero, Vector2.one);
        dialogue.gameObject.AddComponent<Image>().color = new Color(0, 0, 0, .63f);
        Vector2 centre = new Vector2(.5f, .5f);
        RectTransform fenetre = UI_StyleBelote.CadreRetro(dialogue, "Nouvelle version", centre, centre, 1f);
        UI_StyleBelote.Dimensionner(fenetre, 640, 315);
        Text titre = UI_StyleBelote.Libelle(UI_StyleBelote.Zone(fenetre, "Titre",
            new Vector2(.08f, .69f), new Vector2(.92f, .91f)), ui.TextInfo.font, "Mise à jour disponible", 38);
        titre.color = UI_StyleBelote.Or;
        RectTransform zoneMessage = UI_StyleBelote.Zone(fenetre, "Message",
            new Vector2(.08f, .37f), new Vector2(.92f, .66f));
        texte = UI_StyleBelote.Libelle(zoneMessage, ui.TextInfo.font,
            "3DBelote " + livraison.version + " est disponible.\n" +
            (livraison.octets / 1_048_576.0).ToString("0.#", CultureInfo.GetCultureInfo("fr-FR")) +
            " Mo · Installation après téléchargement", 26);
        // The new-game menu button serves as a template, so the dialog buttons share its look.
        Button modele = transform.Find("MenuPrincipal/Button-NewGame").GetComponent<Button>();
        action = Bouton(fenetre, modele, .07f, .49f, "Télécharger", Agir, out libelleAction);
        Bouton(fenetre, modele, .51f, .93f, "Plus tard", Fermer, out libelleFermer);
        RectTransform lien = UI_StyleBelote.Zone(fenetre, "Page officielle",
            new Vector2(.25f, .035f), new Vector2(.75f, .12f));
        Text texteLien = UI_StyleBelote.Libelle(lien, ui.TextInfo.font, "Page officielle et version portable", 18);
        texteLien.raycastTarget = true; texteLien.color = UI_StyleBelote.Or;
        lien.gameObject.AddComponent<Button>().onClick.AddListener(() => Application.OpenURL(Page));
        UI_FenetreAnimee.OuvrirDialogue(dialogue.gameObject);
    }

    /// <summary>
    /// Clones the template into a zone made from gauche to droite across and 17% to 35% up the
    /// parent, stretches it to fill that zone and activates it. Replacing onClick drops the
    /// listeners copied from the template, so the clone runs only clic.
    /// </summary>
    private static Button Bouton(RectTransform parent, Button modele, float gauche, float droite,
        string nom, UnityEngine.Events.UnityAction clic, out Text libelle) {
        RectTransform cadre = UI_StyleBelote.Zone(parent, nom, new Vector2(gauche, .17f), new Vector2(droite, .35f));
        Button bouton = Instantiate(modele, cadre, false);
        RectTransform rect = (RectTransform)bouton.transform;
        rect.anchorMin = Vector2.zero; rect.anchorMax = Vector2.one;
        rect.offsetMin = rect.offsetMax = Vector2.zero;
        bouton.gameObject.SetActive(true);
        bouton.onClick = new Button.ButtonClickedEvent();
        bouton.onClick.AddListener(clic);
        libelle = bouton.GetComponentInChildren<Text>();
        libelle.text = nom;
        libelle.fontSize = 22;
        libelle.resizeTextForBestFit = false;
        UI_StyleBelote.TailleBouton(bouton, 1f);
        return bouton;
    }

    /// <summary>
    /// The first click starts Telecharger, and clicks during a download are ignored. Once fichier
    /// is set, a click checks the install location and the hash again just before running the setup
    /// with /UPDATE and quitting. If either check fails, nothing happens; if the launch throws, the
    /// dialog shows the file path instead.
    /// </summary>
    private void Agir() {
        if (telechargement) return;
        if (fichier == null) StartCoroutine(Telecharger());
        else try {
            if (!InstallationLocale() || !EmpreinteValide(fichier)) return;
            Process.Start(new ProcessStartInfo(fichier, "/UPDATE") { UseShellExecute = true });
            Application.Quit();
        } catch (Exception erreur) when (erreur is System.ComponentModel.Win32Exception ||
            erreur is InvalidOperationException || erreur is IOException ||
            erreur is UnauthorizedAccessException || erreur is CryptographicException) {
            texte.text = "Fichier téléchargé.\n" + fichier;
        }
    }

    private void Fermer() {
        // During a download, closing only requests cancellation; the download loop then aborts and
        // resets the dialog.
        if (telechargement) { annulation = true; return; }
        Destroy(dialogue.gameObject);
    }

    private IEnumerator Telecharger() {
        // The NTFS check comes first because the Zone.Identifier stream written after the download
        // is an alternate data stream, which only NTFS supports.
        if (!string.Equals(new DriveInfo(Path.GetPathRoot(Application.persistentDataPath)).DriveFormat,
            "NTFS", StringComparison.OrdinalIgnoreCase)) {
            texte.text = "La mise à jour Windows doit être installée sur un disque NTFS."; yield break;
        }
        // From here the action button is disabled and the close button reads as cancel, until
        // FinTelechargement or the success path restores them.
        telechargement = true; action.interactable = false; libelleFermer.text = "Annuler";
        string dossier = Path.Combine(Application.persistentDataPath, "Mises à jour");
        Directory.CreateDirectory(dossier);
        string chemin = Path.Combine(dossier, "3DBelote-" + livraison.version + "-Setup.exe");
        using UnityWebRequest demande = UnityWebRequest.Get(livraison.setup);
        // The download goes to a .part file, which the handler deletes on abort, so the final name
        // is given only to a file that passed the size and hash checks.
        string temporaire = chemin + ".part";
        demande.timeout = 60; demande.disposeDownloadHandlerOnDispose = true;
        demande.downloadHandler = new DownloadHandlerFile(temporaire) { removeFileOnAbort = true };
        UnityWebRequestAsyncOperation requete = demande.SendWebRequest();
        // Updates the percentage each frame; a progress of 0.426, for example, shows 43 %. Fermer
        // ends the loop by setting annulation.
        while (!requete.isDone && !annulation) {
            texte.text = "Téléchargement : " + (demande.downloadProgress * 100).ToString("0") + " %";
            yield return null;
        }
        if (annulation) { demande.Abort(); FinTelechargement("Téléchargement interrompu."); yield break; }
        // Rejects a failed request, and any byte count that differs from the manifest size, before
        // the file is opened.
        if (demande.result != UnityWebRequest.Result.Success || demande.downloadedBytes != (ulong)livraison.octets) {
            FinTelechargement("Téléchargement interrompu.");
            yield break;
        }
        try {
            // Checks the file on disk again for its length and SHA-256; a mismatch ends with the
            // invalid-file message.
            if (new FileInfo(temporaire).Length != livraison.octets || !EmpreinteValide(temporaire)) {
                FinTelechargement("Fichier invalide."); yield break;
            }
            // Any copy already under the final name is deleted first, because File.Move throws
            // when the destination exists.
            if (File.Exists(chemin)) File.Delete(chemin);
            File.Move(temporaire, chemin);
            MarquerOrigineInternet(chemin);
        } catch (Exception erreur) when (erreur is IOException || erreur is UnauthorizedAccessException ||
            erreur is CryptographicException) {
            FinTelechargement("Validation du fichier impossible."); yield break;
        }
        // Success stores the path for Agir and turns the action button into the install button.
        fichier = chemin; telechargement = false; annulation = false;
        texte.text = "Téléchargement terminé.\nValidation Authenticode requise."; action.interactable = true;
        libelleAction.text = "Installer"; libelleFermer.text = "Fermer";
    }

    // Ends a failed or cancelled download as the success path above ends: the dialog can be closed
    // again and the download retried.
    private void FinTelechargement(string message) {
        telechargement = false; annulation = false; libelleFermer.text = "Fermer";
        texte.text = message; action.interactable = true;
    }

    /// <summary>
    /// Writes a Zone.Identifier alternate data stream on the setup, holding the zone record and the
    /// download address, which Windows reads to treat the file as downloaded. An invalid handle is
    /// raised as an IOException, which Telecharger catches.
    /// </summary>
    private void MarquerOrigineInternet(string chemin) {
        using SafeFileHandle poignee = CreateFileW(chemin + ":Zone.Identifier", 0x40000000, 0,
            IntPtr.Zero, 2, 0x00000080, IntPtr.Zero);
        if (poignee.IsInvalid)
            throw new IOException("Marquage Internet Windows impossible.", System.Runtime.InteropServices.Marshal.GetLastWin32Error());
        using FileStream flux = new FileStream(poignee, FileAccess.Write);
        byte[] donnees = Encoding.ASCII.GetBytes("[ZoneTransfer]\r\nZoneId=3\r\nHostUrl=" + livraison.setup + "\r\n");
        flux.Write(donnees, 0, donnees.Length);
    }

    /// <summary>
    /// Hashes the whole file and compares the hex digest with the manifest value, ignoring case;
    /// BitConverter writes pairs joined by dashes, such as AB-12, so the dashes are removed first.
    /// </summary>
    private bool EmpreinteValide(string chemin) {
        using FileStream flux = File.OpenRead(chemin);
        using SHA256 sha = SHA256.Create();
        return BitConverter.ToString(sha.ComputeHash(flux)).Replace("-", "")
            .Equals(livraison.sha256, StringComparison.OrdinalIgnoreCase);
    }
}
