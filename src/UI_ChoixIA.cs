/*
 * Builds and refreshes, inside the new-game panel, one row per player with an exclusive N1/N2
 * choice of AI level, and writes each pick into the matching field of the Game_Principale found on
 * the SceneJeu object. Creer builds the rows once, copying the sprites and font of the panel's
 * Normal toggle, and hooks each toggle to store its level. It then calls Actualiser, which can be
 * called again later to redraw the checks from the game's fields. Image and Texte are layout
 * helpers, and Lire maps a player number to its field.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// Ajoute dans le panneau de début de partie un choix indépendant N1/N2 pour chaque joueur.
public static class UI_ChoixIA
    {
    /// Actualise l’état visuel selon le jeu (scores en ligne réclament J2 et J4).
    public static void Actualiser(Transform panneau)
        {
        // Both public methods return without doing anything when the SceneJeu object or its
        // Game_Principale is absent.
        GameObject sceneJeu = GameObject.Find("SceneJeu");
        if (sceneJeu == null) return;
        Game_Principale jeu = sceneJeu.GetComponent<Game_Principale>();
        if (jeu == null) return;

        UI_PanelNewGame nouveauJeu = panneau.GetComponent<UI_PanelNewGame>();
        // A missing UI_PanelNewGame counts as online scores not selected, which leaves every row
        // free.
        bool scoresEnLigne = nouveauJeu != null && nouveauJeu.ScoresEnLigneSelectionnes;
        for (int j = 1; j <= 4; j++)
            {
            Transform ligne = panneau.Find("ChoixIA-J" + j);
            if (ligne == null) continue;

            // With online scores, players 2 and 4 are shown locked on N2: for j = 2, n1 goes off,
            // n2 goes on, and both become non-interactive.
            bool bloque = scoresEnLigne && (j == 2 || j == 4);
            Toggle n1 = ligne.Find("Toggle-N1").GetComponent<Toggle>();
            Toggle n2 = ligne.Find("Toggle-N2").GetComponent<Toggle>();

            // SetIsOnWithoutNotify keeps the listeners silent, so this only redraws. A locked row
            // therefore does not overwrite the level stored in the game, and that level shows
            // again once the lock lifts.
            n1.SetIsOnWithoutNotify(!bloque && Lire(jeu, j) == NiveauIA.Niveau1);
            n2.SetIsOnWithoutNotify(bloque || Lire(jeu, j) == NiveauIA.Niveau2);
            n1.interactable = n2.interactable = !bloque;
            }
        }

    /// Crée la rangée N1/N2 sous la case Normal.
    public static void Creer(Transform panneau)
        {
        Transform toggleNormal = panneau.Find("GroupPartie/Toggle-Normal");
        GameObject sceneJeu = GameObject.Find("SceneJeu");
        // When a ChoixIA-J1 row already exists, a second call returns early instead of stacking
        // duplicate rows.
        if (toggleNormal == null || sceneJeu == null || panneau.Find("ChoixIA-J1") != null) return;

        Game_Principale jeu = sceneJeu.GetComponent<Game_Principale>();
        if (jeu == null) return;
        Text modele = toggleNormal.GetComponentInChildren<Text>();
        Toggle modeleToggle = toggleNormal.GetComponent<Toggle>();
        Image modeleFond = modeleToggle.targetGraphic as Image;
        Image modeleCoche = modeleToggle.graphic as Image;

        for (int j = 1; j <= 4; j++)
            {
            // The copy is needed because a C# for loop shares one variable across iterations.
            // Without it, every listener would read j after the loop (5) and write iaJoueur4 under
            // the key IA_Joueur5.
            int joueur = j;
            GameObject ligneObjet = new GameObject("ChoixIA-J" + j, typeof(RectTransform), typeof(ToggleGroup));
            ligneObjet.transform.SetParent(panneau, false);
            RectTransform ligne = ligneObjet.GetComponent<RectTransform>();
            ligne.pivot = new Vector2(0.5f, 0.5f);
            ligne.anchorMin = ligne.anchorMax = new Vector2(0.5f, 0.5f);
            ligne.sizeDelta = new Vector2(300f, 34f);
            // Rows are 34 high and stacked 36 apart from y = 22, so J1 to J4 sit at 22, -14, -50
            // and -86 with a 2-unit gap between them.
            ligne.anchoredPosition = new Vector2(-265f, 22f - (j - 1) * 36f);
            ToggleGroup groupe = ligneObjet.GetComponent<ToggleGroup>();
            // Because switching off is disallowed, clicking the checked level cannot leave a row
            // with no level.
            groupe.allowSwitchOff = false;
            // The captions read "J1 (auto)" and "J3 partenaire", and "J2 adversaire" or "J4
            // adversaire" for the other two.
            Texte(ligneObjet.transform, "Joueur", joueur == 3 ? "J3 partenaire" : (joueur == 1 ? "J1 (auto)" : "J" + joueur + " adversaire"), 0f, 160f, modele);
            for (int niveauIndex = 1; niveauIndex <= 2; niveauIndex++)
                {
                // Casting 1 and 2 relies on NiveauIA values matching these indices, the same
                // values Actualiser compares against Niveau1 and Niveau2.
                NiveauIA niveau = (NiveauIA)niveauIndex;
                GameObject toggleObjet = new GameObject("Toggle-N" + niveauIndex, typeof(RectTransform), typeof(Toggle));
                toggleObjet.transform.SetParent(ligneObjet.transform, false);
                RectTransform rect = toggleObjet.GetComponent<RectTransform>();
                rect.pivot = new Vector2(0f, 0.5f);
                rect.anchorMin = rect.anchorMax = new Vector2(0f, 0.5f);
                // Positions are measured from the row's left edge: the caption spans 0 to 160, N1
                // starts at 166 and N2 at 234, each 66 wide, so N2 ends at 300, the row width.
                rect.anchoredPosition = new Vector2(niveauIndex == 1 ? 166f : 234f, 0f);
                rect.sizeDelta = new Vector2(66f, 32f);

                Image fond = Image(toggleObjet.transform, "Background", modeleFond == null ? null : modeleFond.sprite, 24f);
                fond.rectTransform.pivot = new Vector2(0f, 0.5f);
                fond.rectTransform.anchorMin = fond.rectTransform.anchorMax = new Vector2(0f, 0.5f);
                // The 16-unit check sits centred in the 24-unit box because its default anchors
                // stay at the middle.
                Image coche = Image(fond.transform, "Checkmark", modeleCoche == null ? null : modeleCoche.sprite, 16f);
                coche.color = new Color(0.2f, 0.2f, 0.2f, 1f);
                coche.raycastTarget = false;
                Texte(toggleObjet.transform, "Label", "N" + niveauIndex, 28f, 38f, modele);

                Toggle toggle = toggleObjet.GetComponent<Toggle>();
                toggle.targetGraphic = fond;
                toggle.graphic = coche;
                toggle.group = groupe;
                toggle.SetIsOnWithoutNotify(Lire(jeu, joueur) == niveau);
                toggle.onValueChanged.AddListener((bool choisi) =>
                    {
                    // When the group moves the check, the toggle being turned off also fires with
                    // false. Returning then means only the newly chosen level writes.
                    if (!choisi) return;
                    if (joueur == 1) jeu.iaJoueur1 = niveau;
                    else if (joueur == 2) jeu.iaJoueur2 = niveau;
                    else if (joueur == 3) jeu.iaJoueur3 = niveau;
                    else jeu.iaJoueur4 = niveau;
                    // The level is also stored as an int under IA_Joueur plus the player number,
                    // and then PreferencesJeu.Sauver is called.
                    PlayerPrefs.SetInt("IA_Joueur" + joueur, (int)niveau);
                    PreferencesJeu.Sauver();
                    });
                UI_CaseDoree.Habiller(toggle);
                }
            }
        // This final call applies the online-scores lock to the freshly built rows.
        Actualiser(panneau);
        }

    /// Copie le rendu de la case native « Normal ».
    private static Image Image(Transform parent, string nom, Sprite sprite, float taille)
        {
        GameObject objet = new GameObject(nom, typeof(RectTransform), typeof(Image));
        objet.transform.SetParent(parent, false);
        Image image = objet.GetComponent<Image>();
        image.sprite = sprite;
        image.preserveAspect = true;
        image.rectTransform.sizeDelta = new Vector2(taille, taille);
        return image;
        }

    private static void Texte(Transform parent, string nom, string contenu, float x, float largeur, Text modele)
        {
        GameObject objet = new GameObject(nom, typeof(RectTransform), typeof(Text));
        objet.transform.SetParent(parent, false);
        Text texte = objet.GetComponent<Text>();
        texte.font = modele.font;
        texte.fontSize = 20;
        texte.color = Color.white;
        texte.alignment = TextAnchor.MiddleLeft;
        // Only texts named Label catch raycasts, so clicking N1 or N2 reaches the parent toggle
        // while the player caption stays inert.
        texte.raycastTarget = nom == "Label";
        texte.text = contenu;
        texte.rectTransform.pivot = new Vector2(0f, 0.5f);
        texte.rectTransform.anchorMin = texte.rectTransform.anchorMax = new Vector2(0f, 0.5f);
        texte.rectTransform.anchoredPosition = new Vector2(x, 0f);
        texte.rectTransform.sizeDelta = new Vector2(largeur, 32f);
        }

    private static NiveauIA Lire(Game_Principale jeu, int j)
        {
        // Any number other than 1, 2 or 3 falls through to player 4's field.
        return j == 1 ? jeu.iaJoueur1 : (j == 2 ? jeu.iaJoueur2 : (j == 3 ? jeu.iaJoueur3 : jeu.iaJoueur4));
        }
    }
