using UnityEngine;

public static class UI_ChoixPresentation {
    // Place la bande des choix dans sa fenêtre, puis ajoute le décor de fenêtre.
    public static void Creer(Transform panneau) {
        // Only the vertical offset is forced; the horizontal position keeps its scene value.
        RectTransform choix = panneau.Find("ChoixJeuCartes") as RectTransform;
        if (choix != null) {
            choix.anchoredPosition = new Vector2(choix.anchoredPosition.x, -70f);
        }
        DecorWindows.Ajouter(panneau);
    }
}
