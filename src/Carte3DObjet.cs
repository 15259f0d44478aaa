/*
 * Drives one playing card's 3D object in a belote table scene, and keeps the game's global phase.
 * Carte3DObjet sits on a child of the card and moves its parent, in one of three ways: iTween
 * tweens, a per-frame lerp in Update toward a shared target, or the AnimerRetournement coroutine
 * that lifts, flips and lands the card. It also swaps the card face between three decks, tints the
 * card while hovered, and sends clicks to the Game_Principale component on "SceneJeu" when player
 * 1 may play. Start must run before the movement methods, because it sets the parent reference
 * they all use. ClassGameState keeps the phase in a static field, and on each accepted change it
 * sends a method name to "SceneJeu" with SendMessage.
 */
using System.Collections;
using UnityEngine;

using UnityEngine.InputSystem;
/// <summary>
/// Script part a une carte objet - dans ce script on affecte une CARTE (voir Module_Belote.cs) a un objet de type CARTE.
/// </summary>
[System.Serializable]
public class Carte3DObjet : MonoBehaviour
{

    /// <summary>
    /// Played once at volume 0.7 through this object's AudioSource by JoueSonPoseCarte,
    /// JoueSonDistribueCarte and JoueSonRamasseCarte.
    /// </summary>
    public AudioClip SonPoseCarte;
    public AudioClip SonDistCarte;
    public AudioClip SonRamasseCarte;
    public Transform Cible;    // pour table deplacement
    public int Vitesse;       // pour table deplacement    





    public bool CarteVisible;
    public Animator anim;
    /// <summary>
    /// Card identifier passed to GameVerifieSiCarteEstJouable, GameAccepteClicCarte and
    /// SurvolEnLigne.
    /// </summary>
    public int value;
    public int positionDansLaPile;

    /// <summary>
    /// One face per deck; AppliquerJeuCartes copies the chosen one into material slot 0.
    /// </summary>
    [SerializeField] private Material faceOriginale;
    [SerializeField] private Material faceAlternative;
    [SerializeField] private Material faceVintage;
    public  Material FaceOriginale => faceOriginale;
    public Material FaceAlternative { get { return faceAlternative; } }
    public Material FaceVintage => faceVintage;

    /// <summary>
    /// Destination shared by all three Update movement modes; whichever of DeplaceCarteSurCible,
    /// RamasseCarteSurCible or DistribueCarteSurCible ran last sets it.
    /// </summary>
    private Vector3 target;
    /// <summary>
    /// Parent GameObject, assigned in Start; every move, snap and tween targets it rather than this
    /// child.
    /// </summary>
    private GameObject CarteObjet;
    private int CartePositionsurJoueur1;
    /// <summary>
    /// "SceneJeu" object found in Start; TraiteSurvol returns false while it is missing.
    /// </summary>
    private GameObject GameScript;
    private GameObject lay;
    public Texture2D cursorTexture;
    public Color HoverColor;



    public virtual void SetValeurcarte(int valeur)
    {
        value = valeur;
    }

    public virtual int RenvoieValeurCarte()
    {
        return value;
    }




    /// <summary>
    /// Looks up the Animator by type name on each call, caches it in anim, and disables it.
    /// </summary>
    public virtual void On_AnimationCarteRetourneEnd()
    {
        anim = (Animator)GetComponent("Animator");

        anim.enabled = false;
    }

    /// <summary>
    /// Worked example, pos 2: x = chevalet.x - 2 + 1, y = chevalet.y + 2, z = chevalet.z + 0.2 -
    /// 0.12; rotation lasts 2 s and the move lasts 0.5 s per slot (1 s here), so pos 0 gives a
    /// zero-length move.
    /// </summary>
    public virtual void PlaceCarteSurChevaletNonUtilise(int pos)
    {
        GameObject chevalet = GameObject.Find("Chevalet");
        GameObject cible = this.transform.parent.gameObject;

        Vector3 pos3d = new Vector3(chevalet.transform.position.x - 2.0f + (pos * 0.5f), chevalet.transform.position.y + 2.0f, chevalet.transform.position.z + 0.2f + (0.06f * -pos));
        Vector3 rotation = (chevalet.transform.eulerAngles);

        CartePositionsurJoueur1 = pos;

        iTween.RotateTo(cible, iTween.Hash("rotation", rotation, "islocal", false, "time", 2));
        iTween.MoveTo(cible, iTween.Hash("position", pos3d, "movetopath", true, "islocal", true, "time", (0.5f * pos)));
    }


