/*
 * Shows a framed text tooltip while the pointer is over this object. Initialiser must run first:
 * it builds the hidden frame on the root canvas. Until then, pointer enter does nothing. Pointer
 * exit and disabling hide the frame, and destroying this object also destroys the frame.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

internal sealed class UI_IndiceLicence : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    private RectTransform info;

    internal void Initialiser(Font police)
    {
        var canevas = GetComponentInParent<Canvas>().rootCanvas.transform;
        info = UI_StyleBelote.Cadre(canevas, "Joueur avec licence", new(.5f, .5f), new(.5f, .5f));
        info.sizeDelta = new(226f, 39f);
        var texte = UI_StyleBelote.Libelle(info, police, "Joueur avec licence", 20);
        texte.color = UI_StyleBelote.Or;
        info.gameObject.SetActive(false);
    }

    public void OnPointerEnter(PointerEventData data)
    {
        if (info == null)
            return;
        var surface = (RectTransform)info.parent;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            surface, data.position, data.enterEventCamera, out var point);
        // 118 is just over half the 226-unit width, so clamping by it keeps the whole frame inside
        // the canvas horizontally. The frame sits 36 units above the pointer.
        info.anchoredPosition = new(
            Mathf.Clamp(point.x, surface.rect.xMin + 118f, surface.rect.xMax - 118f), point.y + 36f);
        info.SetAsLastSibling();
        info.gameObject.SetActive(true);
    }

    public void OnPointerExit(PointerEventData data) => Masquer();
    private void OnDisable() => Masquer();

    private void Masquer()
    {
        if (info != null)
            info.gameObject.SetActive(false);
    }

    private void OnDestroy()
    {
        if (info != null)
            Destroy(info.gameObject);
    }
}
