/*
 * Shows the first-round bidding window, which asks whether to take the turned-up card, and keeps
 * it next to that card while it is open. Start builds the layout once and leaves the window
 * closed. ShowPanel records the card's renderer and opens the window, LateUpdate re-places it
 * every frame while visible, and HidePanel closes it. The Oui and Non handlers only set the Prends
 * and PrendsPas flags, and Start is the only code here that clears them. UI_PositionPrise does the
 * placing for both bidding windows by projecting the card into canvas space and moving or
 * shrinking the window away from it.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class UI_PanelPrends1 : MonoBehaviour {
    public bool Prends;
    public bool PrendsPas;
    GameObject PanelPrends;
    Renderer retournee;

    public bool visible;
    public Vector3 OriginalScale;

    // Start is called before the first frame update
    public virtual void Start() {
        Prends = false;
        PrendsPas = false;
        PanelPrends = transform.gameObject;
        // This scale is read before any resizing and serves as the full-size reference for
        // placement and for the opening animation.
        OriginalScale = PanelPrends.transform.localScale;
        UI_StyleBelote.Dimensionner(transform, 840f, 440f);
        RectTransform rect = (RectTransform)transform;
        // Vector2.right is (1,0), so both anchors sit on the canvas's bottom-right corner, and
        // Placer depends on that when it converts positions.
        rect.anchorMin = rect.anchorMax = Vector2.right;
        Text texte = transform.Find("TextPrends").GetComponent<Text>();
        texte.text = "Prenez-vous la carte retournée ?";
        texte.rectTransform.anchoredPosition = new Vector2(0, 83);
        texte.rectTransform.sizeDelta = new Vector2(750, 64);
        UI_StyleBelote.PlacerActions(transform, OriginalScale.x, -65, "Button-Oui", "Button-Non");
        UI_StyleBelote.NormaliserFenetre(transform, OriginalScale.x);
        // The window starts closed and visible is false to match, so the first ShowPanel plays the
        // opening animation.
        UI_FenetreAnimee.InitialiserFermee(PanelPrends);
        visible = false;
    }

    // LateUpdate pour être appelé après le calcul de l'échelle
    void LateUpdate() {
        // The window is re-placed every frame so it follows the card's projection and the canvas
        // rect.
        if (visible) {
            UI_PositionPrise.Placer((RectTransform)transform, OriginalScale.x, retournee, true);
        }
    }

    public virtual void ButtonModalClickOUI() {
        Prends = true;
        Debug.Log("J1 prends avec le bouton");
    }

    public virtual void ButtonModalClickNON() {
        PrendsPas = true;
        Debug.Log("J1 prends pas avec le bouton");
    }

    public virtual void HidePanel() {
        if (visible) UI_FenetreAnimee.Fermer(PanelPrends);
        visible = false;
    }

    public virtual void ShowPanel() {
        ShowPanel(UI_PositionPrise.RetourneeSolo());
    }

    internal void ShowPanel(Renderer carte) {
        retournee = carte;
        UI_PositionPrise.Placer((RectTransform)transform, OriginalScale.x, retournee, true);
        // The visible guard stops a repeated ShowPanel from replaying the opening, so it only
        // re-targets and re-places the window.
        if (!visible) UI_FenetreAnimee.Ouvrir(PanelPrends, OriginalScale);
        visible = true;
    }

}

static class UI_PositionPrise {
    internal static Renderer RetourneeSolo() {
        // Only codes 1 to 32 name a card. Any other code, or a missing Game_Principale or card
        // object, returns null, which means no card avoidance.
        int code = Belote.jeu_CarteProposee;
        if (code < 1 || code > 32) return null;
        Game_Principale jeu = Object.FindAnyObjectByType<Game_Principale>();
        return jeu?.GameGetCarteobject(code)?.GetComponent<Renderer>();
    }

    internal static void Placer(RectTransform fenetre, float echelle, Renderer carte, bool premierTour) {
        RectTransform canvas = (RectTransform)fenetre.parent;
        Rect limites = canvas.rect;
        Camera camera = Camera.main;
        // An empty Rect has width 0, and every later check treats that as no card to avoid.
        Rect zoneCarte = (carte == null || camera == null) ? new Rect() : CarteDansCanvas(canvas, camera, carte.bounds);
        Vector2 demi = Vector2.Scale(fenetre.rect.size, UI_StyleBelote.TailleFenetre) * 0.5f *
            UI_StyleBelote.RetranchementRetournee(premierTour);

        // Cote jeu libre (droite), reference Unity conservee : origine au centre,
        // y vers le haut, en unites de canvas.
        float reduction = echelle;
        Vector2 position = PlacerDansEspace(limites, zoneCarte, demi * reduction, 10f, premierTour);
        // The window shrinks 5% per try while it still covers the card, and stops once the scale
        // is no longer above 67% of echelle. With echelle 1 the steps are 0.95, 0.9025 and so on,
        // and the eighth step gives about 0.663, the smallest possible.
        while (zoneCarte.width > 0 && new Rect(position - demi * reduction, demi * (2 * reduction)).Overlaps(zoneCarte)
                && reduction > echelle * 0.67f) {
            reduction *= 0.95f;
            position = PlacerDansEspace(limites, zoneCarte, demi * reduction, 10f, premierTour);
        }
        // Placement is computed from the canvas centre, and subtracting the bottom-right corner
        // (xMax, yMin) turns it into an offset from the anchor set in Start.
        fenetre.anchoredPosition = position - new Vector2(limites.xMax, limites.yMin);
        // The animation controls the scale while it runs, and a zero scale is never overwritten.
        if (!UI_FenetreAnimee.EnCours(fenetre.gameObject) && fenetre.localScale != Vector3.zero) {
            fenetre.localScale = new Vector3(reduction, reduction, 1f);
        }
    }

    /// <summary>
    /// The default spot is against the right edge inside marge. In the first round it sits 14 units
    /// above the bottom, and in the second round at the centre minus 22, clamped inside the
    /// margins. On overlap it tries below the card, then above, then to the left, and keeps the
    /// default spot if none of these fits.
    /// </summary>
    static Vector2 PlacerDansEspace(Rect espace, Rect carte, Vector2 demi, float marge, bool premierTour) {
        Vector2 position = new Vector2(espace.xMax - demi.x - marge,
            premierTour
                ? espace.yMin + demi.y + 14f
                : Mathf.Clamp(espace.center.y - 22f, espace.yMin + demi.y + marge, espace.yMax - demi.y - marge));
        if (carte.width <= 0 || !new Rect(position - demi, demi * 2).Overlaps(carte)) return position;
        if (carte.yMin - marge - 2 * demi.y >= espace.yMin + marge) position.y = carte.yMin - marge - demi.y;
        else if (carte.yMax + marge + 2 * demi.y <= espace.yMax - marge) position.y = carte.yMax + marge + demi.y;
        else if (carte.xMin - marge - 2 * demi.x >= espace.xMin + marge) position.x = carte.xMin - marge - demi.x;
        return position;
    }

    // Rectangle englobant de la retournée dans les coordonnées Unity du Canvas
    static Rect CarteDansCanvas(RectTransform canvas, Camera camera, Bounds volume) {
        Vector2 min = Vector2.positiveInfinity, max = Vector2.negativeInfinity;
        // Bits 0, 1 and 2 of i pick min or max on x, y and z, which gives the eight box corners.
        // Their projected extremes bound the card on the canvas.
        for (int i = 0; i < 8; i++) {
            Vector3 coin = new Vector3((i & 1) == 0 ? volume.min.x : volume.max.x,
                (i & 2) == 0 ? volume.min.y : volume.max.y,
                (i & 4) == 0 ? volume.min.z : volume.max.z);
            Vector3 ecran = camera.WorldToScreenPoint(coin);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas, ecran, null, out Vector2 local);
            min = Vector2.Min(min, local); max = Vector2.Max(max, local);
        }
        return Rect.MinMaxRect(min.x, min.y, max.x, max.y);
    }
}