    /// <summary>
    /// Fans the card among as many slots as Belote.Joueur_Main1 holds at call time.
    /// </summary>
    public virtual void PlaceCarteSurChevalet(int pos)
    {
        GameObject chevalet = GameObject.Find("Chevalet");
        PlaceSurEventail(chevalet.transform, pos, Belote.Joueur_Main1.Count);
    }

    /// <summary>
    /// EventailCartes.Calculer returns the world pose for slot pos out of nombre; clearing the
    /// Update flags and stopping tweens first keeps an older lerp or tween from fighting this
    /// placement.
    /// </summary>
    internal void PlaceSurEventail(Transform chevalet, int pos, int nombre, bool animer = true)
    {
        EventailCartes.Calculer(chevalet, CarteObjet.transform,
                                GetComponent<Renderer>(), pos, nombre,
                                out Vector3 pos3d, out Quaternion rotation);
        CartePositionsurJoueur1 = pos;

        // Un survol encore en vol ne doit plus arrêter ce placement.
        Bouge = false;
        Ramasse = false;
        Distribue = false;
        iTween.Stop(CarteObjet);

        // With animer false the pose is set in one frame with no tween.
        if (!animer)
        {
            CarteObjet.transform.SetPositionAndRotation(pos3d, rotation);
            return;
        }

        // Rotation and move both take 0.3 s with the same easing, so they finish together.
        iTween.RotateTo(CarteObjet, iTween.Hash(
            "rotation", rotation.eulerAngles, "islocal", false,
            "time", 0.3f, "easeType", "easeOutCubic"));
        iTween.MoveTo(CarteObjet, iTween.Hash(
            "position", pos3d, "islocal", false,
            "time", 0.3f, "easeType", "easeOutCubic"));
    }


    /// <summary>
    /// numJoueur must be 1 to 4, because any other value leaves _posJoueur null. The target is
    /// offset by the hand size: with 7 cards in hand, x gets +7 and y gets +1 (7 / 5 in integer
    /// division), so every five cards start a higher row.
    /// </summary>
    public virtual void DistribueCarte(int numJoueur)
    {
        //- Get Joueur position (:) gObjJoueur<i>Pos
        //- Get Joueur main correspondant
        GameObject _posJoueur = null;
        int cartesEnMain = Belote.RenvoieTableauMain(numJoueur).Count;
        int etages = (cartesEnMain / 5);
        if (numJoueur == 1) { _posJoueur = GameObject.Find("P1Position"); }
        if (numJoueur == 2) { _posJoueur = GameObject.Find("P2Position"); }
        if (numJoueur == 3) { _posJoueur = GameObject.Find("P3Position"); }
        if (numJoueur == 4) { _posJoueur = GameObject.Find("P4Position"); }

        Vector3 tmpGPos = new Vector3(
                          _posJoueur.transform.position.x + cartesEnMain,
                          _posJoueur.transform.position.y + etages,
                          _posJoueur.transform.position.z
                         );

        //-  faire bouger la carte vers le joueur .. animation + bruit de deplacement
        DistribueCarteSurCible(tmpGPos);

        // A chaque carte positionée sur la cible du joueur (0,1,2,3)on fait disparaitre la carte
        if (numJoueur != 1) StartCoroutine(DeplaceCartesAdversaireSurEmplacementStockage(numJoueur));  // comprend l'attente nécessaire à  la distribution de la carte

    }



