/*
 * Highlights a button while hovered by enlarging it 3.5% and enabling a gold Outline. The scale
 * captured in Awake is restored on exit or disable. The hover state only turns on when the
 * object's Selectable is interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UI_SurvolBouton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private Vector3 echelle;
    private Outline contour;
    private bool initialise;
    private bool survole;

    private void Awake()
    {
        echelle = transform.localScale;
        initialise = true;
        contour = GetComponent<Outline>();
        if (contour == null)
            contour = gameObject.AddComponent<Outline>();
        contour.effectColor = new Color(1f, .78f, .3f, .85f);
        contour.effectDistance = new Vector2(2f, -2f);
        contour.enabled = false;
    }

    public void Survoler(bool value)
    {
        // Calls before Awake are ignored because echelle would still be zero and would collapse
        // the object. Repeating the current state does nothing.
        if (!initialise || survole == value)
            return;
        var bouton = GetComponent<Selectable>();
        survole = value && bouton != null && bouton.IsInteractable();
        transform.localScale = survole ? echelle * 1.035f : echelle;
        contour.enabled = survole;
    }

    public void OnPointerEnter(PointerEventData data) => Survoler(true);
    public void OnPointerExit(PointerEventData data) => Survoler(false);

    private void OnDisable()
    {
        if (!initialise)
            return;
        transform.localScale = echelle;
        survole = false;
        if (contour != null)
            contour.enabled = false;
    }
}
