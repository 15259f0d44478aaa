/*
 * Lets the player swap the scene skybox between the starting material and panoramas read from
 * image files in StreamingAssets. Ajouter builds one toggle per name, attaches the controller and
 * re-applies the saved index. A toggle switched on calls Choisir, which stores the index only once
 * Appliquer has loaded the image. The controller owns the panorama material and its texture, and
 * puts the first skybox back when destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;

internal sealed class DecorWindows : MonoBehaviour
{
    /// <summary>
    /// Noms and Fichiers are read with the same index; index 0 keeps the starting skybox and reads
    /// no file.
    /// </summary>
    private static readonly string[] Noms = { "Pub d’origine", "Salon émeraude", "Orangerie de nuit" };
    private static readonly string[] Fichiers = { "", "Salon-Emeraude.png", "Orangerie-de-Nuit.png" };
    private Material original;
    private Material panorama;
    private Texture2D texture;
    private int choix;
    private readonly Toggle[] cases = new Toggle[Noms.Length];

    internal static void Ajouter(Transform panneau)
    {
        Font police = panneau.Find("Button-Ferme").GetComponent<Button>().GetComponentInChildren<Text>().font;
        GameObject objet = new GameObject("Choix du décor", typeof(RectTransform), typeof(ToggleGroup));
        RectTransform barre = objet.GetComponent<RectTransform>();
        barre.SetParent(panneau, false);
        barre.anchorMin = barre.anchorMax = new Vector2(0.5f, 0.5f);
        barre.anchoredPosition = new Vector2(0f, -118f);
        ToggleGroup groupe = barre.GetComponent<ToggleGroup>();
        // Switch-off is allowed while the toggles are created, so the group forces none on before
        // the saved choice is set.
        groupe.allowSwitchOff = true;
        DecorWindows controle = barre.gameObject.AddComponent<DecorWindows>();
        controle.original = RenderSettings.skybox;
        // A saved value out of range is clamped; if that panorama fails to load, index 0 is used
        // instead.
        controle.choix = Mathf.Clamp(PlayerPrefs.GetInt("DecorWindows", 0), 0, Noms.Length - 1);
        if (!controle.Appliquer(controle.choix)) controle.choix = 0;
        Text titre = UI_StyleBelote.Libelle(barre, police, "Décor", 20);
        titre.rectTransform.anchorMin = titre.rectTransform.anchorMax = new Vector2(0.5f, 0.5f);
        titre.rectTransform.sizeDelta = new Vector2(150f, 38f);
        titre.rectTransform.anchoredPosition = new Vector2(-315f, 0f);
        titre.alignment = TextAnchor.MiddleLeft;
        for (int i = 0; i < Noms.Length; i++)
        {
            int indice = i;
            // Toggles sit 204 units apart, at -210, -6 and 198, to the right of the title at -315.
            Vector2 positionCase = new Vector2(-210 + i * 204, 0f);
            Toggle bouton = UI_CaseDoree.Creer(barre, Noms[i], positionCase, 210f, police, groupe, 22);
            controle.cases[i] = bouton;
            bouton.SetIsOnWithoutNotify(i == controle.choix);
            bouton.onValueChanged.AddListener(delegate(bool coche) { if (coche) controle.Choisir(indice); });
        }
        groupe.allowSwitchOff = false;
    }

    private void Choisir(int indice)
    {
        // On failure the previous toggle is checked back without firing its listener, so the bar
        // matches the skybox still shown.
        if (!Appliquer(indice)) { cases[choix].SetIsOnWithoutNotify(true); return; }
        choix = indice;
        PlayerPrefs.SetInt("DecorWindows", choix);
        PreferencesJeu.Sauver();
    }
    private bool Appliquer(int indice)
    {
        if (indice == 0) { RenderSettings.skybox = original; return true; }
        if (original == null) return false;
        // LoadImage replaces the 2x2 size with the image's own size; passing true frees the CPU
        // copy after upload.
        Texture2D importee = new Texture2D(2, 2, TextureFormat.RGB24, false);
        try
        {
            string chemin = Path.Combine(Application.streamingAssetsPath, "DecorsWindows", Fichiers[indice]);
            // Only IO and access errors are caught, a missing file or folder included; an
            // undecodable image is turned into IOException to share that path.
            if (!importee.LoadImage(File.ReadAllBytes(chemin), true)) throw new IOException("Panorama illisible.");
        }
        catch (Exception erreur) when (erreur is IOException || erreur is UnauthorizedAccessException)
        {
            UnityEngine.Object.Destroy(importee);
            Debug.LogWarning("Décor Windows indisponible : " + Noms[indice]);
            return false;
        }
        // Repeat horizontally lets the panorama wrap around the view; clamp vertically stops top
        // and bottom from bleeding into each other.
        importee.wrapModeU = TextureWrapMode.Repeat;
        importee.wrapModeV = TextureWrapMode.Clamp;
        if (panorama == null) panorama = new Material(original);
        panorama.SetTexture("_MainTex", importee);
        RenderSettings.skybox = panorama;
        if (texture != null) UnityEngine.Object.Destroy(texture);
        texture = importee;
        return true;
    }

    private void OnDestroy()
    {
        if (RenderSettings.skybox == panorama) RenderSettings.skybox = original;
        if (panorama != null) UnityEngine.Object.Destroy(panorama);
        if (texture != null) UnityEngine.Object.Destroy(texture);
    }
}