    /// <summary>
    /// Only players 2 to 4 have a storage spot; for player 1, CibleDest would stay null, but
    /// DistribueCarte never starts this coroutine for that player.
    /// </summary>
    public virtual IEnumerator DeplaceCartesAdversaireSurEmplacementStockage(int numJoueur)
    {
         GameObject CibleDest = null;

        if (numJoueur == 2) CibleDest = GameObject.Find("P2PositionStockage");
        if (numJoueur == 3) CibleDest = GameObject.Find("P3PositionStockage");
        if (numJoueur == 4) CibleDest = GameObject.Find("P4PositionStockage");

        // The one-second wait lets the Update-driven deal movement run before the card is snapped
        // to storage.
        yield return new WaitForSeconds(1.0f);

        Vector3 destination = CibleDest.transform.position;
        if (numJoueur != 1) PositioneCarte(destination);
    }

    public virtual void JoueSonPoseCarte()
    {
        GetComponent<AudioSource>().PlayOneShot(SonPoseCarte, 0.7f);
    }
    public virtual void JoueSonDistribueCarte()
    {
        GetComponent<AudioSource>().PlayOneShot(SonDistCarte, 0.7f);
    }
    public virtual void JoueSonRamasseCarte()
    {
        GetComponent<AudioSource>().PlayOneShot(SonRamasseCarte, 0.7f);
    }
    /// <summary>
    /// Snaps the card to the player's P&lt;n&gt;Position, then starts the Update lerp toward
    /// P&lt;n&gt;Arrivee; the pose sound plays when Update sees the card within 1 unit. Numbers
    /// other than 1 to 4 do nothing.
    /// </summary>
    public virtual void JoueCarteDepuisPosition(int numJoueur)
    {
        GameObject _posJoueur = null;

        //- Get Joueur position (:) gObjJoueur<i>Pos
        if (numJoueur == 1)
        {
            _posJoueur = GameObject.Find("P1Position");
            CarteObjet.transform.position = _posJoueur.transform.position;

            GameObject Cible1Dest = GameObject.Find("P1Arrivee");
            DeplaceCarteSurCible(Cible1Dest.transform.position);
        }

        if (numJoueur == 2)
        {
            _posJoueur = GameObject.Find("P2Position");
            CarteObjet.transform.position = _posJoueur.transform.position;

            GameObject Cible2Dest = GameObject.Find("P2Arrivee");
            DeplaceCarteSurCible(Cible2Dest.transform.position);
        }

        if (numJoueur == 3)
        {
            _posJoueur = GameObject.Find("P3Position");
            CarteObjet.transform.position = _posJoueur.transform.position;

            GameObject Cible3Dest = GameObject.Find("P3Arrivee");
            DeplaceCarteSurCible(Cible3Dest.transform.position);
        }

        if (numJoueur == 4)
        {
            _posJoueur = GameObject.Find("P4Position");
            CarteObjet.transform.position = _posJoueur.transform.position;

            GameObject Cible4Dest = GameObject.Find("P4Arrivee");
            DeplaceCarteSurCible(Cible4Dest.transform.position);
        }
    }

    /// <summary>
    /// Order matters: the renderer, property block and base colours must exist before
    /// AppliquerJeuCartes, which writes couleursInitiales[0] and reapplies the hover tint.
    /// HoverColor is reset to yellow here whatever the inspector held.
    /// </summary>
    public virtual void Start()
    {
        CarteObjet = transform.parent.gameObject;
        Bouge = false;
        Ramasse = false;
        HoverColor = Color.yellow;

        renduCarte = GetComponent<Renderer>();
        teinteSurvol = new MaterialPropertyBlock();

        // Base colour of each material slot, kept so the hover tint can multiply it and later
        // restore it.
        var matériaux = renduCarte.sharedMaterials;
        couleursInitiales = new Color[matériaux.Length];
        for (var index = 0; index < matériaux.Length; index++)
        {
            couleursInitiales[index] = matériaux[index].color;
        }

        // Applies the deck choice stored in JeuCartes.Choix.
        AppliquerJeuCartes(JeuCartes.Choix);
        GameScript = GameObject.Find("SceneJeu");
    }

    public virtual void OnMouseUp()
    {
    }

