// Exemple d'hôte (pas Unity) : construit la scène que Unity chargerait, avec les ressources qu'elle demande.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Construit les objets que les scripts cherchent (noms, chemins, champs sérialisés), relie chaque bouton
/// et chaque case au gestionnaire que son nom désigne, enregistre les ressources, puis charge la scène.
/// Les tests reprennent ce constructeur.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Root of all UI objects, set by ConstruireCanvas; Trouver and Program.Ecran resolve their
    /// paths from it.
    /// </summary>
    public static GameObject Canvas { get; private set; }
    /// <summary>
    /// Script on the Canvas whose TextInfo and TextMessagePourJoueur are wired at the end of
    /// ConstruireCanvas.
    /// </summary>
    public static UI_Interface Interface { get; private set; }
    /// <summary>
    /// Game object created in Construire; Carte falls back to it for the solo deck.
    /// </summary>
    public static Game_Principale Jeu { get; private set; }
    /// <summary>Le ciel que la scène pose (RenderSettings.skybox au chargement).</summary>
    public static Material Ciel { get; private set; }

    /// <summary>Panneaux du Canvas et leur script ; le menu principal appelle UI_Interface.</summary>
    static readonly (string nom, Type script)[] Panneaux = {
        ("MenuPrincipal", null), ("Panel-NewGame", typeof(UI_PanelNewGame)), ("Panel-Score", typeof(UI_PanelScore)),
        ("Panel-Options", typeof(UI_PanelOptions)), ("Panel-Enregistrement", typeof(UI_PanelEnregistrement)),
        ("Panel-Prends1", typeof(UI_PanelPrends1)), ("Panel-Prends2", typeof(UI_PanelPrends2)), ("Panel-Publication", null) };

    /// <summary>
    /// Éléments du Canvas : « chemin|libellé|gestionnaire ». Le nom donne la sorte : Button-, Toggle, InputField-,
    /// sinon un texte ; un dossier Group… porte un ToggleGroup, un dossier Scroll View… un ScrollRect.
    /// </summary>
    static readonly string[] Elements = {
        "TextInfo", "TextMessagePourJoueur",
        "MenuPrincipal/Button-NewGame|Nouvelle partie|ButtonOpenNewgamePanelClick",
        "MenuPrincipal/Button-Score|Score|ButtonOpenScorePanelClick",
        "MenuPrincipal/Button-Option|Options|ButtonOptionGameClick",
        "MenuPrincipal/Button-QuitGame|Quitter|ButtonQuitGameClick",
        "MenuPrincipal/Button-Enregistrement|Enregistrement|ButtonOpenPanelEnregistrementGameClick",
        "Panel-NewGame/TextNouvellePartie|Nouvelle partie", "Panel-NewGame/TextOrder",
        "Panel-NewGame/GroupPartie/Toggle-Normal|Normal", "Panel-NewGame/GroupPartie/Toggle-Automatique|Automatique",
        "Panel-NewGame/GroupPoints/Toggle-500Pts|500 pts", "Panel-NewGame/GroupPoints/Toggle-1000Pts|1 000 pts",
        "Panel-NewGame/GroupPoints/Toggle-1500Pts|1 500 pts", "Panel-NewGame/GroupPoints/Toggle-2000Pts|2 000 pts",
        "Panel-NewGame/GroupPoints/Toggle-5000Pts|5 000 pts", "Panel-NewGame/GroupPoints/Toggle-12Donnes|12 manches",
        "Panel-NewGame/GroupRotation/Toggle-rotationH|Horaire|PanelNewGame_ToggleSensDeRotationEnHoraire",
        "Panel-NewGame/GroupRotation/Toggle-rotationAH|Antihoraire|PanelNewGame_ToggleSensDeRotationEnAntiHoraire",
        "Panel-NewGame/Button-Ferme|Fermer|HidePanel",
        "Panel-NewGame/Button-Commencer|Commencer|PanelNewGame_ButtonClickNouvellePartie",
        "Panel-Score/TextScore|Score", "Panel-Score/TextNous|Nous", "Panel-Score/TextEux|Eux",
        "Panel-Score/TitreDetails|Détail de la manche", "Panel-Score/Scroll View Nous/TexteNous",
        "Panel-Score/Scroll View Eux/TexteEux", "Panel-Score/Scroll View Details/TexteDetails",
        "Panel-Score/Button-Continue|Continuer|ButtonModalClickContinuer",
        "Panel-Options/GroupVitesse/ToggleVitesse1|Lente|PanelOptions_ToggleSetSpeed1",
        "Panel-Options/GroupVitesse/ToggleVitesse2|Normale|PanelOptions_ToggleSetSpeed2",
        "Panel-Options/GroupVitesse/ToggleVitesse3|Rapide|PanelOptions_ToggleSetSpeed3",
        "Panel-Options/GroupSon/Toggle-SonOn|Son|PanelOptions_ToggleSonOn",
        "Panel-Options/GroupSon/Toggle-SonOff|Sans son|PanelOptions_ToggleSonOff",
        "Panel-Options/GroupMelange/ToggleMelangeChaqueDonneYes|Mélange|PanelOptions_ToggleMelangeChaqueDonneYes",
        "Panel-Options/GroupMelange/ToggleMelangeChaqueDonneNo|Sans mélange|PanelOptions_ToggleMelangeChaqueDonneNo",
        "Panel-Options/GroupMontreScore/Toggle-ScoreOn|Score en fin de manche|PanelOptions_ToggleScoreOn",
        "Panel-Options/GroupMontreScore/Toggle-ScoreOff|Sans score|PanelOptions_ToggleScoreOff",
        "Panel-Options/Button-Appliquer|Appliquer|PanelOptions_ButtonClickAppliquer",
        "Panel-Options/Button-Ferme|Fermer|HidePanel",
        "Panel-Enregistrement/InputField-Nom|Nom", "Panel-Enregistrement/InputField-Code|Code",
        "Panel-Enregistrement/TextEnregReussi",
        "Panel-Enregistrement/Button-Ferme|Fermer|HidePanel",
        "Panel-Enregistrement/Button-Enregistrer|Enregistrer|ButtonModalClickEnregistrement",
        "Panel-Enregistrement/Button-SiteEditeur|www.editeur-jeux.example|OnPointerClick",
        "Panel-Prends1/TextPrends", "Panel-Prends1/Button-Oui|Oui|ButtonModalClickOUI",
        "Panel-Prends1/Button-Non|Non|ButtonModalClickNON",
        "Panel-Prends2/TextPrends", "Panel-Prends2/Button-Carreau|Carreau|ButtonModalClickCarreau",
        "Panel-Prends2/Button-Coeur|Cœur|ButtonModalClickCoeur", "Panel-Prends2/Button-Pique|Pique|ButtonModalClickPique",
        "Panel-Prends2/Button-Trefle|Trèfle|ButtonModalClickTrefle", "Panel-Prends2/Button-Non|Non|ButtonModalClickNON",
        "Panel-Publication/TextBilan", "Panel-Publication/TextMessage", "Panel-Publication/InputField-Pseudo|Pseudo",
        "Panel-Publication/Button-Publier|Publier", "Panel-Publication/Button-Fermer|Fermer" };

    /// <summary>Vide le moteur, construit la scène et la charge ; racineDepot contient Assets/.</summary>
    public static void Construire(string racineDepot, string fichierPreferences)
    {
        // The order matters: the engine is reset first, then the paths and resources are set, then
        // the objects are built, and Moteur.ChargerScene runs only once everything the scripts
        // look up exists.
        Moteur.Reinitialiser();
        Moteur.FichierPreferences = fichierPreferences;
        // The data folder is the Assets folder under the repository root.
        Moteur.DossierDonnees = Path.Combine(racineDepot, "Assets");
        // Comme le rechargement du domaine de Unity : la partie repart arrêtée.
        Game_Principale.Gm = new ClassGameState();
        // Resources are registered before anything is built, so they are in place when the scene
        // loads.
        EnregistrerRessources();
        // The sky material is kept in Ciel so Program.Ecran can tell whether the skybox was
        // replaced later.
        RenderSettings.skybox = Ciel = Moteur.Materiau("Ciel");

        // The camera carries the camera script and the pointer; the pointer gets a 2×2 RGB texture
        // in its main field.
        GameObject camera = new GameObject("Main Camera", typeof(Camera), typeof(CameraScript), typeof(UI_Pointeur));
        // At (0, 11, -10), tilted 50° down, looking at the table from player 1's side.
        camera.transform.SetPositionAndRotation(new Vector3(0f, 11f, -10f), Quaternion.Euler(50f, 0f, 0f));
        camera.GetComponent<UI_Pointeur>().main = new Texture2D(2, 2, TextureFormat.RGB24, false);
        Jeu = new GameObject("SceneJeu", typeof(Game_Principale)).GetComponent<Game_Principale>();
        Transform table = new GameObject("Table").transform;
        // The easel sits in front of the camera at (0, 3, -6.5), rotated 320° on x and 180° on z.
        Placer("Chevalet", table, new Vector3(0f, 3f, -6.5f)).rotation = Quaternion.Euler(320f, 0f, 180f);
        // Joueur 1 devant la caméra, 2 à droite, 3 en face, 4 à gauche.
        Vector3[] sens = { Vector3.zero, -Vector3.forward, Vector3.right, Vector3.forward, -Vector3.right };
        // sens[0] is unused, so sens[j] is player j's direction; for player 2 on the right this
        // gives Position (7, 0.5, 0), Arrivee (1.3, 0.04, 0) and PositionStockage (12, -3, 0).
        // Player 1 gets no storage point.
        for (int j = 1; j <= 4; j++)
        {
            Placer("P" + j + "Position", table, sens[j] * 7f + Vector3.up * 0.5f);
            Placer("P" + j + "Arrivee", table, sens[j] * 1.3f + Vector3.up * 0.04f).gameObject.AddComponent<PArriveeScript>();
            if (j > 1) Placer("P" + j + "PositionStockage", table, sens[j] * 12f - Vector3.up * 3f);
        }
        // The Canvas comes last, just before loading, once the 3D objects exist.
        ConstruireCanvas();
        Moteur.ChargerScene();
    }

    /// <summary>
    /// Creates the Canvas and its panels, then builds each Elements line, creating missing folders
    /// on the way and wiring handlers by name, and finally fills the references the scripts would
    /// get from serialization.
    /// </summary>
    static void ConstruireCanvas()
    {
        Canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
        RectTransform zone = (RectTransform)Canvas.transform;
        // The Canvas is sized to the engine screen and centred on it, so its rect spans (0, 0) to
        // (LargeurEcran, HauteurEcran).
        zone.sizeDelta = new Vector2(Moteur.LargeurEcran, Moteur.HauteurEcran);
        zone.position = new Vector3(Moteur.LargeurEcran / 2f, Moteur.HauteurEcran / 2f, 0f);
        Interface = Canvas.AddComponent<UI_Interface>();
        UI_PublicationScore publication = Canvas.AddComponent<UI_PublicationScore>();
        // Maps each panel name to the object whose methods its elements call: the panel's own
        // script, or UI_Interface for panels without one.
        Dictionary<string, MonoBehaviour> scripts = new Dictionary<string, MonoBehaviour>();
        foreach (var (nom, script) in Panneaux)
        {
            // The branch keeps a null script out of Creer's params array.
            GameObject panneau = script == null ? Creer(nom, Canvas.transform) : Creer(nom, Canvas.transform, script);
            // The component is looked up by its type name.
            scripts[nom] = script == null ? Interface : (MonoBehaviour)panneau.transform.GetComponent(script.Name);
        }
        foreach (string ligne in Elements)
        {
            // Appending "||" guarantees at least three fields: "TextInfo" gives the path
            // "TextInfo", an empty label and an empty handler, while a full line keeps its own
            // first three fields.
            string[] champs = (ligne + "||").Split('|');
            string[] chemin = champs[0].Split('/');
            Transform parent = Canvas.transform;
            // Every segment but the last is a folder found or created under the previous one, so
            // GroupPoints is created once, with its ToggleGroup, and reused by the toggles that
            // follow it.
            for (int i = 0; i < chemin.Length - 1; i++)
                parent = parent.Find(chemin[i]) ?? Creer(chemin[i], parent).transform;
            GameObject objet = Element(chemin[chemin.Length - 1], parent, champs[1]);
            if (champs[2] == "") continue;
            // The handler target is the panel named by the first path segment; every line with a
            // handler starts with a name listed in Panneaux.
            MonoBehaviour cible = scripts[chemin[0]];
            // Bound by method name: the target's type must have a parameterless void method of
            // that name, or CreateDelegate throws.
            UnityAction appel = (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), cible, champs[2]);
            // A toggle's bool is dropped, so its handler runs on every change, on and off alike;
            // every other element with a handler is a button.
            if (objet.TryGetComponent(out Toggle toggle)) toggle.onValueChanged.AddListener(_ => appel());
            else objet.GetComponent<Button>().onClick.AddListener(appel);
        }
        // Références que la scène sérialise.
        Interface.TextInfo = Trouver<Text>("TextInfo");
        // Trouver returns null for any path that Elements does not create.
        Interface.TextMessagePourJoueur = Trouver<Text>("TextMessagePourJoueur");
        UI_PanelScore score = Trouver<UI_PanelScore>("Panel-Score");
        score.ScoreScrollRectNous = Trouver<ScrollRect>("Panel-Score/Scroll View Nous");
        score.ScoreScrollRectEux = Trouver<ScrollRect>("Panel-Score/Scroll View Eux");
        score.ZoneTexteNous = Trouver<Text>("Panel-Score/Scroll View Nous/TexteNous");
        score.ZoneTexteEux = Trouver<Text>("Panel-Score/Scroll View Eux/TexteEux");
        // The score panel keeps the details text as a GameObject, not as a Text.
        score.TexteScoreFinMene = Trouver<Text>("Panel-Score/Scroll View Details/TexteDetails").gameObject;
        // Every object made by Creer has a RectTransform, so asking for that component finds any
        // Canvas object.
        publication.fenetre = Trouver<RectTransform>("Panel-Publication").gameObject;
        publication.bilan = Trouver<Text>("Panel-Publication/TextBilan");
        publication.message = Trouver<Text>("Panel-Publication/TextMessage");
        publication.pseudo = Trouver<InputField>("Panel-Publication/InputField-Pseudo");
        publication.publier = Trouver<Button>("Panel-Publication/Button-Publier");
        publication.fermer = Trouver<Button>("Panel-Publication/Button-Fermer");
    }

    /// <summary>
    /// The kind comes from the name prefix. A button gets an Image whose sprite is cached by button
    /// name, so both Button-Ferme share one sprite, plus a child Text with the label. A toggle
    /// ("Toggle" with no dash, so ToggleVitesse1 counts) gets a Background target, a Checkmark
    /// inside it and the parent's ToggleGroup, null outside a Group folder. An input field shows
    /// its label as placeholder and types into an empty child Text. Anything else is a plain text.
    /// </summary>
    static GameObject Element(string nom, Transform parent, string libelle)
    {
        if (nom.StartsWith("Button-"))
        {
            GameObject bouton = Creer(nom, parent, typeof(Image), typeof(Button));
            Image image = bouton.GetComponent<Image>();
            image.sprite = Lutin(nom);
            bouton.GetComponent<Button>().targetGraphic = image;
            Texte("Text", bouton.transform, libelle);
            return bouton;
        }
        if (nom.StartsWith("Toggle"))
        {
            GameObject objet = Creer(nom, parent, typeof(Toggle));
            Toggle toggle = objet.GetComponent<Toggle>();
            Image fond = Creer("Background", objet.transform, typeof(Image)).GetComponent<Image>();
            toggle.targetGraphic = fond;
            toggle.graphic = Creer("Checkmark", fond.transform, typeof(Image)).GetComponent<Image>();
            toggle.group = parent.GetComponent<ToggleGroup>();
            Texte("Label", objet.transform, libelle);
            return objet;
        }
        if (nom.StartsWith("InputField-"))
        {
            GameObject objet = Creer(nom, parent, typeof(Image), typeof(InputField));
            InputField champ = objet.GetComponent<InputField>();
            champ.placeholder = Texte("Placeholder", objet.transform, libelle);
            champ.textComponent = Texte("Text", objet.transform, "");
            return objet;
        }
        return Texte(nom, parent, libelle).gameObject;
    }

    /// <summary>
    /// Creates a child named nom holding a Text set to contenu.
    /// </summary>
    static Text Texte(string nom, Transform parent, string contenu)
    {
        Text texte = Creer(nom, parent, typeof(Text)).GetComponent<Text>();
        texte.text = contenu;
        return texte;
    }

    /// <summary>
    /// Each UI object gets a RectTransform; a name starting with "Group" adds a ToggleGroup and one
    /// starting with "Scroll View" adds a ScrollRect, before any component passed in. SetParent
    /// with false keeps the local values instead of the world position.
    /// </summary>
    static GameObject Creer(string nom, Transform parent, params Type[] composants)
    {
        List<Type> types = new List<Type> { typeof(RectTransform) };
        if (nom.StartsWith("Group")) types.Add(typeof(ToggleGroup));
        if (nom.StartsWith("Scroll View")) types.Add(typeof(ScrollRect));
        GameObject objet = new GameObject(nom, types.Concat(composants).ToArray());
        objet.transform.SetParent(parent, false);
        return objet;
    }

    /// <summary>
    /// A plain 3D marker: it is parented first and then moved to the given world position, so the
    /// parent's transform does not offset it.
    /// </summary>
    static Transform Placer(string nom, Transform parent, Vector3 position)
    {
        Transform objet = new GameObject(nom).transform;
        objet.SetParent(parent, false);
        objet.position = position;
        return objet;
    }

    /// <summary>Le paquet, les images des cases et des onglets, la configuration des annonces.</summary>
    static void EnregistrerRessources()
    {
        // Five sprites registered under their resource path, made through the same cache as the
        // buttons.
        foreach (string chemin in new[] { "UI/CasesDorees/Base", "UI/CasesDorees/Coche", "UI/CasesDorees/Survol", "UI/Onglets/Actif", "UI/Onglets/Inactif" })
            Moteur.EnregistrerRessource(chemin, Lutin(chemin));
        // Announcement configuration: three materials and, for each of the three lists, four
        // meshes named so that Program.Ecran can read the shown word from the mesh name.
        ConfigurationAnnonces3D annonces = new ConfigurationAnnonces3D();
        annonces.lettres = Moteur.Materiau("Lettres");
        annonces.lumieres = Moteur.Materiau("Lumières");
        annonces.socle = Moteur.Materiau("Socle");
        string[] mots = { "Passe", "Prends", "Belote", "ReBelote" }, couleurs = { "Carreau", "Cœur", "Pique", "Trèfle" };
        // Index i matches across the lists: index 0 is Passe, Carreau and J1.
        for (int i = 0; i < 4; i++)
        {
            annonces.mots[i] = new Mesh { name = mots[i] };
            annonces.couleurs[i] = new Mesh { name = couleurs[i] };
            annonces.joueurs[i] = new Mesh { name = "J" + (i + 1) };
        }
        Moteur.EnregistrerRessource("Annonces3D/Configuration", annonces);

        // Deck template: 32 pivots stacked upward, card n at height 0.04 + 0.02n, so 0.06 for card
        // 1 and 0.68 for card 32, each holding a card object named Carte and its number.
        GameObject paquet = new GameObject("Paquet32Cartes");
        Material dos = Moteur.Materiau("Dos");
        for (int n = 1; n <= 32; n++)
        {
            Transform pivot = new GameObject("Pivot" + n).transform;
            pivot.SetParent(paquet.transform, false);
            pivot.localPosition = new Vector3(0f, 0.04f + 0.02f * n, 0f);
            GameObject objet = new GameObject("Carte" + n, typeof(MeshRenderer), typeof(AudioSource), typeof(Collider));
            objet.transform.SetParent(pivot, false);
            Carte3DObjet carte = objet.AddComponent<Carte3DObjet>();
            // value is the card number 1 to 32, the same number Program and Carte(n) use.
            carte.value = n;
            // Three face materials per card, one per style, named by style and card number.
            Material[] faces = { Moteur.Materiau("Origine" + n), Moteur.Materiau("Alternatif" + n), Moteur.Materiau("Vintage" + n) };
            // Champs privés sérialisés, que le préfabriqué remplirait.
            string[] champs = { "faceOriginale", "faceAlternative", "faceVintage" };
            // These names must match private fields of Carte3DObjet, since they are set by
            // reflection.
            for (int i = 0; i < 3; i++)
                typeof(Carte3DObjet).GetField(champs[i], BindingFlags.Instance | BindingFlags.NonPublic).SetValue(carte, faces[i]);
            // The renderer starts with the face of the first style and the shared back.
            objet.GetComponent<MeshRenderer>().sharedMaterials = new[] { faces[0], dos };
        }
        Moteur.EnregistrerRessource("Prefab/Paquet32Cartes", paquet);
    }

    // Gardées d'une construction à l'autre : les scripts les retiennent dans leurs champs statiques.
    static readonly Dictionary<string, Sprite> lutins = new Dictionary<string, Sprite>();

    /// <summary>
    /// Vignettes are 64×64 and made once per name; the dictionary is static, so repeated Construire
    /// calls get the same Sprite objects.
    /// </summary>
    static Sprite Lutin(string nom)
    {
        if (!lutins.TryGetValue(nom, out Sprite lutin)) lutins[nom] = lutin = Moteur.Vignette(nom, 64, 64);
        return lutin;
    }

    /// <summary>Composant d'un objet du Canvas, par son chemin (actif ou non).</summary>
    public static T Trouver<T>(string chemin) where T : Component
    {
        // Transform.Find accepts slash paths below the Canvas and finds inactive objects too; the
        // result is null if either the path or the component is absent.
        Transform objet = Canvas.transform.Find(chemin);
        return objet == null ? null : objet.GetComponent<T>();
    }

    /// <summary>La carte n (1 à 32) du paquet en jeu ; en ligne, celle de la copie que RenduMultijoueur anime.</summary>
    public static Carte3DObjet Carte(int n)
    {
        // The card of the online copy is used when it exists; otherwise the solo deck is asked
        // through the game object, and null comes back if neither has card n.
        GameObject carte = GameObject.Find("PaquetMultijoueur/Pivot" + n + "/Carte" + n) ?? Jeu.GameGetCarteobject(n);
        return carte == null ? null : carte.GetComponent<Carte3DObjet>();
    }
}
