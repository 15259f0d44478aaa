/*
 * Runs the options window. Start reads the stored score-display, speed, shuffle and sound
 * settings, pushes them into Belote's static fields, Time.timeScale and AudioListener.pause, and
 * shows them in toggles without firing events. Each toggle handler then writes its change back and
 * persists it through Sauver. For each on/off pair, the off box is hidden and detached, so the on
 * box works as a single checkbox. ModeMultijoueur switches to a network mode: shuffle and score
 * are hidden, rotation, bot-level and notice controls are built once, and speed and rotation go to
 * callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class UI_PanelOptions : MonoBehaviour
{
        public bool visible = false;        
        public Vector3 OriginalScale;
        GameObject PanelOptions;
        /// <summary>
        /// Set once Start has loaded every stored value; the handlers and Sauver do nothing before
        /// that.
        /// </summary>
        bool preferencesChargees = false;
        /// <summary>
        /// Set by ModeMultijoueur. When non-null the window is in network mode, and this callback
        /// receives the speed and the anticlockwise flag together.
        /// </summary>
        System.Action<int, bool> reglerTable;
        /// <summary>
        /// Receives a partner level and an opponents level from the bot-level toggles.
        /// </summary>
        System.Action<int, int> reglerBots;
        /// <summary>
        /// Two toggles each, N1 then N2, so level n sits at index n - 1; null until
        /// CreerOptionsReseau runs.
        /// </summary>
        Toggle[] niveauPartenaire, niveauAdversaires;
        /// <summary>
        /// Last known table settings, kept so each callback can send both values even when only one
        /// of them changed.
        /// </summary>
        bool rotationTable = false; int vitesseTable = 2;
        /// <summary>
        /// Network-only controls built by CreerOptionsReseau; null checks on them tell whether that
        /// has happened yet.
        /// </summary>
        RectTransform groupeRotationTable; Toggle horaireTable, antiHoraireTable; Text indicationReseau;

    public virtual void Start()
    {
        PanelOptions = this.gameObject;
        // Target scale for the open animation, 10% above the scene scale.
        OriginalScale = this.transform.localScale * 1.1f;

        UI_FenetreAnimee.InitialiserFermee(this.gameObject);
        visible = false;
        //Initalize with game preference
        PanelOptions_SetOnLoadToggleValueMontreScoreFindeMeneDujeu(PlayerPrefs.GetInt("jeu_MontreScoreFinMene", 1) == 1);
        PanelOptions_SetOnLoadToggleValuejeu_Speed(PlayerPrefs.GetInt("jeu_Speed", 2));
        PanelOptions_SetOnLoadToggleValuejeu_MelangeAchaqueDonne(PlayerPrefs.GetInt("PanelOptions_SetOnLoadToggleValuejeu_MelangeAchaqueDonne", 0) == 1);
        PanelOptions_SetOnLoadToggleValueSonDujeu(PlayerPrefs.GetInt("PanelOptions_SetOnLoadToggleValuejeu_Son", 1) == 1);
        // The loaders above only use SetIsOnWithoutNotify, so nothing was saved while the flag was
        // false.
        preferencesChargees = true;
        UI_ChoixJeuCartes.Creer(transform);
        UI_ChoixPresentation.Creer(transform);
        // Every change applies at once, so the apply button is hidden.
        transform.Find("Button-Appliquer").gameObject.SetActive(false);
        Case("GroupSon/Toggle-SonOn").GetComponentInChildren<Text>().text="Son du jeu";
        AlignerCases();
        UI_StyleBelote.Dimensionner(transform, 1000f, 735f);
        UI_StyleBelote.PlacerActions(transform, OriginalScale.x, -205f, "Button-Ferme");
        UI_StyleBelote.NormaliserFenetre(transform, OriginalScale.x);
        Case("GroupMelange/ToggleMelangeChaqueDonneYes").GetComponentInChildren<Text>().text="Mélange à chaque manche";
    }
    /// <summary>
    /// Lines the three single checkboxes up in one column and moves the speed group beside them.
    /// </summary>
    void AlignerCases()
    {
        RectTransform vitesse=(RectTransform)transform.Find("GroupVitesse");
        vitesse.anchoredPosition=new Vector2(220,vitesse.anchoredPosition.y);
        string[] chemins={"GroupSon/Toggle-SonOn","GroupMelange/ToggleMelangeChaqueDonneYes","GroupMontreScore/Toggle-ScoreOn"};
        for(int i=0;i<chemins.Length;i++)
        {
            RectTransform case_=(RectTransform)Case(chemins[i]).transform,grouppanel=(RectTransform)case_.parent;
            Vector2 milieu=new Vector2(.5f,.5f); case_.pivot=milieu;
            case_.anchorMax=case_.anchorMin=milieu;
            // Subtracting the parent group's anchoredPosition cancels that group's own offset, so
            // the rows line up at y 131, 82 and 33 whatever group they sit in (i = 2 gives 131 -
            // 98 = 33).
            case_.anchoredPosition=new Vector2(-170, 131-i*49)-
                grouppanel.anchoredPosition;
            case_.sizeDelta=new Vector2(430,39);
        }
    }
        Toggle Case(string chemin) { return transform.Find(chemin).GetComponent<Toggle>(); }
        /// <summary>
        /// Persists one integer, but only after loading is done, then has PreferencesJeu save.
        /// </summary>
        void Sauver(string cle,int valeur)
        {
            if (!preferencesChargees) return;
            PlayerPrefs.SetInt(cle,valeur);
            PreferencesJeu.Sauver();
        }
        public virtual void ShowPanel()
        {
        // Refreshes the card-deck choice each time the window is shown.
        UI_ChoixJeuCartes.Actualiser(transform);
            if(!visible) UI_FenetreAnimee.Ouvrir(PanelOptions,OriginalScale);
            visible = true;
        }
        
        


        public virtual void HidePanel()
        {
            UI_FenetreAnimee.Fermer(PanelOptions);visible = false;
        }

        public virtual void PanelOptions_ButtonClickAppliquer()
        {
              HidePanel();
        }
        
    internal void ModeMultijoueur(System.Action<int, bool> appliquerReglages, System.Action<int, int> appliquerNiveaux)
    {
        // A null settings callback means local mode.
        reglerTable = appliquerReglages; reglerBots = appliquerNiveaux; bool reseau = reglerTable != null;
        transform.Find("GroupMelange").gameObject.SetActive(!reseau);
        transform.Find("GroupMontreScore").gameObject.SetActive(!reseau);
        // Hides both bot-level groups until levels are supplied; does nothing if they were never
        // built.
        AfficherNiveauxBots(null, null);
        // Network mode starts read-only with speed 2 and clockwise, showing the notice that the
        // host chooses before the game.
        if (reseau) { CreerOptionsReseau(); AfficherReglagesTable(false, 2, false, false); }
        else
        {
            if (groupeRotationTable != null) groupeRotationTable.gameObject.SetActive(false);
            if (indicationReseau != null) indicationReseau.gameObject.SetActive(false);
            // Back in local mode, the speed group shows Belote's own speed again.
            AfficherVitesse(Belote.jeu_Speed);
        }
    }
    void CreerOptionsReseau()
    {
        // Built only once; later calls reuse the same controls.
        if (groupeRotationTable != null) return;
        // The sound toggle's label supplies the font and size, so the new controls match it.
        Text modele = Case("GroupSon/Toggle-SonOn").GetComponentInChildren<Text>();
        groupeRotationTable = new GameObject("Sens de rotation de la table", typeof(RectTransform), typeof(ToggleGroup)).GetComponent<RectTransform>();
        groupeRotationTable.SetParent(transform, false); groupeRotationTable.anchorMin = groupeRotationTable.anchorMax = new Vector2(.5f, .5f);
        // Switch-off stays allowed while the boxes are added and clockwise is checked, then is
        // disallowed, so clicking the selected direction cannot clear it.
        groupeRotationTable.sizeDelta = Vector2.zero; ToggleGroup groupe = groupeRotationTable.GetComponent<ToggleGroup>(); groupe.allowSwitchOff = true;
        horaireTable = UI_CaseDoree.Creer(groupeRotationTable, "Sens horaire", new Vector2(-385, 82), 360, modele.font, groupe, modele.fontSize);
        antiHoraireTable = UI_CaseDoree.Creer(groupeRotationTable, "Sens antihoraire", new Vector2(-385, 33), 360, modele.font, groupe, modele.fontSize);
        horaireTable.SetIsOnWithoutNotify(true); groupe.allowSwitchOff = false;
        // Only the box being turned on reports, so one click sends one callback.
        horaireTable.onValueChanged.AddListener(actif => { if (actif) ModifierRotationTable(false); });
        antiHoraireTable.onValueChanged.AddListener(actif => { if (actif) ModifierRotationTable(true); });
        indicationReseau = UI_StyleBelote.Libelle(transform, modele.font, "", modele.fontSize);
        indicationReseau.rectTransform.anchorMin = indicationReseau.rectTransform.anchorMax = new Vector2(.5f,.5f);
        indicationReseau.rectTransform.sizeDelta = new Vector2(780, 70); indicationReseau.rectTransform.anchoredPosition = new Vector2(0, 65);
        indicationReseau.alignment = TextAnchor.MiddleLeft;
        niveauPartenaire = CreerChoixNiveau("Partenaire", -385, modele);
        niveauAdversaires = CreerChoixNiveau("Adversaires", 80, modele);
        for (int i = 0; i < 2; i++)
        {
            // Declared inside the loop, so each listener keeps its own level, 1 or 2.
            int niveau = i + 1;
            // A partner change sends the partner level with 0 for opponents. An opponent change
            // sends the partner level read from the N1 box (1 if checked, else 2) with the chosen
            // opponent level.
            niveauPartenaire[i].onValueChanged.AddListener(coche => { if (coche) reglerBots?.Invoke(niveau, 0); });
            niveauAdversaires[i].onValueChanged.AddListener(coche => { if (coche) reglerBots?.Invoke(niveauPartenaire[0].isOn ? 1 : 2, niveau); });
        }
        AfficherNiveauxBots(null, null);
    }
    /// <summary>
    /// Builds a labelled group of two exclusive boxes at horizontal offset x, with N1 checked, and
    /// returns them as [N1, N2].
    /// </summary>
    Toggle[] CreerChoixNiveau(string nom, float x, Text modele)
    {
        RectTransform racine = new GameObject(nom + " bot", typeof(RectTransform), typeof(ToggleGroup)).GetComponent<RectTransform>();
        racine.SetParent(transform, false);
        racine.anchorMin = racine.anchorMax = new Vector2(.5f, .5f);
        racine.sizeDelta = Vector2.zero; racine.anchoredPosition = new Vector2(x, -18);
        ToggleGroup groupe = racine.GetComponent<ToggleGroup>(); groupe.allowSwitchOff = true;
        Text libelle = UI_StyleBelote.Libelle(racine, modele.font, nom, modele.fontSize);
        libelle.rectTransform.anchorMin = libelle.rectTransform.anchorMax=new Vector2(.5f,.5f);
        libelle.rectTransform.pivot = new Vector2(0, .5f); libelle.rectTransform.anchoredPosition = Vector2.zero;
        libelle.rectTransform.sizeDelta = new Vector2(155,38); libelle.alignment = TextAnchor.MiddleLeft;
        Toggle niv1 = UI_CaseDoree.Creer(racine, "N1", new Vector2(157, 0), 81, modele.font, groupe, modele.fontSize);
        Toggle niv2 = UI_CaseDoree.Creer(racine, "N2", new Vector2(245, 0), 81, modele.font, groupe, modele.fontSize);
        niv1.SetIsOnWithoutNotify(true); groupe.allowSwitchOff = false;
        return new[] { niv1, niv2 };
    }
    internal void AfficherNiveauxBots(int? partenaire, int? adversaires)
    {
        AfficherChoixNiveau(niveauPartenaire, partenaire); AfficherChoixNiveau(niveauAdversaires, adversaires);
    }
    static void AfficherChoixNiveau(Toggle[] cases, int? niveau)
    {
        // Null before CreerOptionsReseau runs, so nothing is shown or hidden.
        if (cases == null) return;
        // The parent is the group built by CreerChoixNiveau. It is shown only when a level is
        // given, and that level must be 1 or 2 to index the array.
        cases[0].transform.parent.gameObject.SetActive(niveau != null);
        if (niveau != null) cases[niveau.Value - 1].SetIsOnWithoutNotify(true);
    }
    void ModifierRotationTable(bool antiHoraire)
    {
        // Sends the cached speed together with the new direction.
        rotationTable = antiHoraire; reglerTable?.Invoke(vitesseTable, antiHoraire);
    }
    internal void AfficherReglagesTable(bool modifiable, int vitesse, bool antiHoraire, bool enPartie)
    {
        // Cached even when the controls do not exist yet, so later Vitesse and rotation callbacks
        // send these values.
        vitesseTable = vitesse; rotationTable = antiHoraire;
        if (groupeRotationTable == null) return;
        groupeRotationTable.gameObject.SetActive(modifiable);
        (antiHoraire ? antiHoraireTable : horaireTable).SetIsOnWithoutNotify(true);
        AfficherVitesse(vitesse, modifiable);
        // Read-only players see text instead of controls. During a game, speed 3 anticlockwise
        // reads "Vitesse 3 · Sens antihoraire"; before the game, the host notice is shown.
        indicationReseau.gameObject.SetActive(!modifiable);
        indicationReseau.text = enPartie ? string.Format("Vitesse {0} · Sens {1}", vitesse, antiHoraire ? "antihoraire" : "horaire") :
            "L’hôte choisit la vitesse et le sens avant le début de la partie.";
    }
    /// <summary>
    /// Out-of-range speeds select the nearest box: 0 checks box 1 and 5 checks box 3.
    /// </summary>
    void AfficherVitesse(int vitesse, bool afficher = true)
    { transform.Find("GroupVitesse").gameObject.SetActive(afficher); for(int i=1;i<=3;i++) Case("GroupVitesse/ToggleVitesse" + i).SetIsOnWithoutNotify(i==Mathf.Clamp(vitesse,1,3)); }
        #region  SetPreference
            public virtual void PanelOptions_ToggleScoreOn()
            {
                // The On box alone decides the value, because the load method hides its Off
                // partner.
                if (!preferencesChargees) return;
                Belote.jeu_MontreScoreFindeMene = Case("GroupMontreScore/Toggle-ScoreOn").isOn;
                Sauver("jeu_MontreScoreFinMene",Belote.jeu_MontreScoreFindeMene?1:0);
            }
            public virtual void PanelOptions_ToggleScoreOff()
            {
                if (!preferencesChargees) return;
                // Acts only when the Off box turns on, then stores false.
                if (!Case("GroupMontreScore/Toggle-ScoreOff").isOn) return;
                Belote.jeu_MontreScoreFindeMene = false;
                Sauver("jeu_MontreScoreFinMene",0);
                return;
            }
            public virtual void PanelOptions_SetOnLoadToggleValueMontreScoreFindeMeneDujeu(bool value)
            {
                Belote.jeu_MontreScoreFindeMene = value;
                // Both boxes leave their group so the On box can be unchecked with nothing else
                // on. Off silently gets the opposite value and is hidden.
                Toggle valeurActive=Case("GroupMontreScore/Toggle-ScoreOn"); valeurActive.group=null;
                valeurActive.SetIsOnWithoutNotify(value);
                Toggle ancienneValeur=Case("GroupMontreScore/Toggle-ScoreOff"); ancienneValeur.group=null;
                ancienneValeur.SetIsOnWithoutNotify(!value);
                ancienneValeur.gameObject.SetActive(false);
            }
            
            public virtual void PanelOptions_ToggleSonOn()
            {
                if (!preferencesChargees) return;
                bool actif = Case("GroupSon/Toggle-SonOn").isOn;
                Belote.jeu_SonDuJeu = actif;
                // Pausing the AudioListener silences game audio while sound is off.
                AudioListener.pause = !actif;
                // This is the same key Start reads for sound.
                Sauver("PanelOptions_SetOnLoadToggleValuejeu_Son",actif?1:0);
            }
    
            public virtual void PanelOptions_ToggleSonOff()
            {
                if (!preferencesChargees) return;
                if (!Case("GroupSon/Toggle-SonOff").isOn) return;
                Belote.jeu_SonDuJeu = false;
                AudioListener.pause = true;
                Sauver("PanelOptions_SetOnLoadToggleValuejeu_Son",0);
            }
    
            public virtual void PanelOptions_SetOnLoadToggleValueSonDujeu(bool value)
            {
                Belote.jeu_SonDuJeu = value;
                AudioListener.pause = !value;
                InitialiserCaseUnique(Case("GroupSon/Toggle-SonOn"),Case("GroupSon/Toggle-SonOff"),value);
            }
            void Vitesse(int value)
            {
                if (!preferencesChargees) return;
                // Each speed box calls this; only the box turning on acts.
                if (!Case("GroupVitesse/ToggleVitesse" + value).isOn) return;
                // In network mode the speed goes to the table callback with the cached direction,
                // and it is neither applied locally nor stored.
                if (reglerTable != null) { vitesseTable = value; reglerTable(vitesseTable, rotationTable); return; }
                // The speed number is used directly as Time.timeScale, so speed 3 runs game time
                // three times faster.
                Belote.jeu_Speed = value; Time.timeScale = value;
                Sauver("jeu_Speed",value);
            }
            public virtual void PanelOptions_ToggleSetSpeed1() { Vitesse(1); }
            public virtual void PanelOptions_ToggleSetSpeed2() { Vitesse(2); }
            public virtual void PanelOptions_ToggleSetSpeed3() { Vitesse(3); }
            public virtual void PanelOptions_SetOnLoadToggleValuejeu_Speed(int value)
            {
                // Stored values outside 1..3 are clamped before being applied and shown; for
                // example, 0 becomes 1.
                value=Mathf.Clamp(value,1,3);
                Belote.jeu_Speed = value;
                Time.timeScale = value;
                for(int i=1;i<=3;i++)
                    Case("GroupVitesse/ToggleVitesse" + i).SetIsOnWithoutNotify(i==value);
            }



            public virtual void PanelOptions_ToggleMelangeChaqueDonneYes()
            {
                if (!preferencesChargees) return;
                // As with score and sound, the Yes box alone carries the value.
                bool actif = Case("GroupMelange/ToggleMelangeChaqueDonneYes").isOn;
                Belote.jeu_MelangeAchaqueDonne = actif;
                Sauver("PanelOptions_SetOnLoadToggleValuejeu_MelangeAchaqueDonne",actif?1:0);
            }
            public virtual void PanelOptions_ToggleMelangeChaqueDonneNo()
            {
                if (!preferencesChargees) return;
                if (!Case("GroupMelange/ToggleMelangeChaqueDonneNo").isOn) return;
                Belote.jeu_MelangeAchaqueDonne = false;
                Sauver("PanelOptions_SetOnLoadToggleValuejeu_MelangeAchaqueDonne",0);
            }
            public virtual void PanelOptions_SetOnLoadToggleValuejeu_MelangeAchaqueDonne(bool value)
            {
                Belote.jeu_MelangeAchaqueDonne = value;
                InitialiserCaseUnique(Case("GroupMelange/ToggleMelangeChaqueDonneYes"),
                    Case("GroupMelange/ToggleMelangeChaqueDonneNo"),value);
            }
            /// <summary>
            /// Detaches both boxes from their group so the remaining one can be unchecked. It sets
            /// the visible box silently, then clears and hides the old partner.
            /// </summary>
            static void InitialiserCaseUnique(Toggle active,Toggle ancienne,bool valeur)
            {
                active.group = null; ancienne.group = null;
                active.SetIsOnWithoutNotify(valeur);
                ancienne.SetIsOnWithoutNotify(false); ancienne.gameObject.SetActive(false);
            }
            #endregion
}