    public void AnnuleAnimationsEnCours()
    {
        // Halts any coroutine started on this component; RestaurerOmbre then puts back a shadow
        // mode that a halted flip may have left off.
        StopAllCoroutines();
        RestaurerOmbre();

        if (CarteObjet != null)
        {
            iTween.Stop(CarteObjet);
        }

        Bouge = false;
        Ramasse = false;
        Distribue = false;
    }

    /// <summary>
    /// Pulls the card 3 units along z over 0.5 s with easeInBack, then turns it to face up (z =
    /// 180) toward P1Arrivee over 3 s; the pose sound plays 1.5 s after the start, before the move
    /// ends.
    /// </summary>
    public virtual IEnumerator JoueCarteJoueur1()
    {
        GameObject Cible1Dest = GameObject.Find("P1Arrivee");
        Vector3 rotation = new Vector3(Cible1Dest.transform.eulerAngles.x, Cible1Dest.transform.eulerAngles.y, 180);

        iTween.MoveBy(CarteObjet, iTween.Hash("z", -3, "time", 0.5f, "easeType", "easeInBack", "loopType", "none", "delay", 0));
        yield return new WaitForSeconds(0.5f);

        iTween.RotateTo(CarteObjet, rotation, 3.0f);
        iTween.MoveTo(CarteObjet, iTween.Hash("position", Cible1Dest.transform.position, "movetopath", true, "islocal", true, "time", 3));

        yield return new WaitForSeconds(1.0f);
        JoueSonPoseCarte();
    }

    public virtual void OnMouseOver()
    {
    }





    /// <summary>
    /// Each flag makes Update lerp the parent toward target; Update checks all three, so more than
    /// one can be active in the same frame.
    /// </summary>
    private bool Distribue;
    /// <summary>
    /// Lerp factor per frame is deltaTime × 5: at 60 fps the card covers about 8% of the remaining
    /// distance each frame, slowing as it nears the target.
    /// </summary>
    private float VitesseDeplace;
    private bool Ramasse;
    private bool Bouge;
    private Renderer renduCarte;
    /// <summary>
    /// Non-null only while a flip has this renderer's shadows off; it holds the renderer whose mode
    /// ombreAvantRetournement must restore.
    /// </summary>
    private Renderer renduRetournement;
    private UnityEngine.Rendering.ShadowCastingMode ombreAvantRetournement;
    /// <summary>
    /// A single block, reused for every material slot in turn.
    /// </summary>
    private MaterialPropertyBlock teinteSurvol;
    private Color[] couleursInitiales;

    public bool EstSurvolee { get; private set; }

    public void AppliquerJeuCartes(bool alternatif)
    {
        AppliquerJeuCartes(alternatif ? TypeJeuCartes.Alternatif : TypeJeuCartes.Origine);
    }

    /// <summary>
    /// Vintage picks faceVintage, Alternatif picks faceAlternative, and any other choice picks
    /// faceOriginale. When the picked material is null, nothing changes.
    /// </summary>
    public void AppliquerJeuCartes(TypeJeuCartes choix)
    {
        if (renduCarte == null)
        {
            renduCarte = GetComponent<Renderer>();
        }

        Material matJeu = choix == TypeJeuCartes.Vintage ? faceVintage : faceOriginale;
        if (choix == TypeJeuCartes.Alternatif)
        {
            matJeu = faceAlternative;
        }

        if (matJeu == null)
        {
            return;
        }

        // sharedMaterials returns a copy of the array, so the edited array must be assigned back
        // for the swap to take effect.
        var matériaux = renduCarte.sharedMaterials;
        matériaux[0] = matJeu;
        renduCarte.sharedMaterials = matériaux;

        // La face de la carte et sa couleur initiale changent ensemble.
        if (couleursInitiales != null && couleursInitiales.Length > 0)
        {
            // Before Start, couleursInitiales is null and this is skipped; afterwards, the hover
            // tint uses the new face's colour, and any active hover is redrawn.
            couleursInitiales[0] = matJeu.color;
            AppliqueSurvol(EstSurvolee);
        }
    }

