/*
 * Builds the game's interface in code. A stretched RectTransform child is the base that framed
 * panels, labels, badges and tooltips are layered on. Other helpers size buttons, tabs and texts
 * from a panel scale and compose score strings. Resultat also attaches a fresh instance of this
 * component to a temporary overlay and stores the start time and animated targets in its instance
 * fields. Update then fades, scales and sweeps that overlay for DureeResultat seconds and destroys
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

internal sealed class UI_StyleBelote : MonoBehaviour
{
    internal static readonly Color Or = new Color(.86f, .69f, .38f);
    internal const int TailleTexte = 22;
    /// <summary>
    /// Lifetime of the result overlay in unscaled seconds; Update divides elapsed time by it to get
    /// a 0–1 progress.
    /// </summary>
    internal const float DureeResultat = 1.45f;
    /// <summary>
    /// Size used for wide button sprites; its width plus 30 also sets the step between buttons in
    /// PlacerActions.
    /// </summary>
    private static readonly Vector2 DimensionsBouton = new Vector2(210f, 70f);
    // Part of the panel's rectangle that UI_PositionPrise keeps clear of the turned card.
    internal static readonly Vector2 TailleFenetre = Vector2.one;

    internal static float RetranchementRetournee(bool premierTour) => 1f;

    internal static void Dimensionner(Transform fenetre, float largeur, float hauteur)
    {
        var racine = (RectTransform)fenetre;
        racine.sizeDelta = new(largeur, hauteur);
    }

    /// <summary>
    /// Buttons are spread symmetrically around x = 0. For three names with echelle 1 the step is
    /// 240, giving x = −240, 0 and 240; with echelle 2 the step is 120. A name that Find cannot
    /// resolve yields null and throws on the position assignment.
    /// </summary>
    internal static void PlacerActions(Transform fenetre, float echelle, float hauteur, params string[] noms)
    {
        var largeur = (DimensionsBouton.x + 30f) / echelle;
        for (var i = 0; i < noms.Length; i++)
        {
            var bouton = (RectTransform)fenetre.Find(noms[i]);
            bouton.anchoredPosition = new(
                (i - (noms.Length - 1) * .5f) * largeur,
                hauteur);
        }
    }

    internal static string ScoreManche(int numero, int nous, int eux, int totalNous, int totalEux,
        bool finale = false)
    {
        var score = $"Dernière manche {numero}\nNous {nous}   ·   Eux {eux}\n" +
                    $"Score   Nous {totalNous}   ·   Eux {totalEux}";
        // For a final round the overall outcome line is put above the score lines.
        return finale ? BilanPartie(totalNous, totalEux) + "\n" + score : score;
    }

    /// <summary>
    /// Ties return early, so the comparison below only sees unequal scores. For example, 162
    /// against 100 gives "Victoire de " followed by LibellePoints(62).
    /// </summary>
    internal static string BilanPartie(int nous, int eux)
    {
        if (nous == eux)
            return "Match nul";
        var points = Belote.LibellePoints(Mathf.Abs(nous - eux));
        return nous <= eux ? "Défaite de " + points : "Victoire de " + points;
    }

    /// <summary>
    /// Parenting with worldPositionStays false keeps the new object's local values. Zero offsets
    /// make the rectangle fill exactly the span between the anchors. Equal min and max give a
    /// zero-size rectangle that callers size through sizeDelta.
    /// </summary>
    internal static RectTransform Zone(Transform parent, string nom, Vector2 min, Vector2 max)
    {
        var zone = new GameObject(nom, typeof(RectTransform)).GetComponent<RectTransform>();
        zone.SetParent(parent, false);
        zone.anchorMin = min;
        zone.anchorMax = max;
        zone.offsetMin = zone.offsetMax = Vector2.zero;
        return zone;
    }

    /// <summary>
    /// The outer image is the border. The child inset by 2 units on each side is the dark
    /// background named "Fond vert", and PlacerTextesDeJeu finds it by that name. Both images
    /// ignore raycasts, so the frame never intercepts clicks.
    /// </summary>
    internal static RectTransform Cadre(Transform parent, string nom, Vector2 min, Vector2 max)
    {
        var cadre = Zone(parent, nom, min, max);

        var contour = cadre.gameObject.AddComponent<Image>();
        contour.color = new Color(.65f, .48f, .24f, .94f);
        contour.raycastTarget = false;

        var fond = Zone(cadre, "Fond vert", Vector2.zero, Vector2.one);
        fond.offsetMin = new(2f, 2f);
        fond.offsetMax = new(-2f, -2f);
        var image = fond.gameObject.AddComponent<Image>();
        image.color = new(.035f, .105f, .077f, .94f);
        image.raycastTarget = false;
        return cadre;
    }

    /// <summary>
    /// The text is padded 10 by 5 units inside its parent. Best fit shrinks it from taille down to
    /// 12. Rich text is off, so the content is shown literally.
    /// </summary>
    internal static Text Libelle(Transform parent, Font police, string contenu, int taille)
    {
        var zone = Zone(parent, "Texte", Vector2.zero, Vector2.one);
        zone.offsetMin = new(10f, 5f);
        zone.offsetMax = new(-10f, -5f);
        var texte = zone.gameObject.AddComponent<Text>();
        texte.font = police;
        texte.fontSize = taille;
        texte.text = contenu;
        texte.alignment = TextAnchor.MiddleCenter;
        texte.color = Color.white;
        texte.raycastTarget = false;
        texte.supportRichText = false;
        texte.resizeTextForBestFit = true;
        texte.resizeTextMinSize = 12;
        texte.resizeTextMaxSize = taille;
        return texte;
    }

    /// <summary>
    /// Falls back to a plain Cadre when the New Game panel or its sprite is missing. RawImage is
    /// used because it accepts a uvRect. The rect crops the sprite's area in the texture: 2.3% off
    /// the left, 12.5% off the bottom, keeping 95.6% of the width and 76.4% of the height.
    /// </summary>
    internal static RectTransform CadreRetro(Transform parent, string nom, Vector2 min, Vector2 max,
        float opacite = 1f)
    {
        var modele = UI_Interface.PanelNewGame?.GetComponent<Image>();
        if (modele == null || modele.sprite == null)
            return Cadre(parent, nom, min, max);
        var zone = Zone(parent, nom, min, max);

        var image = zone.gameObject.AddComponent<RawImage>();
        var sprite = modele.sprite;
        var source = sprite.textureRect;
        image.texture = sprite.texture;
        image.color = new(1f, 1f, 1f, opacite);
        image.uvRect = new(
            (source.x + source.width * .023f) / image.texture.width,
            (source.y + source.height * .125f) / image.texture.height,
            source.width * .956f / image.texture.width,
            source.height * .764f / image.texture.height);
        image.raycastTarget = false;
        return zone;
    }

    /// <summary>
    /// Lays out a masked content area: information text in the top 70%, message in the bottom 29%.
    /// A square trump badge sits in the top-right corner. The returned icon stays hidden until
    /// AfficherAtout shows it.
    /// </summary>
    internal static Image PlacerTextesDeJeu(RectTransform cadre, Text informations, Text message)
    {
        var contenu = Zone(cadre, "Contenu", new(.075f, .11f), new(.935f, .89f));
        contenu.gameObject.AddComponent<RectMask2D>();
        PlacerTexte(informations, contenu, new(0f, .3f), Vector2.one, Color.white, TailleTexte);
        PlacerTexte(message, contenu, Vector2.zero, new(1f, .29f), new(1f, .84f, .2f), TailleTexte);

        var atout = Zone(contenu, "Atout en cours", new(.805f, .57f), new(1f, 1f));
        var insigne = Cadre(atout, "Insigne", Vector2.zero, Vector2.one);
        var carre = insigne.gameObject.AddComponent<AspectRatioFitter>();
        carre.aspectMode = AspectRatioFitter.AspectMode.FitInParent;
        carre.aspectRatio = 1f;
        insigne.Find("Fond vert").GetComponent<Image>().color = new(1f, .94f, .78f);

        var enseigne = Zone(insigne, "Enseigne", new(.19f, .16f), new(.81f, .84f));
        var icone = enseigne.gameObject.AddComponent<Image>();
        icone.preserveAspect = true;
        icone.raycastTarget = false;
        atout.gameObject.SetActive(false);
        return icone;
    }

    /// <summary>
    /// The icon sits on "Enseigne", so parent.parent is the "Atout en cours" zone that gets
    /// toggled. A null choix or a missing sprite hides the badge. When the badge is shown, the
    /// text's right edge moves to 0.79, just left of the badge at 0.805.
    /// </summary>
    internal static void AfficherAtout(Image icone, Text texte, UI_PanelPrends2 choix, int couleur)
    {
        if (icone == null)
            return;
        var sprite = choix != null ? choix.Enseigne(couleur) : null;
        var visible = sprite != null;
        var contenant = icone.transform.parent.parent.gameObject;
        // Nothing changes when the sprite and visibility already match, so repeated calls leave
        // the layout alone.
        if (icone.sprite == sprite && contenant.activeSelf == visible)
            return;

        icone.sprite = sprite;
        contenant.SetActive(visible);
        texte.rectTransform.anchorMax = new(visible ? .79f : 1f, 1f);
    }

    /// <summary>
    /// Reparents an existing Text. SetParent with false keeps the old local scale and rotation, so
    /// they are reset explicitly.
    /// </summary>
    private static void PlacerTexte(Text texte, RectTransform contenu, Vector2 min, Vector2 max,
        Color couleur, int taille)
    {
        var zone = texte.rectTransform;
        zone.SetParent(contenu, false);
        zone.localScale = Vector3.one;
        zone.localRotation = Quaternion.identity;
        zone.anchorMin = min;
        zone.anchorMax = max;
        zone.offsetMin = zone.offsetMax = Vector2.zero;
        texte.alignment = TextAnchor.UpperLeft;
        texte.fontStyle = FontStyle.Normal;
        texte.fontSize = taille;
        texte.resizeTextForBestFit = true;
        texte.resizeTextMinSize = 11;
        texte.resizeTextMaxSize = taille;
        texte.horizontalOverflow = HorizontalWrapMode.Wrap;
        texte.verticalOverflow = VerticalWrapMode.Truncate;
        texte.color = couleur;
        texte.raycastTarget = false;
    }

    /// <summary>
    /// Only buttons whose target graphic is an Image with a sprite are resized. An enabled
    /// AspectRatioFitter would override the new size, so it is turned off.
    /// </summary>
    internal static void TailleBouton(Button bouton, float echelle = 1f)
    {
        var zone = (RectTransform)bouton.transform;
        if (bouton.targetGraphic is not Image image || image.sprite == null)
            return;
        if (zone.TryGetComponent(out AspectRatioFitter rapport))
            rapport.enabled = false;

        // Both anchors collapse to the centre of the old anchor span. Restoring the saved
        // anchoredPosition makes that value measured from this single point.
        var centre = (zone.anchorMin + zone.anchorMax) * .5f;
        var position = zone.anchoredPosition;
        zone.anchorMin = zone.anchorMax = centre;
        zone.anchoredPosition = position;
        // Sprites wider than 1.7:1 get the 210×70 size, others 78×70, both divided by echelle. For
        // example, a 340×160 sprite with echelle 1.4 becomes 150×50.
        var rapportImage = image.sprite.rect.width / image.sprite.rect.height;
        zone.sizeDelta = (rapportImage > 1.7f ? DimensionsBouton : new(78f, 70f)) / echelle;
        image.type = Image.Type.Simple;
        image.preserveAspect = true;
    }

    /// <summary>
    /// Inactive children are included. Only buttons whose names start with "Button-" are resized,
    /// but every text gets a fixed size: echelle 1.25 gives 22 / 1.25 = 17.6, rounded to 18.
    /// </summary>
    internal static void NormaliserFenetre(Transform panneau, float echelle)
    {
        foreach (var bouton in panneau.GetComponentsInChildren<Button>(true))
        {
            if (bouton.name.StartsWith("Button-"))
                TailleBouton(bouton, echelle);
        }

        foreach (var texte in panneau.GetComponentsInChildren<Text>(true))
        {
            texte.fontSize = Mathf.RoundToInt(TailleTexte / echelle);
            texte.resizeTextForBestFit = false;
        }
    }

    /// <summary>
    /// The medal is created only when it should be visible and does not exist yet; later calls just
    /// toggle it. It is anchored to the parent's right middle, 17 units in. With reserverPlace, the
    /// sibling "Texte" gives up 23 units on its right while the medal shows and gets them back
    /// otherwise.
    /// </summary>
    internal static void Medaille(Transform parent, bool visible, Font police, bool reserverPlace = true)
    {
        var medaille = parent.Find("Médaille de licence");
        if (medaille == null && visible)
        {
            var insigne = Zone(parent, "Médaille de licence", new(1f, .5f), new(1f, .5f));
            insigne.sizeDelta = new(26f, 26f);
            insigne.anchoredPosition = new(-17f, 0f);
            var support = insigne.gameObject.AddComponent<Image>();
            support.sprite = Resources.Load<Sprite>("UI/CasesDorees/Base");
            support.color = new(1f, .81f, .39f);

            var etoile = Zone(insigne, "Insigne", new(.27f, .27f), new(.73f, .73f));
            etoile.localRotation = Quaternion.Euler(0f, 0f, 45f);
            var marque = etoile.gameObject.AddComponent<Image>();
            marque.color = new(1f, .85f, .45f);
            marque.raycastTarget = false;

            insigne.gameObject.AddComponent<UI_IndiceLicence>().Initialiser(police);
            medaille = insigne;
        }
        if (medaille != null)
            medaille.gameObject.SetActive(visible);

        if (!reserverPlace)
            return;

        var texte = parent.Find("Texte") as RectTransform;
        if (texte != null)
            texte.offsetMax = new(visible ? -23f : 0f, texte.offsetMax.y);
    }

    /// <summary>
    /// Loaded on first use by Onglet. A failed load leaves the field null, so the load is tried
    /// again on the next call.
    /// </summary>
    private static Sprite ongletActif;
    private static Sprite ongletInactif;

    /// <summary>
    /// The cast throws if the button's target graphic is not an Image. The font scale comes from
    /// the nearest New Game or Score panel, else 1. It is floored at 0.8, so a scale of 0.5 gives
    /// 22 / 0.8 = 27.5, rounded to 28.
    /// </summary>
    internal static void Onglet(Button bouton, bool actif)
    {
        ongletActif ??= Resources.Load<Sprite>("UI/Onglets/Actif");
        ongletInactif ??= Resources.Load<Sprite>("UI/Onglets/Inactif");

        var image = (Image)bouton.targetGraphic;
        image.sprite = actif ? ongletActif : ongletInactif;
        image.type = Image.Type.Sliced;
        image.color = Color.white;
        var couleurs = bouton.colors;
        couleurs.normalColor = couleurs.disabledColor = Color.white;
        couleurs.highlightedColor = new(1.2f, 1.13f, 1.05f);
        couleurs.pressedColor = new(.84f, .76f, .59f);
        couleurs.colorMultiplier = 1f;
        bouton.colors = couleurs;

        var texte = bouton.GetComponentInChildren<Text>(true);
        texte.color = actif ? new(1f, .88f, .59f) : new(.87f, .8f, .66f);
        var echelle = bouton.GetComponentInParent<UI_PanelNewGame>()?.OriginalScale.x
            ?? bouton.GetComponentInParent<UI_PanelScore>()?.OriginalScale.x ?? 1f;
        texte.fontSize = Mathf.RoundToInt(TailleTexte / Mathf.Max(.8f, echelle));
        texte.resizeTextForBestFit = false;
    }

    /// <summary>
    /// A positive comparaison means victory, a negative one defeat, and zero a draw.
    /// </summary>
    internal static void Resultat(UI_Interface ui, int comparaison)
    {
        var ancien = ui.transform.Find("AnnonceResultat");
        if (ancien != null)
        {
            // Destroy takes effect only at the end of the frame, so the old overlay is deactivated
            // first to stop it drawing alongside the new one.
            ancien.gameObject.SetActive(false);
            Destroy(ancien.gameObject);
        }
        var annonce = Zone(ui.transform, "AnnonceResultat", Vector2.zero, Vector2.one);
        // This new instance's Update runs the animation. The four fields below are set only here,
        // and Update relies on them.
        var effet = annonce.gameObject.AddComponent<UI_StyleBelote>();
        // Unscaled time keeps the animation running even when Time.timeScale is 0.
        effet.debut = Time.unscaledTime;
        effet.opacite = annonce.gameObject.AddComponent<CanvasGroup>();
        // With alpha 0 the overlay stays invisible until the first Update. Disabling raycast
        // blocking lets clicks pass through it.
        effet.opacite.alpha = 0f;
        effet.opacite.blocksRaycasts = false;

        effet.cartouche = CadreRetro(annonce, "Résultat", new(.32f, .40f), new(.68f, .60f));
        var couleur = comparaison > 0
            ? new Color(1f, .83f, .45f)
            : comparaison < 0 ? new Color(.90f, .89f, .85f) : Or;

        var titreZone = Zone(effet.cartouche, "Titre", new(.06f, .25f), new(.94f, .81f));
        var titre = Libelle(titreZone, ui.TextInfo.font,
            comparaison > 0 ? "VICTOIRE" : comparaison < 0 ? "DÉFAITE" : "MATCH NUL", 49);
        titre.color = couleur;

        var ligne = Zone(effet.cartouche, "Ligne", new(.16f, .21f), new(.84f, .24f));
        var trait = ligne.gameObject.AddComponent<Image>();
        trait.color = new(couleur.r, couleur.g, couleur.b, .38f);
        trait.raycastTarget = false;
        // A highlight covering 18% of the line's width, which Update slides from left to right.
        effet.reflet = Zone(ligne, "Reflet", new(0f, 0f), new(.18f, 1f));
        var lueur = effet.reflet.gameObject.AddComponent<Image>();
        lueur.color = couleur;
        lueur.raycastTarget = false;
    }

    private float debut;
    private CanvasGroup opacite;
    private RectTransform cartouche;
    private RectTransform reflet;

    /// <summary>
    /// The overlay fades in over the first 16% of its life and out over the last 20%. Its scale
    /// eases from 0.86 to 1 with a cubic ease-out over the first third. For example, at progress
    /// 0.069 the alpha is 0.43 and the scale about 0.93. The highlight's left edge moves from 0 to
    /// 0.82 along a smoothstep, so its right edge ends at 1.
    /// </summary>
    private void Update()
    {
        var avance = (Time.unscaledTime - debut) / DureeResultat;
        if (avance >= 1f)
        {
            Destroy(gameObject);
            return;
        }

        opacite.alpha = Mathf.Min(Mathf.Clamp01(avance / .16f), Mathf.Clamp01((1f - avance) / .2f));
        var entree = 1f - Mathf.Pow(1f - Mathf.Clamp01(avance / .33f), 3f);
        var echelle = Mathf.Lerp(.86f, 1f, entree);
        cartouche.localScale = new(echelle, echelle, 1f);

        var position = Mathf.Lerp(0f, .82f, Mathf.SmoothStep(0f, 1f, avance));
        reflet.anchorMin = new(position, 0f);
        reflet.anchorMax = new(position + .18f, 1f);
    }
}
