/*
 * Restyles Unity Toggles as gold-framed checkboxes. Creer builds a toggle hierarchy (root,
 * Background image, Checkmark image inside it, Label text) and hands it to Habiller. Habiller
 * attaches one UI_CaseDoree per toggle, applies three sprites loaded once into static fields, lays
 * out box, label and cross, and adds a glow image over the box. After that, pointer and selection
 * events and LateUpdate all call Actualiser. Actualiser derives the grey-out and glow from the
 * toggle's active and interactable state, and writes them only when one of those two flags
 * changes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Présentation d'une case à cocher partagée avec le menu du jeu, en conservant les contours dessinés à la main.
/// </summary>
public sealed class UI_CaseDoree : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    /// <summary>
    /// Shared by every instance; each is loaded on the first Habiller call that finds it null, then
    /// reused.
    /// </summary>
    private static Sprite fondSprite, cocheSprite, survolSprite;
    private Toggle caseACocher;
    private Image fond, coche, lueur;
    /// <summary>
    /// dernierActif and dernierEclairage remember the last applied state; affichageInitialise
    /// forces the first write; initialise keeps Actualiser idle until Habiller has assigned the
    /// references.
    /// </summary>
    private bool survol, selection, dernierActif, dernierEclairage, initialise, affichageInitialise;

    /// <summary>
    /// The root pivot is at its left-middle, so position places the left edge of the box; the row
    /// height is fixed at 38.
    /// </summary>
    internal static Toggle Creer(Transform parent, string libelle, Vector2 position, float largeur,
        Font police, ToggleGroup groupe, int taille = 22)
    {
        var racine = new GameObject(libelle, typeof(RectTransform)).GetComponent<RectTransform>();
        racine.SetParent(parent, false);
        racine.anchorMin = racine.anchorMax = new Vector2(0.5f, 0.5f);
        racine.pivot = new Vector2(0f, 0.5f);
        racine.anchoredPosition = position;
        racine.sizeDelta = new Vector2(largeur, 38f);

        var fond = new GameObject("Background", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        fond.transform.SetParent(racine, false);
        var croix = new GameObject("Checkmark", typeof(RectTransform), typeof(Image)).GetComponent<Image>();
        croix.transform.SetParent(fond.transform, false);
        var texte = new GameObject("Label", typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        texte.transform.SetParent(racine, false);
        texte.font = police;
        texte.fontSize = taille;
        texte.color = Color.white;
        texte.text = libelle;

        var toggle = racine.gameObject.AddComponent<Toggle>();
        toggle.targetGraphic = fond;
        toggle.graphic = croix;
        // Starts unchecked without raising onValueChanged.
        toggle.SetIsOnWithoutNotify(false);
        toggle.group = groupe;
        Habiller(toggle);
        return toggle;
    }

    /// <summary>
    /// Includes inactive children; toggles already wrapped hit the early return in the other
    /// overload, so repeating the call on the same root adds no second component.
    /// </summary>
    public static void Habiller(Transform racine)
    {
        foreach (Toggle toggle in racine.GetComponentsInChildren<Toggle>(true))
            Habiller(toggle);
    }

    /// <summary>
    /// Returns null, changing nothing, when targetGraphic or graphic is not an Image; throws before
    /// adding the component if any sprite fails to load from Resources.
    /// </summary>
    public static UI_CaseDoree Habiller(Toggle toggle)
    {
        var existant = toggle.GetComponent<UI_CaseDoree>();
        if (existant != null)
            return existant;
        var caseGraphique = toggle.targetGraphic as Image;
        var croix = toggle.graphic as Image;
        if (caseGraphique == null || croix == null)
            return null;

        if (fondSprite == null)
            fondSprite = Resources.Load<Sprite>("UI/CasesDorees/Base");
        if (cocheSprite == null)
            cocheSprite = Resources.Load<Sprite>("UI/CasesDorees/Coche");
        if (survolSprite == null)
            survolSprite = Resources.Load<Sprite>("UI/CasesDorees/Survol");
        if (fondSprite == null || cocheSprite == null || survolSprite == null)
            throw new System.InvalidOperationException("Sprites des cases dorées absents.");

        var presentation = toggle.gameObject.AddComponent<UI_CaseDoree>();
        presentation.caseACocher = toggle;
        presentation.fond = caseGraphique;
        presentation.coche = croix;
        // The built-in state transition is off; hover and selection feedback come from the glow
        // image instead.
        toggle.transition = Selectable.Transition.None;

        caseGraphique.sprite = fondSprite;
        caseGraphique.type = Image.Type.Simple;
        caseGraphique.preserveAspect = true;
        croix.sprite = cocheSprite;
        croix.type = Image.Type.Simple;
        croix.preserveAspect = true;
        croix.raycastTarget = false;

        // Légèrement réduits par rapport aux dessins Figma : des anneaux dessinés
        // à ras bord étaient coupés aux quatre coins du carré interactif.
        RectTransform zoneCase = caseGraphique.rectTransform;
        zoneCase.pivot = new Vector2(0f, 0.5f);
        zoneCase.anchorMax = zoneCase.anchorMin = new Vector2(0f, 0.5f);
        zoneCase.anchoredPosition = Vector2.zero;
        // A 24 by 24 box pinned to the left-middle of the row.
        zoneCase.sizeDelta = new Vector2(24f, 24f);

        var texte = toggle.transform.Find("Label") as RectTransform;
        if (texte != null)
        {
            texte.anchorMin = Vector2.zero;
            texte.anchorMax = Vector2.one;
            // Le libellé vient après la case, le long de sa rangée le remplaçant.
            texte.offsetMin = new Vector2(31f, 0f);
            texte.offsetMax = Vector2.zero;
            if (texte.TryGetComponent(out Text libelle))
                libelle.alignment = TextAnchor.MiddleLeft;
        }

        // La coche est la référence spatiale enfant du Toggle de Unity. On la présente
        // en croix dessinée, en conservant cependant sa position et ses dimensions effectives.
        RectTransform zoneCoche = croix.rectTransform;
        zoneCoche.anchorMin = Vector2.zero;
        zoneCoche.anchorMax = Vector2.one;
        // The cross is stretched to cover the whole box.
        zoneCoche.offsetMax = zoneCoche.offsetMin = Vector2.zero;
        zoneCoche.localScale = Vector3.one;

        // Created as the box's last child so it draws over the box and cross; raycastTarget is off
        // so it never intercepts pointer events.
        var lueur = new GameObject("LueurCaseDoree", typeof(RectTransform), typeof(Image));
        lueur.transform.SetParent(caseGraphique.transform, false);
        RectTransform zoneLueur = lueur.GetComponent<RectTransform>();
        zoneLueur.anchorMin = Vector2.zero;
        zoneLueur.anchorMax = Vector2.one;
        zoneLueur.offsetMax = zoneLueur.offsetMin = Vector2.zero;
        presentation.lueur = lueur.GetComponent<Image>();
        presentation.lueur.sprite = survolSprite;
        presentation.lueur.type = Image.Type.Simple;
        presentation.lueur.preserveAspect = true;
        presentation.lueur.raycastTarget = false;

        // Set only after every reference is assigned, since Actualiser dereferences all of them.
        presentation.initialise = true;
        presentation.Actualiser();
        return presentation;
    }

    public bool Eclairee => lueur != null && lueur.enabled;

    public void Survoler(bool actif)
    {
        survol = actif;
        Actualiser();
    }

    private void LateUpdate() => Actualiser();

    private void Actualiser()
    {
        if (!initialise)
            return;
        // For example, a non-interactable toggle gives actif false, so eclairee stays false even
        // under the pointer, and the box is tinted to 0.55 grey at alpha 0.85.
        bool actif = caseACocher.IsActive() && caseACocher.IsInteractable();
        bool eclairee = actif && (survol || selection);
        // La sélection de paramétrage change rarement ; éviter une écriture de sprite chaque
        // frame signifie aussi éviter un réempaquetage de la boîte de dialogue à chaque image.
        if (affichageInitialise && actif == dernierActif && eclairee == dernierEclairage)
            return;
        affichageInitialise = true;
        dernierActif = actif;
        dernierEclairage = eclairee;
        fond.color = actif ? Color.white : new Color(0.55f, 0.55f, 0.55f, .85f);
        coche.color = actif ? Color.white : new Color(.65f, .65f, .65f, .8f);
        lueur.enabled = eclairee;
    }

    public void OnPointerEnter(PointerEventData data) => Survoler(true);
    public void OnPointerExit(PointerEventData data) => Survoler(false);
    public void OnSelect(BaseEventData data) { selection = true; Actualiser(); }
    public void OnDeselect(BaseEventData data) { selection = false; Actualiser(); }
    /// <summary>
    /// Clearing affichageInitialise makes the first Actualiser after re-enabling rewrite colors and
    /// glow even if the flags match the cached ones.
    /// </summary>
    private void OnDisable()
    {
        survol = selection = false;
        affichageInitialise = false;
        if (lueur != null)
            lueur.enabled = false;
    }
}