    /// <summary>
    /// Writes "_Color" per slot through the property block, leaving the shared materials untouched.
    /// Example: a white base times Color.yellow (1, 0.92, 0.016) gives yellow; when actif is false,
    /// the stored base colour comes back.
    /// </summary>
    private void AppliqueSurvol(bool actif)
    {
        if (renduCarte == null)
        {
            return;
        }

        for (var index = 0; index < couleursInitiales.Length; index++)
        {
            renduCarte.GetPropertyBlock(teinteSurvol, index);
            teinteSurvol.SetColor("_Color",
                actif ? couleursInitiales[index] * HoverColor : couleursInitiales[index]);
            renduCarte.SetPropertyBlock(teinteSurvol, index);
        }
    }

    /// <summary>
    /// Does nothing when no hover is shown, so repeated calls are cheap.
    /// </summary>
    public void RetireSurvol()
    {
        if (!EstSurvolee)
        {
            return;
        }

        AppliqueSurvol(false);
        EstSurvolee = false;
    }

    /// <summary>
    /// Survol en ligne : indique si la carte est survolée dans ma main
    /// et remplace alors le survol local.
    /// </summary>
    internal System.Func<int, bool, bool> SurvolEnLigne { get; set; }

    /// <summary>
    /// Returns whether the card is hovered as playable. When SurvolEnLigne is set, it alone decides
    /// hover and clicks. Otherwise the card highlights only when no menu panel is visible, player 1
    /// is to play and the game accepts the card. A left-button release in the same frame either
    /// plays the card or shows the reason it cannot be played.
    /// </summary>
    public bool TraiteSurvol(bool accepterClic)
    {
        if (SurvolEnLigne != null)
        {
            // The delegate receives the card value and accepterClic, and handles any click itself.
            bool surMaMain = SurvolEnLigne(value, accepterClic);

            if (surMaMain && !EstSurvolee)
            {
                AppliqueSurvol(true);
            }

            if (!surMaMain)
            {
                RetireSurvol();
            }

            EstSurvolee = surMaMain;
            return surMaMain;
        }

        if (GameScript == null || CarteObjet == null)
        {
            return false;
        }

        var game = GameScript.GetComponent<Game_Principale>();

        // A missing panel reference counts like an open menu: no hover and no click.
        if (UI_Interface.PanelNewGame == null || UI_Interface.PanelOptions == null ||
            UI_Interface.PanelScore == null || UI_Interface.PanelEnregistrement == null)
        {
            RetireSurvol();
            return false;
        }

        bool menus = UI_Interface.PanelNewGame.GetComponent<UI_PanelNewGame>().visible ||
                     UI_Interface.PanelOptions.GetComponent<UI_PanelOptions>().visible ||
                     UI_Interface.PanelScore.GetComponent<UI_PanelScore>().visible ||
                     UI_Interface.PanelEnregistrement.GetComponent<UI_PanelEnregistrement>().visible;

        // Les cartes physiques ne sont actives que lorsque la carte du joueur 1 est attendue.
        bool reponseJoueur1Attendue = Belote.jeu_JoueurEnCours == 1 && game.AttendCarteJoueur1;
        if (menus || !reponseJoueur1Attendue)
        {
            RetireSurvol();
            return false;
        }

        // A card still moving under Bouge gets a non-empty reason, so it counts as unplayable; an
        // empty string from the game means playable.
        string motif = Bouge ? "Carte en déplacement" : game.GameVerifieSiCarteEstJouable(value);
        bool jouable = motif == "";

        if (jouable)
        {
            AppliqueSurvol(true);
            EstSurvolee = true;
        }
        else
        {
            // Une carte en déplacement ou invalide ne conserve aucun état courant.
            RetireSurvol();
        }

        // Mouse.current is null when no mouse is present, so clicks are then ignored.
        if (accepterClic && Mouse.current != null &&
            Mouse.current.leftButton.wasReleasedThisFrame)
        {
            if (jouable)
            {
                game.GameAccepteClicCarte(CarteObjet, value);
            }
            else
            {
                game.GameAfficheMessagePeutOuPasJouer(motif);
            }
        }

        return jouable;
    }

