/*
 * Runs the new-game window. It restores the last game type, target score and rotation direction
 * from PlayerPrefs into its toggles, keeps them consistent as the player clicks, and starts a game
 * from them. Start adjusts the layout and loads the saved choices. It then hooks every toggle so
 * that each one switched on reapplies the online-scores rule and saves. Choosing 5000 points
 * forces a normal, non-automatic game, and unregistered players are held to 500 points when the
 * window opens. The start button turns the toggles into Belote enum values, calls
 * Belote.NouvellePartie, then the scene's Game_Principale.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class UI_PanelNewGame : MonoBehaviour
{
    public bool  visible = false;
    public  Vector3 OriginalScale;
 GameObject  PanelNewGame;
        /// <summary>
        /// Stays false until the end of Start, so SauvegardeChoix ignores toggle events fired while
        /// the panel is being set up.
        /// </summary>
        bool preferencesChargees = false;

    /// <summary>
    /// True when the 5000-point target is checked; the rest of the panel treats that choice as the
    /// online-scores mode.
    /// </summary>
    public bool ScoresEnLigneSelectionnes => Case("GroupPoints/Toggle-5000Pts").isOn;
        public virtual void Start()
    {
        PanelNewGame=this.gameObject;
        // Target scale for the open animation, 8% larger than the scale set in the scene.
        OriginalScale = this.transform.localScale * 1.08f;
        Text points5000=Case("GroupPoints/Toggle-5000Pts").GetComponentInChildren<Text>();
        points5000.text = "5 000 pts · scores en ligne"; points5000.horizontalOverflow = HorizontalWrapMode.Overflow;
        RectTransform point = (RectTransform)transform.Find("GroupPoints");
        point.anchoredPosition = new Vector2(48, point.anchoredPosition.y); point.sizeDelta = new Vector2(325, point.sizeDelta.y);
        foreach (string nom in pointsNoms)
        {
            RectTransform case_ = (RectTransform)point.Find(nom);
            case_.sizeDelta = new Vector2(325, case_.sizeDelta.y);
        }

        UI_FenetreAnimee.InitialiserFermee(this.gameObject);
        visible = false;
        ChargeChoix();
        // Hooked after ChargeChoix, which only uses SetIsOnWithoutNotify, so loading never reaches
        // these handlers; inactive toggles are included too. A toggle turning off is ignored, so
        // only the newly chosen box reacts.
        foreach (Toggle choix in GetComponentsInChildren<Toggle>(true))
        {
            choix.onValueChanged.AddListener(choisi => { if (choisi) { ActualiseReglesScoresEnLigne(); SauvegardeChoix(); } });
        }
        RectTransform rotation = (RectTransform)transform.Find("GroupRotation");
        rotation.anchoredPosition = new Vector2(344, rotation.anchoredPosition.y);
        Case("GroupRotation/Toggle-rotationH").GetComponentInChildren<Text>().text = "Sens horaire";
        Case("GroupRotation/Toggle-rotationAH").GetComponentInChildren<Text>().text = "Sens antihoraire";
        transform.Find("TextOrder").GetComponent<Text>().text = "Avec licence · Formats et IA N2 en solo et en ligne";
        UI_ChoixIA.Creer(transform);
        ActualiseReglesScoresEnLigne();
        UI_StyleBelote.Dimensionner(transform, 1000f, 730f);
        ((RectTransform)transform.Find("TextNouvellePartie")).anchoredPosition = new Vector2(0, 217);
        UI_StyleBelote.PlacerActions(transform, OriginalScale.x, -210,
            "Button-Ferme", "Button-Commencer");
        // Saving is enabled only after all setup, including the ActualiseReglesScoresEnLigne call
        // above, has run.
        UI_StyleBelote.NormaliserFenetre(transform, OriginalScale.x); preferencesChargees = true;
    }
        /// <summary>
        /// Parallel to pointsValeurs: index i names the toggle whose saved value is
        /// pointsValeurs[i]. Index 0, 500 points, is the one choice ShowPanel leaves open to
        /// unregistered players.
        /// </summary>
        static readonly string[] pointsNoms =
            { "Toggle-500Pts", "Toggle-1000Pts", "Toggle-1500Pts",
              "Toggle-2000Pts", "Toggle-5000Pts", "Toggle-12Donnes" };
        static readonly int[] pointsValeurs = { 500, 1000, 1500, 2000, 5000, 12 };
        /// <summary>
        /// Looks the toggle up by path under this panel on every call; the path must exist or the
        /// lookup fails.
        /// </summary>
        Toggle Case(string chemin) { return transform.Find(chemin).GetComponent<Toggle>(); }
        void ChargeChoix()
        {
            // Dispositif identique au panneau Options : on affiche la valeur mémorisée.
            bool auto = PlayerPrefs.GetInt("UI_Automatique", 0) == 1;
            Case("GroupPartie/Toggle-Normal").SetIsOnWithoutNotify(!auto);
            Case("GroupPartie/Toggle-Automatique").SetIsOnWithoutNotify(auto);
            // An unknown saved value falls back to 500. For example, a stored 750 matches no
            // entry, so the 500 box is checked and every other box cleared.
            int pts = PlayerPrefs.GetInt("UI_Points", 500);
            bool connue = false;
            for (int i = 0; i < pointsValeurs.Length; i++) if (pointsValeurs[i] == pts) connue = true;
            if (!connue) pts = 500;
            for (int i = 0; i < pointsNoms.Length; i++)
                Case("GroupPoints/" + pointsNoms[i]).SetIsOnWithoutNotify(pts == pointsValeurs[i]);
            // The panel's own saved direction wins; otherwise the game's jeu_SensRotation key is
            // used, otherwise -1, which is clockwise.
            ActualiseChoixSensRotation(PlayerPrefs.GetInt("UI_SensRotation",
                PlayerPrefs.GetInt("jeu_SensRotation", -1)));
            ActualiseReglesScoresEnLigne();
        }
    /// <summary>
    /// Ties 5000 points to a normal game: the automatic box is disabled and greyed, the normal box
    /// is checked silently, and the optional notice is shown. With any other target everything is
    /// re-enabled and the notice hidden.
    /// </summary>
    void ActualiseReglesScoresEnLigne()
    {
        bool scoresEnLigne = ScoresEnLigneSelectionnes;
        Toggle auto = Case("GroupPartie/Toggle-Automatique");
        auto.interactable = !scoresEnLigne;
        // La case désactivée reste noire sur foncé sous Unity.
        foreach (Text texte in auto.GetComponentsInChildren<Text>(true))
            texte.color = scoresEnLigne ? new Color(0.570f, 0.600f, 0.570f, 1f) : Color.white;
        if (scoresEnLigne)
        {
            Case("GroupPartie/Toggle-Normal").SetIsOnWithoutNotify(true);
            Case("GroupPartie/Toggle-Automatique").SetIsOnWithoutNotify(false);
        }
        Transform notice = transform.Find("NoticeScoresEnLigne");
        if (notice != null) notice.gameObject.SetActive(scoresEnLigne);
        UI_ChoixIA.Actualiser(transform);
    }
    void SauvegardeChoix()
        {
            // Ignored until Start has finished loading.
            if (!preferencesChargees) return;
            PlayerPrefs.SetInt("UI_Automatique", Case("GroupPartie/Toggle-Automatique").isOn ? 1 : 0);
            // Each checked point box writes its value, so if several were on, the last one in list
            // order would be stored.
            for (int i = 0; i < pointsNoms.Length; i++)
                if (Case("GroupPoints/" + pointsNoms[i]).isOn)
                    PlayerPrefs.SetInt("UI_Points", pointsValeurs[i]);
            // Clockwise is stored as -1 and anticlockwise as 1, the encoding
            // ActualiseChoixSensRotation reads back.
            PlayerPrefs.SetInt("UI_SensRotation",
                Case("GroupRotation/Toggle-rotationH").isOn ? -1 : 1);
            PreferencesJeu.Sauver();
        }
        public virtual void ShowPanel()
        {
        UI_ChoixIA.Actualiser(transform);
            // Reloads the saved choices on every opening, so the toggles show what was last
            // stored.
            ChargeChoix();
            // The open animation runs only when the panel was hidden.
            if(!visible) UI_FenetreAnimee.Ouvrir(PanelNewGame,OriginalScale);
            visible = true;

        bool enregistre = UI_PanelEnregistrement.registered;
        // Starts at 1 so the 500-point box stays usable; every other target needs registration.
        for (int i = 1; i < pointsNoms.Length; i++)
            Case("GroupPoints/" + pointsNoms[i]).interactable = enregistre;
        Transform ordre = transform.Find("TextOrder") ?? transform.Find("GroupPartie/TextOrder");
        if (ordre != null) ordre.gameObject.SetActive(!enregistre);
        // Setting isOn with notification fires the listener added in Start, so the forced
        // 500-point choice is also saved and the rules refreshed.
        if (!enregistre && !Case("GroupPoints/Toggle-500Pts").isOn)
            Case("GroupPoints/Toggle-500Pts").isOn = true;
        }


        public virtual void HidePanel()
        {
            UI_FenetreAnimee.Fermer(PanelNewGame) ;visible = false;
        }

        public virtual void PanelNewGame_ButtonClickNouvellePartie()
        {
        // Rules are reapplied and choices saved before the toggles are read, so the game starts
        // with exactly the stored values.
        ActualiseReglesScoresEnLigne();
        SauvegardeChoix();
        HidePanel();

        //Get All preferences
        int type = Case("GroupPartie/Toggle-Automatique").isOn ? 0 : 1;
            // Just above, automatic maps to PartieType 0 and normal to 1; here clockwise maps to
            // PartieRotType 0 and anticlockwise to 1.
            Belote.PartieRotType rotType = (Belote.PartieRotType)(Case("GroupRotation/Toggle-rotationH").isOn ? 0 : 1);
            // Later checks override earlier ones, so with no other box on, the game uses 500
            // points.
            Belote.PartiePoints points = Belote.PartiePoints.Gt_500Points;
            if (Case("GroupPoints/Toggle-1000Pts").isOn) points = Belote.PartiePoints.Gt_1000Points;
            if (Case("GroupPoints/Toggle-1500Pts").isOn) points = Belote.PartiePoints.Gt_1500Points;
            if (Case("GroupPoints/Toggle-2000Pts").isOn) points = Belote.PartiePoints.Gt_2000Points;
            if (Case("GroupPoints/Toggle-5000Pts").isOn) points = Belote.PartiePoints.Gt_5000Points;
            if (Case("GroupPoints/Toggle-12Donnes").isOn) points = Belote.PartiePoints.Gt_12Donnes;
            Belote.NouvellePartie((Belote.PartieType)type, rotType, points);
            GameObject.Find("SceneJeu").GetComponent<Game_Principale>().GameNouvellePartie();

        }


    #region  SetPreference

    /// <summary>
    /// Normalises the incoming direction to -1 or 1 (0 becomes 1) and stores it on Belote. The
    /// toggles still show the panel's saved UI_SensRotation when one exists.
    /// </summary>
    public virtual void PanelNewGame_SetOnLoadToggleValuejeu_SensRotation(int sens)
    {
        Belote.jeu_SensRotation = sens == -1 ? -1 : 1;
        ActualiseChoixSensRotation(PlayerPrefs.GetInt("UI_SensRotation", Belote.jeu_SensRotation));
    }

    void ActualiseChoixSensRotation(int sens)
    {
        // -1 selects clockwise; any other value selects anticlockwise.
        Case("GroupRotation/Toggle-rotationH").SetIsOnWithoutNotify(sens == -1);
        Case("GroupRotation/Toggle-rotationAH").SetIsOnWithoutNotify(sens != -1);
    }

    /// <summary>
    /// Acts only when the clockwise box turns on. It clears the other box silently, which keeps the
    /// pair exclusive without another event, then saves.
    /// </summary>
    public virtual void PanelNewGame_ToggleSensDeRotationEnHoraire()
    {
        if (!Case("GroupRotation/Toggle-rotationH").isOn) return;
        Case("GroupRotation/Toggle-rotationAH").SetIsOnWithoutNotify(false);
        SauvegardeChoix();
    }

    public virtual void PanelNewGame_ToggleSensDeRotationEnAntiHoraire()
    {
        if (!Case("GroupRotation/Toggle-rotationAH").isOn) return;
        Case("GroupRotation/Toggle-rotationH").SetIsOnWithoutNotify(false);
        SauvegardeChoix();
    }


    #endregion

}
