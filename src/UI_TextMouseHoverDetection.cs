/*
 * Replaces the system cursor with cursorTexture while the pointer is over this object and restores
 * the default cursor on exit. Entering also writes a debug log line.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UI_TextMouseHoverDetection : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    /// <summary>
    /// Offset within cursorTexture that acts as the click point.
    /// </summary>
    public Vector2 hotspot = Vector2.zero;
    public Texture2D cursorTexture;
    private bool isMouseOver;

    public void OnPointerEnter(PointerEventData eventData)
    {
        isMouseOver = true;
        Cursor.SetCursor(cursorTexture, hotspot, CursorMode.Auto);
        Debug.Log("La souris est sur le Texte dernieres recherches");
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        isMouseOver = false;
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
    }

    private void Update()
    {
    }
}