    // Levée de la carte, retournement puis descente jusqu'à l'arrivée.
    internal System.Collections.IEnumerator AnimerRetournement(
        float levee, float rotation, float descente, Vector3? arrivee = null)
    {
        // Moves the parent pivot; this local renderer hides the renduCarte field inside the
        // coroutine.
        Transform pivot = transform.parent;
        var renduCarte = GetComponent<Renderer>();
        Vector3 depart = pivot.position;
        // With no arrivee the card flips in place; the apex is measured from the destination, not
        // the start.
        Vector3 destination = arrivee ?? depart;
        Vector3 sommet = destination + Vector3.up * 2.65f;
        Quaternion dos = pivot.rotation;
        Quaternion face = TrajetCartesTable.FaceRetournee;

        // Si une nouvelle animation interrompt la précédente, elle récupère d'abord l'ombre
        // normale et mémorise son propre réglage avant de le masquer pendant le vol.
        RestaurerOmbre();
        renduRetournement = renduCarte;
        ombreAvantRetournement = renduCarte.shadowCastingMode;
        renduCarte.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;

        // The finally restores the shadow mode whether the loops complete or the iterator is
        // disposed early.
        try
        {
            float t = 0.0f;
            // A levee of 0 or less skips the lift, and the next phase then starts from the apex.
            while (t < levee)
            {
                pivot.position = Vector3.Lerp(depart, sommet,
                    Mathf.SmoothStep(0.0f, 1.0f, t / levee));
                yield return null;
                t += Time.deltaTime;
            }

            // Descent starts at 35% of the rotation time. Example: rotation 1, descente 0.8:
            // descent runs from 0.35 to 1.15, so the total is max(1, 1.15) = 1.15 s.
            float dureeTotale = Mathf.Max(rotation, rotation * 0.35f + descente);
            t = 0.0f;
            // La descente commence pendant la rotation.
            while (t < dureeTotale)
            {
                float angle = Mathf.SmoothStep(0.0f, 1.0f, Mathf.Clamp01(t / rotation));
                float position = Mathf.SmoothStep(
                    0.0f,
                    1.0f,
                    Mathf.Clamp01((t - rotation * 0.35f) / descente)
                );
                pivot.SetPositionAndRotation(
                    Vector3.Lerp(sommet, destination, position),
                    Quaternion.Slerp(dos, face, angle)
                );
                yield return null;
                t += Time.deltaTime;
            }

            // The final set lands the card exactly on destination and face, whatever the last
            // frame's timing left.
            pivot.SetPositionAndRotation(destination, face);
        }
        finally
        {
            RestaurerOmbre();
        }
    }

    /// <summary>
    /// Clearing renduRetournement makes a second call a no-op, so an older saved mode is never
    /// applied again.
    /// </summary>
    private void RestaurerOmbre()
    {
        if (renduRetournement == null)
        {
            return;
        }

        renduRetournement.shadowCastingMode = ombreAvantRetournement;
        renduRetournement = null;
    }

    /// <summary>
    /// Face down is rotation (0, 0, 0); face up uses z = 180, as in JoueCarteJoueur1 and
    /// RetourneCarteFaceVersLeHaut.
    /// </summary>
    public virtual void RetourneCarteFaceVersLebas()
    {
        Vector3 rotation = new Vector3(0, 0, 0);
        iTween.RotateTo(CarteObjet, iTween.Hash("rotation", rotation, "time", 1));
    }

    /// <summary>
    /// Starts after a 1 s delay and takes 2 s.
    /// </summary>
    public virtual void RetourneCarteFaceVersLeHaut()
    {
        Vector3 rotation = new Vector3(0, 0, 180);
        iTween.RotateTo(CarteObjet, iTween.Hash("rotation", rotation, "time", 2, "delay", 1));
    }

    public virtual void PositioneCarte(Vector3 V3)
    {
        CarteObjet.transform.position = V3;
    }
    /// <summary>
    /// Update plays the pose sound on arrival, not here.
    /// </summary>
    public virtual void DeplaceCarteSurCible(Vector3 pos)
    {
        target = pos;
        Bouge = true;
    }


