/*
 * Runs online play inside the Canvas: Initialiser builds a side window, Ouvrir opens a connection
 * and switches the score panel and the options to online callbacks, and DemanderSortie gives them
 * back to solo play. Each frame, Update parses every waiting JSON message into a Message and
 * dispatches it in Traiter, sends at most one queued command, and turns clicks in the two bidding
 * panels into commands through Encherir. Table views go to RenduMultijoueur, which animates them
 * and calls back Survoler for card clicks and Actualiser for texts. The shared fields vue, repondu
 * and attendTable decide when the player may act and which views count.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// Fenêtre du jeu en ligne, ajoutée au Canvas par UI_Interface.
/// </summary>
internal sealed class UI_Multijoueur : MonoBehaviour
{
    /// <summary>
    /// One server message as parsed by JsonUtility; type decides which of the other fields carry
    /// data, and absent ones keep their defaults.
    /// </summary>
    [System.Serializable]
    internal sealed class Message
    {
        /// <summary>
        /// Handled values are "connexion", "deconnexion", "liste", "erreur" and "table"; any other
        /// only triggers Actualiser.
        /// </summary>
        public string type;
        /// <summary>
        /// The player's own seat, 1 to 4, in a table view.
        /// </summary>
        public int siege;
        public Partie partie;
        /// <summary>
        /// Private part of a view: the player's hand and the cards the player may play now.
        /// </summary>
        public Prive prive;
        public string motif;
        public Table[] tables;
        public Table table;
    }

    /// <summary>
    /// A table in the lobby list or in a view; hote is a seat number, compared with the player's
    /// own seat.
    /// </summary>
    [System.Serializable]
    internal sealed class Table
    {
        public int id, hote;
        public bool enCours;
        /// <summary>
        /// vitesse also becomes Time.timeScale while seated; sens 1 means anticlockwise, matching
        /// the 1 the options callback sends; partenaire and adversaires are bot levels.
        /// </summary>
        public int vitesse, sens, partenaire, adversaires;
        public Joueur[] joueurs;
    }

    [System.Serializable]
    internal sealed class Joueur
    {
        public int siege;
        /// <summary>
        /// An empty nom marks a free seat.
        /// </summary>
        public string nom;
        public bool licence, bot;
    }

    [System.Serializable]
    internal sealed class Partie
    {
        /// <summary>
        /// Advances with each game step; answers and card clicks are tied to it through repondu.
        /// </summary>
        public long tour;
        /// <summary>
        /// atout 0 means no trump yet; tourPrise tells which bidding round, 1 or 2, is open.
        /// </summary>
        public int donne, donneur, sens, atout, retournee, tourPrise;
        /// <summary>
        /// Phases read here: "prise", "jeu", "redistribution", "score" and "finie".
        /// </summary>
        public string phase;
        public int[] pli;
        public Evenement[] evenements;
        /// <summary>
        /// joueur is the seat to act, 0 while a trick is being picked up.
        /// </summary>
        public int preneur, joueur, litige;
        /// <summary>
        /// scores and each round's resultat are indexed by team as given by ReglesIA.Equipe;
        /// attente lists the seats still awaited on the score screen.
        /// </summary>
        public int[] scores, points, plis, attente;
        public Manche[] manches;
        public DernierPli dernier;
    }

    [System.Serializable]
    internal sealed class Manche
    {
        /// <summary>
        /// belote is the seat that declared it, 0 when none did.
        /// </summary>
        public int donne, preneur, atout, belote;
        public int[] points, plis, resultat;
    }

    [System.Serializable]
    internal sealed class DernierPli
    {
        /// <summary>
        /// numero 0 means no trick played yet; cartes is indexed by seat minus one.
        /// </summary>
        public int donne, numero, premier, gagnant, atout;
        public int[] cartes;
    }

    [System.Serializable]
    internal sealed class Evenement
    {
        public long tour;
        public int siege, valeur;
        public string type;
    }

    [System.Serializable]
    internal sealed class Prive
    {
        public int[] main, jouables;
    }

    // Adresse du serveur de jeu : la préférence, sinon celle de l'éditeur.
    internal const string CleServeur = "jeu_ServeurEnLigne";
    internal const string AdresseServeur = "wss://www.talvatec.example/belote";
    /// <summary>
    /// Outgoing JSON commands, sent one per frame in click order.
    /// </summary>
    private readonly Queue<string> envois = new Queue<string>();
    private ConnexionMultijoueur connexion;
    private RenduMultijoueur rendu;
    private UI_Interface ui;
    private UI_PanelScore score;
    private UI_PanelOptions options;
    private UI_PanelPrends1 prends1;
    private UI_PanelPrends2 prends2;
    private Image atout;
    private Font police;
    private RectTransform fenetre, tables;
    private Text statut;
    private Button creer, demarrer, quitter, fermer;
    /// <summary>
    /// Latest table view received; null when not seated.
    /// </summary>
    private Message vue;
    private Table[] liste;
    /// <summary>
    /// True from create or join until leaving; "table" messages arriving while it is false are
    /// dropped.
    /// </summary>
    private bool attendTable;
    /// <summary>
    /// Game step last answered, or -1; AMoiDe is false while it equals the current step, so one
    /// answer is sent per turn.
    /// </summary>
    private long repondu = -1;
    /// <summary>
    /// Rounds already added to the score columns; Actualiser appends only newer ones.
    /// </summary>
    private int manchesAffichees;

    /// <summary>
    /// Set only after a connection opens; cleared by DemanderSortie.
    /// </summary>
    internal bool EstOuvert { get; private set; }

    /// <summary>
    /// Must run before Ouvrir: it looks up the panels by path under this Canvas and builds the
    /// window; the trump badge may be missing and then stays null.
    /// </summary>
    internal void Initialiser(Font police)
    {
        this.police = police;
        ui = GetComponent<UI_Interface>();
        score = transform.Find("Panel-Score").GetComponent<UI_PanelScore>();
        options = transform.Find("Panel-Options").GetComponent<UI_PanelOptions>();
        prends1 = transform.Find("Panel-Prends1").GetComponent<UI_PanelPrends1>();
        prends2 = transform.Find("Panel-Prends2").GetComponent<UI_PanelPrends2>();
        atout = transform.Find("Informations/Contenu/Atout en cours/Insigne/Enseigne")?.GetComponent<Image>();
        rendu = new RenduMultijoueur(this, Survoler, Actualiser);
        // Colonne de gauche, sous le cadre des informations ; derrière les panneaux qui s'ouvrent au centre.
        fenetre = UI_StyleBelote.CadreRetro(transform, "Multijoueur", new Vector2(.012f, .05f), new Vector2(.3f, .72f), .93f);
        fenetre.SetAsFirstSibling();
        // The create and start buttons share one place; Actualiser shows at most one of them.
        Text titre = UI_StyleBelote.Libelle(UI_StyleBelote.Zone(fenetre, "Titre", new Vector2(.06f, .89f), new Vector2(.94f, .97f)), police, "Jeu en ligne", 32);
        titre.color = UI_StyleBelote.Or;
        statut = UI_StyleBelote.Libelle(UI_StyleBelote.Zone(fenetre, "Statut", new Vector2(.06f, .8f), new Vector2(.94f, .89f)), police, "", 20);
        creer = Bouton(fenetre, "Button-Creer", "Créer une table", new Vector2(.06f, .17f), new Vector2(.48f, .27f), () => Rejoindre("{\"type\":\"creer\"}"));
        demarrer = Bouton(fenetre, "Button-Demarrer", "Démarrer", new Vector2(.06f, .17f), new Vector2(.48f, .27f), () => Envoyer("{\"type\":\"demarrer\"}"));
        quitter = Bouton(fenetre, "Button-Quitter", "Quitter la table", new Vector2(.52f, .17f), new Vector2(.94f, .27f), QuitterTable);
        fermer = Bouton(fenetre, "Button-Fermer", "Retour au solo", new Vector2(.27f, .04f), new Vector2(.73f, .14f), () => DemanderSortie(true));
        // Sets the buttons for the closed state before the window is hidden.
        Actualiser();
        fenetre.gameObject.SetActive(false);
    }

    // Copie du bouton Nouvelle partie du menu, pour en garder l'allure ; son action est remplacée.
    private Button Bouton(Transform parent, string nom, string libelle, Vector2 min, Vector2 max, UnityEngine.Events.UnityAction clic)
    {
        // The template may sit in a hidden menu, so the copy is activated; its event is replaced
        // so that only clic runs.
        Button bouton = Instantiate(transform.Find("MenuPrincipal/Button-NewGame").GetComponent<Button>(), parent, false);
        bouton.name = nom;
        RectTransform rect = (RectTransform)bouton.transform;
        rect.anchorMin = min; rect.anchorMax = max;
        rect.offsetMin = rect.offsetMax = Vector2.zero;
        bouton.gameObject.SetActive(true);
        bouton.onClick = new Button.ButtonClickedEvent();
        bouton.onClick.AddListener(clic);
        Text texte = bouton.GetComponentInChildren<Text>();
        texte.text = libelle;
        texte.fontSize = 20;
        texte.resizeTextForBestFit = false;
        return bouton;
    }

    internal void Ouvrir()
    {
        // A second call while open does nothing.
        if (EstOuvert) return;
        Game_Principale jeu = FindAnyObjectByType<Game_Principale>();
        // A running solo game is ended before connecting.
        if (jeu != null && jeu.PartieSoloEnCours) jeu.QuitterPartieSolo();
        fenetre.gameObject.SetActive(true);
        ui.EnvoieMessageAJoueur("");
        connexion = new ConnexionMultijoueur();
        // With a rejected address the window stays open with a message, EstOuvert stays false and
        // nothing is sent.
        if (!connexion.Ouvrir(PlayerPrefs.GetString(CleServeur, AdresseServeur))) { connexion = null; statut.text = "Adresse du serveur invalide"; return; }
        EstOuvert = true;
        statut.text = "Connexion au serveur…";
        // Le grand écran des scores et les options passent en ligne ; DemanderSortie les rend au solo.
        score.DebutMultijoueur(Continuer, ReleveDernier, NomJoueur);
        // Option changes become commands: speed and direction as "reglages", with sens 1 for
        // anticlockwise and -1 otherwise, and bot levels as "bots".
        options.ModeMultijoueur((vitesse, antiHoraire) => Envoyer("{\"type\":\"reglages\",\"vitesse\":" + vitesse + ",\"sens\":" + (antiHoraire ? 1 : -1) + "}"),
            (partenaire, adversaires) => Envoyer("{\"type\":\"bots\",\"partenaire\":" + partenaire + ",\"adversaires\":" + adversaires + "}"));
        // The name is sent only with a registered licence; otherwise an empty name with licence
        // false.
        string nom = UI_PanelEnregistrement.registered ? PlayerPrefs.GetString("nom", "") : "";
        // Commands are built by hand; only the name, the one free text, goes through Chaine.
        Envoyer("{\"type\":\"nom\",\"nom\":" + Chaine(nom) + ",\"licence\":" + (UI_PanelEnregistrement.registered ? "true" : "false") + "}");
        AfficherTables();
        Actualiser();
    }

    /// <summary>
    /// Works whether open or not: the connection, the queue and the lobby list are always dropped,
    /// and the online mode is undone only if it was on.
    /// </summary>
    internal void DemanderSortie(bool fermerFenetre)
    {
        // Fermer le WebSocket vaut quitter la table pour le serveur.
        connexion?.Dispose(); connexion = null;
        envois.Clear(); liste = null;
        if (EstOuvert)
        {
            EstOuvert = false;
            SortirTable();
            options.ModeMultijoueur(null, null);
            score.FinMultijoueur();
            // Restores the solo speed, since Actualiser set Time.timeScale to the table's.
            Time.timeScale = Belote.jeu_Speed;
        }
        // After a lost connection the window stays open to show the reason.
        if (fermerFenetre) fenetre.gameObject.SetActive(false);
    }

    // Une action du joueur attend son tour : un seul envoi à la fois, dans l'ordre des clics.
    private void Envoyer(string message) => envois.Enqueue(message);

    private void Update()
    {
        // Reads until Lire returns "", checking connexion on each pass because a "deconnexion"
        // message sets it to null in the middle of the loop.
        string texte;
        while (connexion != null && (texte = connexion.Lire()) != "") Traiter(JsonUtility.FromJson<Message>(texte));
        if (connexion == null) return;
        // The head of the queue is removed only when Envoyer accepts it, so a refused send is
        // retried next frame and the order is kept.
        if (envois.Count > 0 && connexion.Envoyer(envois.Peek())) envois.Dequeue();
        // The bidding panels are checked every frame, even when nothing was received.
        Encherir();
    }

    private void Traiter(Message message)
    {
        // Every handled message ends in Actualiser, except a disconnection and a dropped view.
        switch (message.type)
        {
            case "connexion": statut.text = "Connecté au serveur"; break;
            case "deconnexion":
                // Le motif reste affiché dans la fenêtre et le message du joueur ; le jeu revient au solo.
                DemanderSortie(false);
                statut.text = "Connexion perdue : " + message.motif;
                ui.EnvoieMessageAJoueur("Jeu en ligne interrompu : " + message.motif);
                return;
            case "liste": liste = message.tables; AfficherTables(); break;
            // An error clears repondu so the player can answer again.
            case "erreur": statut.text = message.motif; repondu = -1; break;
            case "table":
                // Les vues d'une table quittée, parties avant « quitter », sont ignorées.
                if (!attendTable) return;
                // The first view after joining rebuilds the lobby list so its Rejoindre buttons
                // disappear.
                bool assis = vue != null;
                vue = message;
                if (!assis) AfficherTables();
                // Only views of a started game, with tour above 0, go to the renderer; a table
                // still waiting has no partie.
                if (message.partie?.tour > 0) rendu.Recevoir(message);
                break;
        }
        Actualiser();
    }

    private void Rejoindre(string commande) { attendTable = true; Envoyer(commande); }

    /// <summary>
    /// Resets locally at once; with attendTable false, views the server still sends before it
    /// handles "quitter" are dropped.
    /// </summary>
    private void QuitterTable() { Envoyer("{\"type\":\"quitter\"}"); SortirTable(); }

    private void SortirTable()
    {
        vue = null; repondu = -1; attendTable = false;
        rendu.Effacer();
        score.EffacerMultijoueur(); manchesAffichees = 0;
        prends1.HidePanel(); prends2.HidePanel();
        AfficherTables();
        Actualiser();
    }

    // Les tables du salon, une ligne chacune : les quatre sièges, la médaille d'un joueur avec licence.
    private void AfficherTables()
    {
        // Destroy takes effect only at the end of the frame, so the old zone is hidden at once to
        // avoid drawing both.
        if (tables != null) { tables.gameObject.SetActive(false); Destroy(tables.gameObject); }
        tables = UI_StyleBelote.Zone(fenetre, "Tables", new Vector2(.06f, .29f), new Vector2(.94f, .8f));
        if (liste == null) return;
        // Each row takes 1/max(4, n) of the height: two tables use a quarter each, eight use an
        // eighth each.
        float hauteur = 1f / Mathf.Max(4, liste.Length);
        for (int i = 0; i < liste.Length; i++)
        {
            Table table = liste[i];
            RectTransform ligne = UI_StyleBelote.Zone(tables, "Table " + table.id, new Vector2(0, 1 - hauteur * (i + 1)), new Vector2(1, 1 - hauteur * i));
            UI_StyleBelote.Libelle(UI_StyleBelote.Zone(ligne, "Nom", new Vector2(0, .5f), new Vector2(.55f, 1)), police,
                "Table " + table.id + (table.enCours ? " · en cours" : ""), 20).alignment = TextAnchor.MiddleLeft;
            foreach (Joueur joueur in table.joueurs)
            {
                // Seat s fills the horizontal quarter from 0.25(s - 1) to 0.25s, in the lower half
                // of its row.
                RectTransform place = UI_StyleBelote.Zone(ligne, "Siège " + joueur.siege, new Vector2(.25f * (joueur.siege - 1), 0), new Vector2(.25f * joueur.siege, .5f));
                UI_StyleBelote.Libelle(place, police, joueur.nom == "" ? "libre" : joueur.nom, 16);
                UI_StyleBelote.Medaille(place, joueur.licence, police);
            }
            int id = table.id;
            // Rejoindre appears only while connected and not seated, on a table not started that
            // has at least one free seat.
            if (EstOuvert && vue == null && !table.enCours && System.Array.Exists(table.joueurs, j => j.nom == ""))
                Bouton(ligne, "Button-Rejoindre", "Rejoindre", new Vector2(.58f, .52f), new Vector2(1, 1), () => Rejoindre("{\"type\":\"rejoindre\",\"table\":" + id + "}"));
        }
    }

    // Vrai à mon tour dans cette phase, la dernière vue reçue une fois jouée et pas encore répondue.
    private bool AMoiDe(string phase) => vue != null && vue.partie != null && rendu.Pret(vue.partie.tour) &&
        vue.partie.phase == phase && vue.partie.joueur == vue.siege && repondu != vue.partie.tour;

    // Les boutons des fenêtres de prise répondent au serveur ; la fenêtre s'ouvre près de la retournée.
    private void Encherir()
    {
        // Panel flags are read and cleared every frame, so a click made outside the player's turn
        // is dropped instead of being sent later.
        bool aParler = AMoiDe("prise");
        // Passing wins over taking; a first-round take sends couleur 0, and second-round takes
        // send 1 to 4 for Carreau, Cœur, Pique and Trèfle.
        string reponse = prends1.PrendsPas || prends2.PrendsPas ? "{\"type\":\"passer\"}" : prends1.Prends ? Prendre(0) :
            prends2.PrendsACarreau ? Prendre(1) : prends2.PrendsACoeur ? Prendre(2) : prends2.PrendsAPique ? Prendre(3) : prends2.PrendsATrefle ? Prendre(4) : null;
        prends1.Prends = prends1.PrendsPas = prends2.PrendsPas = false;
        prends2.PrendsACarreau = prends2.PrendsACoeur = prends2.PrendsAPique = prends2.PrendsATrefle = false;
        // repondu blocks further answers until a newer step arrives, and aParler false then hides
        // both panels.
        if (aParler && reponse != null) { repondu = vue.partie.tour; Envoyer(reponse); aParler = false; }
        // tourPrise is 0 when it is not the player's turn to bid; each panel is hidden unless its
        // own round is open.
        int tourPrise = aParler ? vue.partie.tourPrise : 0;
        if (tourPrise != 1 && prends1.visible) prends1.HidePanel();
        if (tourPrise != 2 && prends2.visible) prends2.HidePanel();
        // The panels are not opened while another animated window is busy; the next frame tries
        // again.
        if (tourPrise == 0 || UI_FenetreAnimee.Occupee) return;
        Renderer retournee = rendu.RenduRetournee(vue.partie.retournee);
        if (tourPrise == 1) prends1.ShowPanel(retournee);
        else prends2.ShowPanel(ReglesIA.Couleur(vue.partie.retournee), retournee);
    }

    private static string Prendre(int couleur) => "{\"type\":\"prendre\",\"couleur\":" + couleur + "}";

    // Seules mes cartes jouables répondent au pointeur, à mon tour ; le clic envoie la carte.
    private bool Survoler(int carte, bool accepterClic)
    {
        // Called by the renderer for each card: it responds only on the player's own turn in "jeu"
        // and only if the server lists it as playable; a click counts on left-button release.
        bool jouable = AMoiDe("jeu") && System.Array.IndexOf(vue.prive.jouables, carte) >= 0;
        if (jouable && accepterClic && Mouse.current != null && Mouse.current.leftButton.wasReleasedThisFrame)
        { repondu = vue.partie.tour; Envoyer("{\"type\":\"jouer\",\"carte\":" + carte + "}"); }
        return jouable;
    }

    private void Continuer()
    {
        // Marking the step answered makes the score button show "En attente" until a newer step
        // arrives.
        repondu = vue.partie.tour;
        Envoyer("{\"type\":\"continuer\"}");
        score.HidePanel();
        Actualiser();
    }

    // Les sièges vus du joueur : 1 lui-même, 3 son partenaire, comme « Nous » au score.
    private int Place(int siege) => (siege - vue.siege + 4) % 4 + 1;
    /// <summary>
    /// Seat s is read from joueurs[s - 1].
    /// </summary>
    private string Nom(int siege) => vue.table.joueurs[siege - 1].nom;
    /// <summary>
    /// Inverse of Place: with own seat 3, place 1 gives seat (1 + 3 - 2) % 4 + 1 = 3 and place 3
    /// gives seat 1, while Place(1) = (1 - 3 + 4) % 4 + 1 = 3.
    /// </summary>
    private string NomJoueur(int place) => Nom((place + vue.siege - 2) % 4 + 1);

    private ReleveDernierPli ReleveDernier()
    {
        // Uses the view the renderer is showing, not the latest one, so the summary matches the
        // table on screen.
        Partie partie = rendu.VueAffichee?.partie;
        if (partie == null || partie.dernier.numero == 0) return null;
        DernierPli d = partie.dernier;
        int[] cartes = new int[4];
        // Cards are reordered from seats to places, place 1 being the player.
        for (int siege = 1; siege <= 4; siege++) cartes[Place(siege) - 1] = d.cartes[siege - 1];
        // Les manches se comptent sans les redonnes, comme en solo.
        int manche = System.Array.FindAll(partie.manches, m => m.donne < d.donne).Length + 1;
        return new ReleveDernierPli(cartes, manche, d.numero, Place(d.premier), partie.sens, Place(d.gagnant), d.atout);
    }

    // Après chaque message et chaque vue jouée : boutons, options, textes du jeu, grand écran des scores.
    private void Actualiser()
    {
        creer.gameObject.SetActive(EstOuvert && vue == null);
        quitter.gameObject.SetActive(vue != null);
        demarrer.gameObject.SetActive(vue != null && vue.siege == vue.table.hote && !vue.table.enCours);
        fermer.GetComponentInChildren<Text>().text = EstOuvert ? "Retour au solo" : "Fermer";
        if (!EstOuvert) return;
        Text info = ui.TextInfo, message = ui.TextMessagePourJoueur;
        // Texts follow the view the renderer is showing, which can lag behind vue during
        // animations.
        Partie p = vue == null ? null : rendu.VueAffichee?.partie;
        // The trump badge is shown only during play; 0 clears it.
        UI_StyleBelote.AfficherAtout(atout, info, prends2, p != null && p.phase == "jeu" ? p.atout : 0);
        if (vue == null)
        {
            options.AfficherReglagesTable(false, 2, false, false); options.AfficherNiveauxBots(null, null);
            info.text = "Jeu en ligne"; message.text = "Créez une table ou rejoignez-en une";
            return;
        }
        Table table = vue.table;
        options.AfficherReglagesTable(vue.siege == table.hote && !table.enCours, table.vitesse, table.sens == 1, table.enCours);
        options.AfficherNiveauxBots(table.partenaire, table.adversaires);
        // La vitesse de la table règle celle des animations.
        Time.timeScale = table.vitesse;
        // Seated at a table whose game has not started.
        if (p == null)
        {
            info.text = "Table " + table.id + "\nHôte  " + Nom(table.hote);
            message.text = vue.siege == table.hote ? "Démarrez : des bots prendront les places libres" : "En attente du démarrage par l’hôte";
            return;
        }
        // equipe indexes the team arrays; 1 - equipe is the other team.
        int equipe = ReglesIA.Equipe(vue.siege), nous = 0, eux = 0;
        // Colonnes et détail de chaque manche comptée ; une partie neuve repart d'un écran vide.
        if (p.manches.Length < manchesAffichees) { score.EffacerMultijoueur(); manchesAffichees = 0; }
        // Totals are rebuilt from every round on each call, but only rounds past manchesAffichees
        // are appended: with 2 shown and 3 received, the totals cover all 3 and only round 3 is
        // added and the panel opened.
        for (int i = 0; i < p.manches.Length; i++)
        {
            Manche m = p.manches[i];
            nous += m.resultat[equipe]; eux += m.resultat[1 - equipe];
            if (i < manchesAffichees) continue;
            score.ScoreColumnAddNous(UI_PanelScore.LigneManche(m.resultat[equipe], nous));
            score.ScoreColumnAddEux(UI_PanelScore.LigneManche(m.resultat[1 - equipe], eux));
            score.ScoreTextPointsFinMeneClear();
            // The final flag is set only for the last round of a finished game.
            score.ResumerManche(i + 1, m.resultat[equipe], m.resultat[1 - equipe], nous, eux, p.phase == "finie" && i == p.manches.Length - 1);
            score.ScoreTextPointsFinMeneAdd("Preneur  " + Nom(m.preneur));
            score.ScoreTextPointsFinMeneAdd("Atout  " + Belote.CoulStr(m.atout));
            if (m.belote > 0) score.ScoreTextPointsFinMeneAdd("Belote  " + Nom(m.belote));
            score.ShowPanel();
        }
        manchesAffichees = p.manches.Length;
        // The player is awaited on the score screen when listed in attente and not yet answered
        // for this step.
        bool attendu = p.phase == "score" && System.Array.IndexOf(p.attente, vue.siege) >= 0 && repondu != p.tour;
        score.BoutonMultijoueur(p.phase == "finie" ? "Partie terminée" : attendu || p.phase != "score" ? "Continuer" : "En attente", attendu);
        string scoreGlobal = $"Score   Nous {p.scores[equipe]}   ·   Eux {p.scores[1 - equipe]}";
        // derniere is null when there are no rounds; it is read only in "score" and "finie".
        Manche derniere = p.manches.Length > 0 ? p.manches[p.manches.Length - 1] : null;
        info.text = p.phase == "score" || p.phase == "finie"
            ? UI_StyleBelote.ScoreManche(p.manches.Length, derniere.resultat[equipe], derniere.resultat[1 - equipe], nous, eux, p.phase == "finie")
            : p.atout > 0 ? "Preneur  " + Nom(p.preneur) + "\nAtout  " + Belote.CoulStr(p.atout) + "\n" + scoreGlobal
            : "En attente de preneur\n" + scoreGlobal;
        message.text = p.phase switch {
            "prise" => p.joueur == vue.siege ? "À vous de prendre ou de passer" : Nom(p.joueur) + " décide de prendre ou de passer",
            "jeu" => p.joueur == 0 ? "Ramassage du pli" : p.joueur == vue.siege ? "À vous de jouer" : Nom(p.joueur) + " joue",
            "redistribution" => "Personne n’a pris : nouvelle donne",
            "score" => attendu ? "Cliquez sur Continuer pour la manche suivante" : "En attente des autres joueurs",
            _ => UI_StyleBelote.BilanPartie(nous, eux)
        };
    }

    // Texte JSON d'un nom : guillemets, barres obliques inverses et caractères de contrôle échappés.
    private static string Chaine(string texte)
    {
        var json = new System.Text.StringBuilder("\"");
        foreach (char c in texte)
            json.Append(c == '"' || c == '\\' ? "\\" + c : c < ' ' ? "\\u" + ((int)c).ToString("x4") : c.ToString());
        return json.Append('"').ToString();
    }
}
