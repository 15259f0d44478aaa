/*
 * Chooses the mouse cursor each frame and drives hover feedback on buttons, golden squares and 3D
 * cards. LateUpdate passes the mouse position to Actualiser, which checks the UI first and only
 * casts a ray into the scene when no UI element is under the pointer. It then turns hover off on
 * whatever the pointer left and on for whatever it now covers. The hand texture appears over an
 * active, interactable Selectable, a hover-detecting text, or a card that asks for it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

// Le curseur du jeu : la main sur les boutons actifs et les cartes jouables.
public class UI_Pointeur : MonoBehaviour {
    public Texture2D main;
    /// <summary>
    /// Awake sets this, and OnDestroy clears it only when it still points to this instance.
    /// </summary>
    public static UI_Pointeur Instance { get; private set; }
    public Vector2 pointActif = Vector2.zero;
    public bool MainAffichee { get; private set; }
    public Carte3DObjet CarteSurvolee { get; private set; }
    UI_SurvolBouton bouton;
    UI_CaseDoree caseSurvolee;
    readonly List<RaycastResult> resultats = new List<RaycastResult>();

    void Awake() {
        Instance = this;
    }

    void LateUpdate() {
        // With no mouse, or when the application is unfocused, actif is false, so nothing is
        // hovered and the default cursor comes back.
        Actualiser(Mouse.current == null ? Vector2.zero : Mouse.current.position.ReadValue(),
            Mouse.current != null && Application.isFocused, true);
    }

    public void Actualiser(Vector2 position, bool actif, bool traiterClic = false) {
        bool clic = false;
        Carte3DObjet carte = null;
        // These locals share the fields' names, so the fields are reached through this further
        // down.
        UI_SurvolBouton bouton = null;
        UI_CaseDoree caseDoree = null;
        if (actif) {
            bool interfaceTouchee = false;
            if (EventSystem.current != null) {
                resultats.Clear();
                EventSystem.current.RaycastAll(new PointerEventData(EventSystem.current) {
                    position = position
                }, resultats);
                if (resultats.Count > 0) {
                    interfaceTouchee = true;
                    // Only the topmost hit counts, so even a non-interactive UI element in front
                    // blocks the card ray below.
                    GameObject devant = resultats[0].gameObject;
                    Selectable selection = devant.GetComponentInParent<Selectable>();
                    clic = selection != null && selection.IsActive() && selection.IsInteractable();
                    if (clic) bouton = selection.GetComponent<UI_SurvolBouton>();
                    // Les cases dorées ont leur propre survol doré.
                    if (clic) caseDoree = selection.GetComponent<UI_CaseDoree>();
                    // Un texte à détection de survol, sans Selectable, affiche
                    // aussi la main.
                    if (devant.GetComponentInParent<UI_TextMouseHoverDetection>() != null) clic = true;
                }
            }
            // Une carte sous l'interface est masquée par celle-ci.
            if (!interfaceTouchee && Camera.main != null &&
                    Physics.Raycast(Camera.main.ScreenPointToRay(position), out RaycastHit hit, 1000f,
                        Physics.DefaultRaycastLayers, QueryTriggerInteraction.Collide)) {
                // The ray reaches 1000 units and also hits trigger colliders.
                carte = hit.collider.GetComponentInParent<Carte3DObjet>();
            }
        }
        // The old card's hover is removed only when the pointer leaves it, while the current
        // button and square get Survoler(true) again every frame.
        if (CarteSurvolee != null && CarteSurvolee != carte) CarteSurvolee.RetireSurvol();
        if (carte != null) {
            // The card decides the cursor itself, overriding the UI result, and it receives
            // traiterClic.
            clic = carte.TraiteSurvol(traiterClic);
        }
        CarteSurvolee = carte;
        if (this.bouton != null && this.bouton != bouton) this.bouton.Survoler(false);
        this.bouton = bouton;
        if (this.bouton != null) this.bouton.Survoler(true);
        if (caseSurvolee != null && caseSurvolee != caseDoree) caseSurvolee.Survoler(false);
        caseSurvolee = caseDoree;
        if (caseSurvolee != null) caseSurvolee.Survoler(true);
        MainAffichee = clic;
        Cursor.SetCursor(clic ? main : null, clic ? pointActif : Vector2.zero, CursorMode.Auto);
    }

    /// <summary>
    /// Turns off every hover and restores the default cursor. The references stay set, and the next
    /// Actualiser compares against them.
    /// </summary>
    void OnDisable() {
        if (bouton != null) bouton.Survoler(false);
        if (caseSurvolee != null) caseSurvolee.Survoler(false);
        if (CarteSurvolee != null) CarteSurvolee.RetireSurvol();
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
    }

    void OnDestroy() {
        if (Instance == this) Instance = null;
    }
}