    /// <summary>
    /// The pickup sound plays at once; Update then moves the card only in x and z.
    /// </summary>
    public virtual void RamasseCarteSurCible(Vector3 pos)
    {
        target = pos;
        Ramasse = true;
        JoueSonRamasseCarte();
    }

    public virtual void DistribueCarteSurCible(Vector3 pos)
    {
        target = pos;
        Distribue = true;
        JoueSonDistribueCarte();
    }

    /// <summary>
    /// Each mode stops once within 1 unit of its target, with no final snap, so the card can rest
    /// up to 1 unit short.
    /// </summary>
    public virtual void Update()
    {
        if (Distribue)
        {
            float distance = Vector3.Distance(target, CarteObjet.transform.position);
            if (distance < 1.0f)
            {
                Distribue = false;
            }
            else
            {
                CarteObjet.transform.position = Vector3.Lerp(CarteObjet.transform.position, target,
                    Time.deltaTime * VitesseDeplace);
            }
        }


        if (Bouge)
        {
            float distance = Vector3.Distance(target, CarteObjet.transform.position);
            if (distance < 1.0f)
            {
                Bouge = false;
                JoueSonPoseCarte();
            }
            else
            {
                CarteObjet.transform.position = Vector3.Lerp(CarteObjet.transform.position, target,
                    Time.deltaTime * VitesseDeplace);
            }
        }


        if (Ramasse)
        {
            // Keeps the current height: a card at y = 3 heading to a target at y = 0 slides
            // horizontally at y = 3.
            Vector3 target2 = new Vector3(target.x, CarteObjet.transform.position.y, target.z);
            float distance = Vector3.Distance(target2, CarteObjet.transform.position);
            if (distance < 1.0f)
            {
                Ramasse = false;
            }
            else
            {
                CarteObjet.transform.position = Vector3.Lerp(CarteObjet.transform.position, target2,
                    Time.deltaTime * VitesseDeplace);
            }
        }
    }

    public Vector2 hotspot = Vector2.zero;


    /// <summary>
    /// Clears the hover only when UI_Pointeur.Instance is null; otherwise the hover state is left
    /// as it is.
    /// </summary>
    public virtual void OnMouseExit()
    {
        if (UI_Pointeur.Instance == null)
        {
            RetireSurvol();
        }
    }

    /// <summary>
    /// Constructeur par défaut de Carte3DObjet.
    /// </summary>
    public Carte3DObjet()
    {
        // Private and not serialised, so this default of 5 is the lerp speed Update uses.
        VitesseDeplace = 5.0f;
    }
}

/// <summary>
/// Script part. Module GAME STATE - class game state  Class ClassGameState
/// </summary>
[System.Serializable]
public class ClassGameState
{
    /// <summary>
    /// ChangeGameState has no case for InterrogationJoueur1, AttenteReponseInterrogationJoueur1,
    /// Annonces, Choisis_Carte_Joueur1 or MontrePlis, so entering those phases sends nothing.
    /// </summary>
    public enum PhaseType
    {
        Phase_Stop,
        Phase_NouvelleMene,
        Phase_PartieFinie,
        Phase_DonneFinie,
        Phase_PlaceLescartesJoueur_1,
        Phase_PlaceLescartesJoueur_1ApresChoixAtout,
        Phase_Distribue_5,
        Phase_InterrogationJoueur1,
        Phase_AttenteReponseInterrogationJoueur1,
        Phase_ChoisiQuiPrend,
        Phase_Distribue_3,
        Phase_Annonces,
        Phase_Choisis_Carte_Joueur1,
        Phase_JeuEncours,
        Phase_RammassePlis,
        Phase_MontrePlis,
        Phase_Erreur
    }
    /// <summary>
    /// Static, so every instance shares one phase; constructing any instance resets it to
    /// Phase_Stop.
    /// </summary>
    public static PhaseType jeu_PhaseType;

    GameObject GamePrincipale;

    /// <summary>
    /// Constructeur par défaut de ClassGameState.
    /// </summary>
    public ClassGameState()
    {
        jeu_PhaseType = PhaseType.Phase_Stop;
    }

