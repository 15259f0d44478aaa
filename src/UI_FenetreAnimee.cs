/*
 * Tracks at most one animated window and one dialog through static fields, and opening either
 * first closes the other. Ouvrir fades and scales a window in over 0.16 s through a CanvasGroup
 * added on demand. Fermer hides it with zero scale, zero alpha and no raycasts, but leaves it
 * active. OuvrirDialogue only activates and raises its object, and Occupee reports whether either
 * is showing.
 */
using System.Collections;
using UnityEngine;

/// Échelonne l’ouverture/fermeture d’une fenêtre
/// sans coroutine ni animation dédiée dans chaque panneau.
public sealed class UI_FenetreAnimee : MonoBehaviour
    {
    private CanvasGroup groupe;
    private Coroutine animation;
    private static UI_FenetreAnimee courante;
    private static GameObject dialogue;

    private static UI_FenetreAnimee Controle(GameObject objet)
        {
        UI_FenetreAnimee controle = objet.GetComponent<UI_FenetreAnimee>();
        if (controle == null) controle = objet.AddComponent<UI_FenetreAnimee>();
        // The component and the CanvasGroup are added on first use, so any GameObject can be
        // passed.
        if (controle.groupe == null)
            {
            controle.groupe = objet.GetComponent<CanvasGroup>();
            if (controle.groupe == null) controle.groupe = objet.AddComponent<CanvasGroup>();
            }
        return controle;
        }

    internal static bool Occupee { get { return courante != null || (dialogue != null && dialogue.activeInHierarchy); } }

    public static void InitialiserFermee(GameObject objet)
        {
        Fermer(objet);
        }

    public static void Ouvrir(GameObject objet, Vector3 echelle)
        {
        UI_FenetreAnimee controle = Controle(objet);
        if (courante != controle) FermerAutres(objet);
        courante = controle;
        // A zero scale, which is the value Fermer leaves, is read as 1.
        controle.Lancer(echelle == Vector3.zero ? Vector3.one : echelle);
        }

    public static void OuvrirDialogue(GameObject objet)
        {
        if (dialogue == objet && objet.activeSelf) return;
        FermerAutres(objet);
        dialogue = objet;
        objet.transform.SetAsLastSibling();
        objet.SetActive(true);
        }

    private static void FermerAutres(GameObject aGarder)
        {
        // The dialog record is cleared even when the dialog itself is kept; OuvrirDialogue sets it
        // again right after.
        if (dialogue != null && dialogue != aGarder) dialogue.SetActive(false);
        dialogue = null;
        if (courante != null && courante.gameObject != aGarder)
            {
            GameObject fenetre = courante.gameObject;
            // The window first gets a chance to close itself through HidePanel. It is force-closed
            // only if it is still the current window afterwards.
            fenetre.SendMessage("HidePanel", SendMessageOptions.DontRequireReceiver);
            if (courante != null && courante.gameObject == fenetre) Fermer(fenetre);
            }
        }

    public static void Fermer(GameObject objet)
        {
        if (objet == null) return;
        UI_FenetreAnimee controle = Controle(objet);
        if (courante == controle) courante = null;
        controle.Arreter();
        controle.Terminer(false, Vector3.zero);
        }
    public static bool EnCours(GameObject objet) { UI_FenetreAnimee controle; return objet.TryGetComponent(out controle) && controle.animation != null; }

    private void Arreter()
        {
        // Both an iTween scale tween and the coroutine are stopped, so neither can overwrite the
        // final scale.
        iTween.Stop(gameObject, "scale");
        if (animation != null)
            {
            StopCoroutine(animation);
            animation = null;
            }
        }

    private void Lancer(Vector3 cible)
        {
        Arreter();
        transform.localScale = cible * 0.96f;
        groupe.interactable = groupe.blocksRaycasts = true;
        // Coroutines cannot start on an inactive object, so an inactive window jumps straight to
        // its open state.
        if (isActiveAndEnabled)
            {
            animation = StartCoroutine(Animer(cible));
            return;
            }
        Terminer(true, cible);
        }

    private IEnumerator Animer(Vector3 cible)
        {
        const float duree = 0.16f;
        // Unscaled time keeps the animation going when Time.timeScale is 0. Halfway, at t = 0.08,
        // SmoothStep gives 0.5, so the scale is 0.98 of the target and alpha is 0.5.
        for (float temps = 0f; temps < duree; temps += Time.unscaledDeltaTime)
            {
            float progression = Mathf.SmoothStep(0f, 1f, temps / duree);
            transform.localScale = cible * Mathf.Lerp(0.96f, 1f, progression);
            groupe.alpha = progression;
            yield return null;
            }
        Terminer(true, cible);
        animation = null;
        }

    private void Terminer(bool ouvrir, Vector3 cible)
        {
        transform.localScale = cible;
        groupe.alpha = ouvrir ? 1f : 0f;
        groupe.interactable = groupe.blocksRaycasts = ouvrir;
        }
    }
