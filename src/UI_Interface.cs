/*
 * Drives the main menu screen of a card game. Start looks up four panels into static fields that
 * other scripts read, lays out the menu buttons, and builds the information frame, a link and a
 * version label. It then adds the update checker and multiplayer components to the same object.
 * While the multiplayer view is closed, Update rebuilds the info text and the player message every
 * frame from the static Belote state and the current Game_Principale phase. A request to open
 * multiplayer that arrives before the component is ready is stored and replayed by a coroutine one
 * frame later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class UI_Interface : MonoBehaviour {
    /// <summary>
    /// True only when the multiplayer component exists and reports itself open; Update and the
    /// update dialog both stand back while it is true.
    /// </summary>
    internal bool MultijoueurOuvert => multijoueur != null && multijoueur.EstOuvert;

    /// <summary>
    /// Static so other components, such as the update dialog, can test panel visibility without a
    /// reference to this instance; each field is reassigned whenever OnEnable or Start runs.
    /// </summary>
    public static GameObject PanelNewGame;
    public static GameObject PanelScore;
    public static GameObject PanelOptions;
    public static GameObject PanelEnregistrement;
    public Text TextInfo;
    public Text TextMessagePourJoueur;
    private UI_Multijoueur multijoueur;
    private bool multijoueurPret;
    private bool ouvertureMultijoueurDemandee;
    private Game_Principale jeuSolo;
    private string erreurSolo;
    private Image atoutSolo;
    private UI_PanelPrends2 choixAtoutSolo;

    /// <summary>
    /// Fills the static panel references as soon as the object is enabled; a missing child makes
    /// Find return null and the .gameObject access throw.
    /// </summary>
    void OnEnable() {
        PanelNewGame = transform.Find("Panel-NewGame").gameObject;
        PanelScore = transform.Find("Panel-Score").gameObject;
        PanelOptions = transform.Find("Panel-Options").gameObject;
        PanelEnregistrement = transform.Find("Panel-Enregistrement").gameObject;
    }

    /// <summary>
    /// Start repeats the lookups by child path, which also finds an inactive panel.
    /// </summary>
    public virtual void Start() {
        PanelNewGame = transform.Find("Panel-NewGame").gameObject;
        PanelScore = transform.Find("Panel-Score").gameObject;
        PanelOptions = transform.Find("Panel-Options").gameObject;
        PanelEnregistrement = transform.Find("Panel-Enregistrement").gameObject;
        // Initial text, replaced by Update once a Game_Principale and Game_Principale.Gm both
        // exist.
        TextInfo.text = "En attente de preneur";
        ActualiseEnregistrement();
        UI_CaseDoree.Habiller(transform);
        RectTransform menu = transform.Find("MenuPrincipal") as RectTransform;
        if (menu != null) {
            UI_StyleBelote.Dimensionner(menu, 220, 410);
            UI_StyleBelote.NormaliserFenetre(menu, 1f);
            // Stacks the five buttons 80 units apart, starting at y -35, so NewGame sits at -35
            // and Enregistrement, the fifth, at -355; each named button must exist under the menu,
            // or the position assignment throws.
            string[] actions = { "NewGame", "Score", "Option", "QuitGame", "Enregistrement" };
            for (int i = 0; i < actions.Length; i++)
                ((RectTransform)menu.Find("Button-" + actions[i])).anchoredPosition = new Vector2(0, -35 - i * 80);
        }
        InitialiserPresentation();
        // The update checker is added after the panels are found, because its coroutine reads the
        // static panel fields and this component's TextInfo.
        gameObject.AddComponent<UI_MiseAJourWindows>();
        InitialiserMultijoueur();
        // Marks multiplayer ready one frame later and replays any OuvrirMultijoueur call made in
        // the meantime.
        StartCoroutine(AttendreInitialisationMultijoueur());
    }

    /// <summary>
    /// Preserve keeps the method from being stripped from builds, since it may be reached only by
    /// name from a UI event. Before the component is ready, the request is only recorded.
    /// </summary>
    [UnityEngine.Scripting.Preserve]
    public void OuvrirMultijoueur() {
        if (!multijoueurPret) {
            ouvertureMultijoueurDemandee = true;
            return;
        }
        multijoueur.Ouvrir();
    }

    [UnityEngine.Scripting.Preserve]
    public void RevenirAuSolo() {
        // Clears a pending open request, so a call made during the first frame does not open
        // multiplayer later; does nothing more if the component was never created.
        ouvertureMultijoueurDemandee = false;
        multijoueur?.DemanderSortie(true);
    }

    private IEnumerator AttendreInitialisationMultijoueur() {
        // Readiness is deferred by one frame; a request that arrived earlier is replayed here
        // rather than lost.
        yield return null;
        multijoueurPret = true;
        if (ouvertureMultijoueurDemandee)
            OuvrirMultijoueur();
    }

    private void InitialiserMultijoueur() {
        // Guards against adding a second UI_Multijoueur if Start runs again.
        if (multijoueur != null)
            return;
        multijoueur = gameObject.AddComponent<UI_Multijoueur>();
        multijoueur.Initialiser(TextInfo.font);
    }

    /// <summary>
    /// Shows the registration button only while UI_PanelEnregistrement.registered is false. It
    /// looks under the main menu first, then under Interface-General, and does nothing if neither
    /// path exists.
    /// </summary>
    public void ActualiseEnregistrement() {
        Transform button = transform.Find("MenuPrincipal/Button-Enregistrement");
        if (button == null)
            button = transform.Find("Interface-General/Button-Enregistrement");
        if (button != null)
            button.gameObject.SetActive(!UI_PanelEnregistrement.registered);
    }

    public virtual void Update() {
        if (MultijoueurOuvert)
            return;
        // Searches the scene for the solo game each frame until one is found, then keeps the
        // reference.
        if (jeuSolo == null) jeuSolo = FindAnyObjectByType<Game_Principale>();
        if (jeuSolo == null || Game_Principale.Gm == null) return;
        ClassGameState.PhaseType phase = Game_Principale.Gm.GetGameState();
        string scoreGlobal = $"Score   Nous {Belote.jeu_PtsGlobalNous}   ·   Eux {Belote.jeu_PtsGlobalEux}";
        // Passes 0 as the trump colour while a round result is shown or during Phase_Distribue_5,
        // and Belote.jeu_CoulAtout otherwise.
        UI_StyleBelote.AfficherAtout(atoutSolo, TextInfo, choixAtoutSolo, jeuSolo.ResultatMancheSolo || phase == ClassGameState.PhaseType.Phase_Distribue_5 ? 0 : Belote.jeu_CoulAtout);
        // During a round result, the info text shows the round score and whether the game has
        // ended, the message is cleared, and the phase text below is skipped.
        if (jeuSolo.ResultatMancheSolo) {
            TextInfo.text = UI_StyleBelote.ScoreManche(Belote.jeu_MeneNum,
                Belote.jeu_MenePointsNous, Belote.jeu_MenePointsEux,
                Belote.jeu_PtsGlobalNous, Belote.jeu_PtsGlobalEux,
                jeuSolo.GameVerifieSiFinDePartie());
            TextMessagePourJoueur.text = "";
            return;
        }
        // A target of 50000 points is shown as a fixed twelve-round label instead of the label
        // from LibellePoints.
        string objectif = Belote.jeu_PointsPourGagnerPartie == 50000
            ? "12 manches" : Belote.LibellePoints(Belote.jeu_PointsPourGagnerPartie);
        // Three cases: once a trump is set (above 0), it shows the taker, the trump, the objective
        // and the global score; with no trump during Phase_Distribue_5, the waiting text;
        // otherwise only the objective and the score.
        TextInfo.text = Belote.jeu_CoulAtout > 0
            ? "Preneur  " + Belote.PreneurStr() + "\nAtout  " + Belote.CoulStr(Belote.jeu_CoulAtout) + "\n" + objectif + "\n" + scoreGlobal
            : phase == ClassGameState.PhaseType.Phase_Distribue_5
              ? "En attente de preneur"
            : objectif + "\n" + scoreGlobal;
        // A message stored by EnvoieMessageAJoueur takes precedence over the phase text until it
        // is replaced with null or an empty string. For example, in Phase_JeuEncours with
        // jeu_JoueurEnCours 3, the message says the partner plays; a player number of 0 falls
        // through to an empty message.
        TextMessagePourJoueur.text = !string.IsNullOrEmpty(erreurSolo) ? erreurSolo : phase switch {
            ClassGameState.PhaseType.Phase_ChoisiQuiPrend when jeuSolo.JoueurPriseSolo > 0 =>
                ActionSolo(jeuSolo.JoueurPriseSolo,
                    "À vous de prendre ou de passer",
                    "décide de prendre ou de passer"),
            ClassGameState.PhaseType.Phase_JeuEncours when Belote.jeu_JoueurEnCours > 0 =>
                ActionSolo(Belote.jeu_JoueurEnCours, "À vous de jouer", "joue"),
            ClassGameState.PhaseType.Phase_Distribue_5 or ClassGameState.PhaseType.Phase_Distribue_3 =>
                ActionSolo(Belote.jeu_DonneurEnCours, "Vous distribuez", "distribue"),
            ClassGameState.PhaseType.Phase_RammassePlis => "Ramassage du pli",
            _ => ""
        };
    }

    /// <summary>
    /// Seat 1 is the local player, who gets the direct prompt in a Gt_Normal game and a bot-playing
    /// message otherwise. Seats 2 to 4 name the right player, the partner and the left player; any
    /// other number gives an empty string.
    /// </summary>
    private static string ActionSolo(int joueur, string humain, string action) => joueur switch {
        1 => Belote.Jeu_PartieType == Belote.PartieType.Gt_Normal ? humain : "Le bot à votre place " + action,
        2 => "Le joueur de droite " + action,
        3 => "Votre partenaire " + action,
        4 => "Le joueur de gauche " + action,
        _ => ""
    };

    public virtual void EnvoieMessageAJoueur(string text) => erreurSolo = text;

    /// <summary>
    /// Each panel button toggles its panel: it reads the panel component's visible flag, then sends
    /// HidePanel or ShowPanel by name, which reaches every component on that object that has a
    /// method of that name.
    /// </summary>
    public virtual void ButtonOpenNewgamePanelClick() {
        if (PanelNewGame.GetComponent<UI_PanelNewGame>().visible)
            PanelNewGame.SendMessage("HidePanel");
        else
            PanelNewGame.SendMessage("ShowPanel");
    }

    public virtual void ButtonOpenScorePanelClick() {
        if (PanelScore.GetComponent<UI_PanelScore>().visible)
            PanelScore.SendMessage("HidePanel");
        else
            PanelScore.SendMessage("ShowPanel");
    }

    public virtual void ButtonOptionGameClick() {
        if (PanelOptions.GetComponent<UI_PanelOptions>().visible)
            PanelOptions.SendMessage("HidePanel");
        else
            PanelOptions.SendMessage("ShowPanel");
    }

    public virtual void ButtonOpenPanelEnregistrementGameClick() {
        if (PanelEnregistrement.GetComponent<UI_PanelEnregistrement>().visible)
            PanelEnregistrement.SendMessage("HidePanel");
        else
            PanelEnregistrement.SendMessage("ShowPanel");
    }

    /// <summary>
    /// Application.Quit is ignored in the Unity editor, so this only closes a built player.
    /// </summary>
    public virtual void ButtonQuitGameClick() => Application.Quit();

    private void InitialiserPresentation() {
        RectTransform cadre = UI_StyleBelote.CadreRetro(transform, "Informations",
            new Vector2(.012f, .734f), new Vector2(.355f, .984f), .87f);
        // As first sibling, the frame draws behind every other child, so the existing texts and
        // panels stay on top of it.
        cadre.SetAsFirstSibling();
        // Keeps the trump image returned by the layout helper and the trump choice panel; both are
        // passed to AfficherAtout on every Update.
        atoutSolo = UI_StyleBelote.PlacerTextesDeJeu(cadre, TextInfo, TextMessagePourJoueur);
        choixAtoutSolo = transform.Find("Panel-Prends2").GetComponent<UI_PanelPrends2>();
        TextMessagePourJoueur.text = "";
        // Returns if the link already exists, so running this again adds no second link or version
        // label.
        if (transform.Find("LienTalvatec") != null) return;

        GameObject lien = new GameObject("LienTalvatec",
            typeof(RectTransform), typeof(Text), typeof(Button));
        lien.transform.SetParent(transform, false);
        RectTransform rect = lien.GetComponent<RectTransform>();
        // Anchors and pivot sit at the bottom-right corner, so the offset (-24, 18) places the
        // link's corner 24 units in from the right edge and 18 up from the bottom.
        rect.anchorMin = rect.anchorMax = rect.pivot = new Vector2(1f, 0f);
        rect.anchoredPosition = new Vector2(-24f, 18f);
        rect.sizeDelta = new Vector2(220f, 40f);
        Text label = lien.GetComponent<Text>();
        label.font = TextInfo.font;
        label.fontSize = 22;
        label.text = "Talvatec.example ↗";
        label.alignment = TextAnchor.MiddleRight;
        label.color = Color.white;
        Button button = lien.GetComponent<Button>();
        button.targetGraphic = label;
        button.onClick.AddListener(() => Application.OpenURL("https://www.talvatec.example/"));
        // ColorBlock is a struct, so the edited copy only takes effect once it is assigned back to
        // button.colors.
        ColorBlock colors = button.colors;
        colors.normalColor = new Color(.93f, .79f, .49f);
        colors.highlightedColor = new Color(1f, .96f, .8f);
        colors.selectedColor = colors.highlightedColor;
        colors.pressedColor = new Color(.85f, .65f, .3f);
        colors.colorMultiplier = 1f;
        colors.fadeDuration = .12f;
        button.colors = colors;

        GameObject version = new GameObject("Version du jeu",
            typeof(RectTransform), typeof(Text));
        version.transform.SetParent(transform, false);
        RectTransform versionRect = version.GetComponent<RectTransform>();
        // Uses the link's corner anchor and pivot, 15 units lower at y 3 and with the same 220
        // width, so the version line stays right-aligned under the link.
        versionRect.anchorMin = versionRect.anchorMax = versionRect.pivot = rect.pivot;
        versionRect.anchoredPosition = new Vector2(
            rect.anchoredPosition.x, rect.anchoredPosition.y - 15f);
        versionRect.sizeDelta = new Vector2(rect.sizeDelta.x, 20f);
        Text versionText = version.GetComponent<Text>();
        versionText.font = label.font;
        versionText.fontSize = 13;
        versionText.alignment = TextAnchor.MiddleRight;
        versionText.color = colors.normalColor;
        // The version label overlaps the link between y 18 and 23; since it is not a raycast
        // target, clicks there still reach the link's button.
        versionText.raycastTarget = false;
        versionText.text = "Version " + Application.version;
        Shadow shadow = version.AddComponent<Shadow>();
        shadow.effectColor = new Color(0f, 0f, 0f, .85f);
        shadow.effectDistance = new Vector2(1f, -1f);
    }

}
