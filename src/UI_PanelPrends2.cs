/*
 * Shows the second-round bidding window, where the player picks a suit or passes, and keeps it
 * clear of the turned-up card. Start finds the four suit buttons, lays them out in a grid and
 * leaves the window closed. ShowPanel disables the proposed suit and opens the window, and
 * LateUpdate re-places it through UI_PositionPrise in the second-round layout while it is visible.
 * Each handler only sets its own flag.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class UI_PanelPrends2 : MonoBehaviour {
    public bool PrendsACoeur;
    public bool PrendsACarreau;
    public bool PrendsAPique;
    public bool PrendsATrefle;
    public bool PrendsPas;
    GameObject PanelPrends;
    Renderer retournee;
    /// <summary>
    /// Index i holds the button named Noms[i], and suit code c maps to index c - 1, so code 1 is
    /// Carreau and code 4 is Trefle.
    /// </summary>
    readonly Button[] couleurs = new Button[4];

    public bool visible;
    public Vector3 OriginalScale;
    static readonly string[] Noms = { "Carreau", "Coeur", "Pique", "Trefle" };

    internal Sprite Enseigne(int couleur) {
        // Codes outside 1 to 4 return null, and so does a call made before Start fills the array.
        if (couleur < 1 || couleur > couleurs.Length) return null;
        return (couleurs[couleur - 1]?.targetGraphic as Image)?.sprite;
    }


    // Start is called before the first frame update
    public virtual void Start() {
        PrendsACoeur = false;
        PrendsACarreau = false;
        PrendsAPique = false;
        PrendsATrefle = false;
        PrendsPas = false;
        PanelPrends = transform.gameObject;
        OriginalScale = PanelPrends.transform.localScale;
        for (int i = 0; i < couleurs.Length; i++)
            couleurs[i] = transform.Find("Button-" + Noms[i]).GetComponent<Button>();
        UI_StyleBelote.Dimensionner(transform, 525f, 680f);
        RectTransform rect = (RectTransform)transform;
        rect.anchorMin = rect.anchorMax = Vector2.right;
        Text texte = transform.Find("TextPrends").GetComponent<Text>();
        texte.text = "Choisissez une couleur";
        texte.rectTransform.anchoredPosition = new Vector2(0, 203);
        texte.rectTransform.sizeDelta = new Vector2(485, 56);
        UI_StyleBelote.NormaliserFenetre(transform, OriginalScale.x);
        for (int i = 0; i < couleurs.Length; i++) {
            RectTransform bouton = (RectTransform)couleurs[i].transform;
            bouton.sizeDelta = new Vector2(105f, 105f);
            // Even indices go left (-108) and odd indices go right (+108). The first two buttons
            // form the top row at 86 and the rest the row at -48, so Carreau and Coeur sit above
            // Pique and Trefle.
            bouton.anchoredPosition = new Vector2(
                (i % 2 == 0 ? -1 : 1) * 108,
                i < 2 ? 86 : -48);
        }
        UI_StyleBelote.PlacerActions(transform, OriginalScale.x, -177f, "Button-Non");
        UI_FenetreAnimee.InitialiserFermee(PanelPrends);
        visible = false;
    }

    public virtual void ButtonModalClickCarreau() {
        PrendsACarreau = true;
        Debug.Log("J1 prends au 2eme tour a carreau avec le bouton");
    }

    public virtual void ButtonModalClickCoeur() {
        PrendsACoeur = true;
        Debug.Log("J1 prends au 2eme tour a coeur avec le bouton");
    }

    public virtual void ButtonModalClickPique() {
        PrendsAPique = true;
        Debug.Log("J1 prends au 2eme tour a pique avec le bouton");
    }

    public virtual void ButtonModalClickTrefle() {
        PrendsATrefle = true;
        Debug.Log("J1 prends au 2eme tour a trefle avec le bouton");
    }

    public virtual void ButtonModalClickNON() {
        PrendsPas = true;
        Debug.Log("J1 prends pas au 2eme tour  avec le bouton");
    }

    public virtual void HidePanel() {
        if (visible) UI_FenetreAnimee.Fermer(PanelPrends);
        visible = false;
    }

    void LateUpdate() {
        if (visible) UI_PositionPrise.Placer((RectTransform)transform, OriginalScale.x, retournee, false);
    }

    public virtual void ShowPanel(int CoulACacher) {
        ShowPanel(CoulACacher, UI_PositionPrise.RetourneeSolo());
    }

    internal void ShowPanel(int couleurProposee, Renderer carte) {
        retournee = carte;
        // Only the button whose code equals couleurProposee is disabled. For example, 2 greys out
        // Coeur, while 0 or any code outside 1 to 4 leaves all four buttons usable.
        for (int i = 0; i < couleurs.Length; i++) couleurs[i].interactable = i + 1 != couleurProposee;
        UI_PositionPrise.Placer((RectTransform)transform, OriginalScale.x, retournee, false);
        if (!visible) UI_FenetreAnimee.Ouvrir(PanelPrends, OriginalScale);
        visible = true;
    }

}
