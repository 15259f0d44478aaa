/*
 * Builds once, and redraws on demand, a row of mutually exclusive check boxes for choosing the
 * card deck, reusing the sprites and font of the panel's Toggle-SonOn. Each box stands for the
 * TypeJeuCartes value of its index. Checking a box calls JeuCartes.Selectionner, while Actualiser
 * re-checks the box matching JeuCartes.Choix without firing listeners. Rect and Texte place every
 * child, picking its anchors from its name and parent.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sélecteur groupé des trois décors de jeu de cartes.
/// Il reprend le rendu natif des cases à cocher mais garantit qu’une seule est active.
/// </summary>
public static class UI_ChoixJeuCartes
    {
    public static void Creer(Transform panneau)
        {
        // If the row already exists, repeated calls add nothing.
        if (panneau.Find("ChoixJeuCartes") != null) return;
        Toggle modele = panneau.Find("GroupSon/Toggle-SonOn").GetComponent<Toggle>();
        Text texte = modele.GetComponentInChildren<Text>();
        RectTransform ligne = Rect(panneau, "ChoixJeuCartes", 0f, -95f, 840f, 42f, new Vector2(0.5f, 0.5f));
        ToggleGroup groupe = ligne.gameObject.AddComponent<ToggleGroup>();
        // Switching off stays allowed while the boxes are added and set. It is disabled after the
        // loop, so clicking the checked box cannot clear the choice.
        groupe.allowSwitchOff = true;

        Texte(ligne, "Titre", "Jeu de cartes", -390f, 175f, texte);
        string[] noms = {"Toggle-Origine", "Toggle-Alternatif", "Toggle-Vintage"};
        string[] labels = {"Cartes d’origine", "Petites", "Rétro vintage"};
        float[] x = {-210f, 30f, 220f};
        float[] largeur = {225f, 175f, 185f};
        // Without small cards, the Alternatif box is skipped and Vintage moves from x = 220 to 55,
        // next to Origine, which spans -210 to 15.
        if (!JeuCartes.PetitesDisponibles) x[2] = 55f;
        for (int i = 0; i < 3; i++)
            {
            TypeJeuCartes choix = (TypeJeuCartes)i;
            if (choix == TypeJeuCartes.Alternatif && !JeuCartes.PetitesDisponibles) continue;
            RectTransform objet = Rect(ligne, noms[i], x[i], 0f, largeur[i], 36f, new Vector2(0f, 0.5f));
            Toggle toggle = objet.gameObject.AddComponent<Toggle>();

            GameObject fondObjet = Rect(objet, "Background", 0f, 0f, 24f, 24f, new Vector2(0f, 0.5f)).gameObject;
            Image fond = fondObjet.AddComponent<Image>();
            fond.sprite = (modele.targetGraphic as Image).sprite;
            fond.raycastTarget = true;
            fond.preserveAspect = true;

            GameObject checkObjet = Rect(fond.transform, "Checkmark", 0f, 0f, 24f, 24f, new Vector2(0.5f, 0.5f)).gameObject;
            Image coche = checkObjet.AddComponent<Image>();
            coche.sprite = (modele.graphic as Image).sprite;
            coche.raycastTarget = false;

            // The label starts 32 in, past the 24-wide box, and fills the rest of the width: 225 -
            // 32 = 193 for Origine.
            Texte(objet, "Label", labels[i], 32f, largeur[i] - 32f, texte);

            toggle.targetGraphic = fond;
            toggle.graphic = coche;
            // Each box starts off before joining the group, and then only the one equal to
            // JeuCartes.Choix is checked.
            toggle.SetIsOnWithoutNotify(false);
            toggle.group = groupe;
            toggle.SetIsOnWithoutNotify(JeuCartes.Choix == choix);
            toggle.onValueChanged.AddListener((bool choisi) => { if (choisi) JeuCartes.Selectionner(choix); });
            UI_CaseDoree.Habiller(toggle);
            }
        groupe.allowSwitchOff = false;
        }

    public static void Actualiser(Transform panneau)
        {
        Transform ligne = panneau.Find("ChoixJeuCartes");
        if (ligne == null) return;
        string[] noms = {"Toggle-Origine", "Toggle-Alternatif", "Toggle-Vintage"};
        for (int i = 0; i < noms.Length; i++)
            {
            Transform objet = ligne.Find(noms[i]);
            // Index i stands for TypeJeuCartes value i, as in Creer. The null-conditional skips a
            // missing box, such as Alternatif when it was never built.
            objet?.GetComponent<Toggle>().SetIsOnWithoutNotify((int)JeuCartes.Choix == i);
            }
        }

    private static RectTransform Rect(Transform parent, string nom, float x, float y, float w, float h, Vector2 pivot)
        {
        GameObject objet = new GameObject(nom, typeof(RectTransform));
        objet.transform.SetParent(parent, false);
        RectTransform rect = objet.GetComponent<RectTransform>();
        rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 0.5f);
        rect.pivot = pivot;
        // Direct children of the row are centred on it. Elsewhere, Label and Background hang from
        // their parent's left middle, and any other name, such as Checkmark, keeps the centre.
        if (parent.name == "ChoixJeuCartes")
            rect.anchorMin = rect.anchorMax = new Vector2(0.5f, 0.5f);
        else if (nom == "Label" || nom == "Background")
            rect.anchorMin = rect.anchorMax = new Vector2(0f, 0.5f);
        rect.anchoredPosition = new Vector2(x, y);
        rect.sizeDelta = new Vector2(w, h);
        return rect;
        }

    private static void Texte(Transform parent, string nom, string valeur, float x, float largeur, Text modele)
        {
        Text texte = Rect(parent, nom, x, 0f, largeur, 36f, new Vector2(0f, 0.5f)).gameObject.AddComponent<Text>();
        texte.font = modele.font;
        texte.fontSize = 20;
        texte.color = Color.white;
        texte.alignment = TextAnchor.MiddleLeft;
        texte.text = valeur;
        // Only Label texts catch raycasts, so clicking a box's text toggles it while the title
        // stays inert.
        texte.raycastTarget = nom == "Label";
        }
    }