    /// <summary>
    /// Exécute la traitement «  ChangeGameState ».
    /// </summary>
    public virtual void ChangeGameState()
    {
        // Looked up on every call; SendMessage calls the named method on the components of
        // "SceneJeu".
        GamePrincipale = GameObject.Find("SceneJeu");

        switch (jeu_PhaseType)
        {
            case PhaseType.Phase_Stop:
                Debug.Log("<color=blue>Game Manager --> Phase  Stoppé</color>");
                GamePrincipale.SendMessage("GameInterruptionDePartieEncours");
                break;

            case PhaseType.Phase_NouvelleMene:
                Debug.Log("<color=blue>Game Manager --> Phase Nouvelle mène</color>");
                GamePrincipale.SendMessage("GameNouvelleDonne");
                break;

            case PhaseType.Phase_Distribue_5:
                Debug.Log("<color=blue>Game Manager --> Phase Distribue 5 cartes</color>");
                GamePrincipale.SendMessage("GameDistribue5CartesSurJoueurs");
                break;

            case PhaseType.Phase_PlaceLescartesJoueur_1:
                Debug.Log("<color=blue>Game Manager --> Phase Montre Les 5 cartes du J1</color>");
                GamePrincipale.SendMessage("GamePlace5cartesJ1");
                break;

            case PhaseType.Phase_ChoisiQuiPrend:
                Debug.Log("<color=blue>Game Manager --> Phase Choisi le preneur</color>");
                GamePrincipale.SendMessage("GameChoisiPreneur");
                break;

            case PhaseType.Phase_Distribue_3:
                Debug.Log("<color=blue>Game Manager --> Phase Distribue 3</color>");
                GamePrincipale.SendMessage("GameDistribue3CartesSurJoueurs");
                break;

            case PhaseType.Phase_PlaceLescartesJoueur_1ApresChoixAtout:
                Debug.Log("<color=blue>Game Manager --> Phase Montre Les 3 cartes du J1</color>");
                GamePrincipale.SendMessage("GamePlace3cartesJ1");
                break;

            case PhaseType.Phase_JeuEncours:
                Debug.Log("<color=blue>Game Manager --> Phase jeu en Cours</color>");
                GamePrincipale.SendMessage("GamejeuEncours");
                break;

            case PhaseType.Phase_RammassePlis:
                Debug.Log("<color=blue>Game Manager --> Phase jeu Ramasse pli</color>");
                GamePrincipale.SendMessage("GameRamassePlis");
                break;

            case PhaseType.Phase_DonneFinie:
                Debug.Log("<color=blue>Game Manager --> Phase Fin de la Mene (Donne finie)</color>");
                GamePrincipale.SendMessage("GameMeneFinie");
                break;

            // Only logs; no message is sent for the end of the game.
            case PhaseType.Phase_PartieFinie:
                Debug.Log("<color=blue>Game Manager --> Phase Fin de la partie </color>");
                break;

            case PhaseType.Phase_Erreur:
                GamePrincipale.SendMessage("GameInterruptionDePartieEncours");
                break;
        }
    }

    /// <summary>
    /// Exécute la traitement «  GetGameState ».
    /// </summary>
    public virtual PhaseType GetGameState()
    {
        return jeu_PhaseType;
    }

    /// <summary>
    /// Exécute la traitement «  SetGameState ».
    /// </summary>
    public virtual void SetGameState(PhaseType PhT)
    {
        // Setting the current phase again does nothing, so the handler is not triggered twice.
        // From Phase_Stop only Phase_NouvelleMene is accepted: Stop → JeuEncours is logged and
        // ignored, while Stop → NouvelleMene sends GameNouvelleDonne.
        if (jeu_PhaseType == PhT) return;

        if (jeu_PhaseType == PhaseType.Phase_Stop && PhT != PhaseType.Phase_NouvelleMene)
        {
            Debug.Log("Sur Game Manager SetGameState mais partie Stoppée");
            return;
        }

        jeu_PhaseType = PhT;
        ChangeGameState();
    }
}
