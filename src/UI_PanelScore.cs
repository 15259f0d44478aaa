using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class UI_PanelScore : MonoBehaviour {
    public bool ModalButtonClicked;
    public bool visible;
    public Vector3 OriginalScale;
    public ScrollRect ScoreScrollRectNous;
    public ScrollRect ScoreScrollRectEux;
    public Text ZoneTexteNous;
    public Text ZoneTexteEux;
    public GameObject TexteScoreFinMene;
    GameObject PanelScore;


    // Start is called before the first frame update
    public virtual void Start() {
        PanelScore = gameObject;
        // Opens 12% larger than its scene scale.
        OriginalScale = transform.localScale * 1.12f;
        UI_OngletsScore.Creer(this);
        UI_StyleBelote.Dimensionner(transform, 1030f, 735f);
        ((RectTransform)transform.Find("TextScore")).anchoredPosition = new Vector2(0, 200);
        UI_StyleBelote.NormaliserFenetre(transform, OriginalScale.x);
        // Le panneau agrandit à l'ouverture les textes du journal des scores
        // tout en réduisant leur échelle locale : l'un compense l'autre.
        Transform journal = transform.Find("ScoresPartie");
        if (journal != null) {
            foreach (Text texte in journal.GetComponentsInChildren<Text>(true)) {
                // Font size is divided by the total scale so text keeps about 22 units on screen;
                // for example, a total scale of 1.1 gives 20.
                texte.fontSize = Mathf.RoundToInt(UI_StyleBelote.TailleTexte /
                    (OriginalScale.x * journal.localScale.x));
            }
        }
        UI_FenetreAnimee.InitialiserFermee(PanelScore);
        visible = false;
    }

    /// <summary>
    /// Drops blank lines and trims each line; null is treated as empty.
    /// </summary>
    static string Compacte(string texte) {
        List<string> lignes = new List<string>();
        foreach (string ligne in (texte ?? "").Replace("\r", "").Split('\n')) {
            if (!string.IsNullOrWhiteSpace(ligne)) lignes.Add(ligne.Trim());
        }
        return string.Join("\n", lignes.ToArray());
    }

    static void Ajoute(Text zone, string texte) {
        string ajout = Compacte(texte);
        // Input that is only blank adds nothing, not even a line break.
        if (ajout.Length == 0) return;
        zone.text = (zone.text.Length == 0 ? "" : zone.text.TrimEnd() + "\n") + ajout;
        // Reconstruit la mise en page tout de suite : un scroll saisi juste après
        // l'ajout se mesurerait sur l'ancien texte, plus court.
        LayoutRebuilder.ForceRebuildLayoutImmediate(zone.rectTransform);
        Canvas.ForceUpdateCanvases();
    }

    public virtual void ScoreTextPointsFinMeneAdd(string texte) {
        Ajoute(TexteScoreFinMene.GetComponent<Text>(), texte);
        // The scroll-to-top is applied again in LateUpdate, since the layout is only final after
        // drawing.
        detailEnHaut = true;
        RecaleDetail();
    }
    

    public virtual void ScoreTextPointsFinMeneClear() {
        TexteScoreFinMene.GetComponent<Text>().text = "";
        detailEnHaut = true;
    }

    internal static string LigneManche(int points, int total) {
        // For example, 12 points with total 80 gives "80 (+12)"; zero gives "80 (0)".
        return total + " (" + points.ToString("+0;-0;0") + ")";
    }

    internal void ResumerManche(int numero, int nous, int eux, int totalNous, int totalEux, bool finale) {
        TexteScoreFinMene.GetComponent<Text>().supportRichText = true;
        string titre = finale ? UI_StyleBelote.BilanPartie(totalNous, totalEux) + " · dernière manche"
            : "Manche " + numero;
        ScoreTextPointsFinMeneAdd("<b>" + titre + "</b>");
        ScoreTextPointsFinMeneAdd("<b>Nous " + nous + " · Eux " + eux + "</b>");
    }

    // Le détail de la mène est ramené en haut après le dessin (LateUpdate).
    bool detailEnHaut;

    void RecaleDetail() {
        ScrollRect defilement = TexteScoreFinMene.GetComponentInParent<ScrollRect>();
        if (defilement != null) {
            defilement.StopMovement();
            defilement.verticalNormalizedPosition = 1f;
        }
    }

    void LateUpdate() {
        // Waits until the panel is open and its animation finished, otherwise the scroll would be
        // measured on an animated, resized layout.
        if (!detailEnHaut || !visible || UI_FenetreAnimee.EnCours(gameObject)) {
            return;
        }
        LayoutRebuilder.ForceRebuildLayoutImmediate(TexteScoreFinMene.GetComponent<RectTransform>());
        Canvas.ForceUpdateCanvases();
        RecaleDetail();
        detailEnHaut = false;
    }

    public virtual void ScoreColumnAddNous(string texte) {
        Ajoute(ZoneTexteNous, texte);
        // Score columns scroll to the bottom so the newest line is visible.
        ScoreScrollRectNous.verticalNormalizedPosition = 0;
    }

    public virtual void ScoreColumnAddEux(string texte) {
        Ajoute(ZoneTexteEux, texte);
        ScoreScrollRectEux.verticalNormalizedPosition = 0;
    }
    public virtual void ScoreColumnClear() {
        ZoneTexteNous.text = "";
        ZoneTexteEux.text = "";
        ScoreScrollRectNous.verticalNormalizedPosition = 1;
        ScoreScrollRectEux.verticalNormalizedPosition = 1;
    }

    // Grand écran en ligne : bouton de continuation et onglets propres au
    // multijoueur, l'état du solo étant restauré à la fin.
    System.Action continuerEnLigne;
    System.Action restaurerSolo;
    Button boutonContinuer;

    /// <summary>
    /// Every solo display value is captured in the closure before EffacerMultijoueur clears it;
    /// reversing that order would restore empty text.
    /// </summary>
    internal void DebutMultijoueur(System.Action continuer, Func<ReleveDernierPli> dernierPli,
            Func<int, string> nom) {
        UI_OngletsScore onglets = UI_OngletsScore.Creer(this);
        boutonContinuer = transform.Find("Button-Continue").GetComponent<Button>();
        Text texteBouton = boutonContinuer.GetComponentInChildren<Text>();
        // Ce que l'arrivée en ligne écrase, conservé pour le retour au solo.
        Text details = TexteScoreFinMene.GetComponent<Text>();
        string nous = ZoneTexteNous.text;
        string eux = ZoneTexteEux.text;
        string detail = details.text;
        string libelle = texteBouton.text;
        float positionNous = ScoreScrollRectNous.verticalNormalizedPosition;
        float positionEux = ScoreScrollRectEux.verticalNormalizedPosition;
        ScrollRect scrollDetail = details.GetComponentInParent<ScrollRect>();
        float positionDetail = scrollDetail != null ? scrollDetail.verticalNormalizedPosition : 1f;
        // État d'affichage du solo, lui aussi rétabli au retour.
        bool etaitVisible = visible;
        bool modal = ModalButtonClicked;
        bool boutonActif = boutonContinuer.interactable;
        bool classement = onglets.EnLigne;
        bool pli = onglets.DernierPliAffiche;
        restaurerSolo = () => {
            onglets.ConfigurerMultijoueur(null, null);
            ZoneTexteNous.text = nous;
            ZoneTexteEux.text = eux;
            details.text = detail;
            texteBouton.text = libelle;
            boutonContinuer.interactable = boutonActif;
            if (etaitVisible) {
                // ShowPanel et Ouvrir* rouvrent le fil en vue du haut : on
                // rejoue leurs gestes (ouverture et onglet du dernier bilan)
                // puis on recale, qu'ils aient ou non changé quelque chose.
                ShowPanel();
                if (classement) onglets.OuvrirEnLigne();
                if (pli) onglets.OuvrirDernierPli();
            }
            // Canvases are updated first so the restored scroll positions apply to the restored
            // text lengths.
            Canvas.ForceUpdateCanvases();
            ScoreScrollRectNous.verticalNormalizedPosition = positionNous;
            ScoreScrollRectEux.verticalNormalizedPosition = positionEux;
            if (scrollDetail != null) scrollDetail.verticalNormalizedPosition = positionDetail;
            // Cancels the reset to the top that ShowPanel requested, so the saved detail position
            // is kept.
            detailEnHaut = false;
            ModalButtonClicked = modal;
        };
        continuerEnLigne = continuer;
        onglets.ConfigurerMultijoueur(dernierPli, nom);
        EffacerMultijoueur();
    }

    internal void EffacerMultijoueur() {
        UI_FenetreAnimee.InitialiserFermee(gameObject);
        visible = false;
        ScoreColumnClear();
        ScoreTextPointsFinMeneClear();
    }

    // Fin du multijoueur : on remet en place le grand écran du solo,
    // conservé au début de la partie en ligne.
    internal void FinMultijoueur() {
        // Without a prior DebutMultijoueur there is nothing to restore; the closure runs once and
        // is then dropped.
        if (restaurerSolo == null) return;
        UI_FenetreAnimee.InitialiserFermee(gameObject);
        visible = false;
        continuerEnLigne = null;
        restaurerSolo();
        restaurerSolo = null;
    }

    internal void BoutonMultijoueur(string texte, bool actif) {
        boutonContinuer.GetComponentInChildren<Text>().text = texte;
        boutonContinuer.interactable = actif;
    }

    public virtual void ButtonModalClickContinuer() {
        // Online, the button only hands over to the multiplayer callback; the panel stays open and
        // the flag is not set.
        if (continuerEnLigne != null) { continuerEnLigne(); return; }
        ModalButtonClicked = true;
        HidePanel();
    }

    public virtual void HidePanel() {
        UI_FenetreAnimee.Fermer(PanelScore);
        visible = false;
    }

    public virtual void ShowPanel() {
        // Toujours l'onglet de la partie d'abord.
        UI_OngletsScore.Creer(this).OuvrirPartie();
        ModalButtonClicked = false;
        // Le détail est ramené en haut à chaque ouverture.
        detailEnHaut = true;
        if (!visible) UI_FenetreAnimee.Ouvrir(PanelScore, OriginalScale);
        visible = true;
    }

}
