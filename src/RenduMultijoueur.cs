/*
 * Turns a stream of server views of a four-seat card game into 3D table animations, and keeps a
 * small record of an online score to publish. Recevoir drops views that are not newer and queues
 * the rest for one draining coroutine. A new deal rebuilds the deck, then either animates the cut
 * and deal or snaps to a reconstructed snapshot. Later views replay only events newer than the
 * last shown view. Shared lists track the local hand, the current trick and each team's won cards,
 * and Effacer resets them all. The score class checks its numbers once and allows one send at a
 * time.
 */
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;

// Représentation 3D en ligne: cette couche n'anime que des vues confirmées par le serveur.
internal sealed class RenduMultijoueur
{
    private static readonly Quaternion Face = TrajetCartesTable.FaceRetournee;
    /// <summary>
    /// Row index is the trump value atout; a suit's position in the row sets its place in the
    /// sorted hand, so atout must stay between 0 and 4.
    /// </summary>
    private static readonly int[][] OrdreCouleurs = { new[] { 1, 3, 2, 4 }, new[] { 3, 2, 4, 1 }, new[] { 3, 1, 4, 2 }, new[] { 2, 4, 1, 3 }, new[] { 1, 3, 2, 4 } };
    private readonly MonoBehaviour hote;
    /// <summary>
    /// Hover callback handed to every face card; it is cleared again in Effacer.
    /// </summary>
    private readonly System.Func<int, bool, bool> survol;
    /// <summary>
    /// Called after each view has fully played, once tourVisible is updated.
    /// </summary>
    private readonly System.Action changement;
    private readonly Queue<UI_Multijoueur.Message> vues = new Queue<UI_Multijoueur.Message>();
    /// <summary>
    /// Face cards are indexed by card value, so slot 0 stays empty and values run from 1 to 32.
    /// </summary>
    private readonly Carte3DObjet[] cartes = new Carte3DObjet[33];
    /// <summary>
    /// Face-down deck copies; the top of the deck is pile[restant - 1], and dealing takes from the
    /// end.
    /// </summary>
    private readonly Carte3DObjet[] pile = new Carte3DObjet[32];
    private readonly Transform[] origines = new Transform[4], arrivees = new Transform[4];
    /// <summary>
    /// Team 0 is the local seat and its partner (relative places 0 and 2), and team 1 is places 1
    /// and 3.
    /// </summary>
    private readonly List<Carte3DObjet> pli = new List<Carte3DObjet>(4), gagnes0 = new List<Carte3DObjet>(32), gagnes1 = new List<Carte3DObjet>(32);
    private readonly List<int> main = new List<int>(8);
    private Transform table;
    /// <summary>
    /// Set when all 32 cards end up stacked in the centre, so the next deal slides the deck from
    /// there to the dealer instead of placing it directly.
    /// </summary>
    private bool paquetRassemble;
    private Game_Principale jeu;
    private GameObject racine, paquetSolo;
    private Transform chevalet;
    private Coroutine sequence;
    private UI_Multijoueur.Message precedente;
    /// <summary>
    /// dernierTour filters incoming views, while tourVisible lags behind it until a view's
    /// animations finish.
    /// </summary>
    private long dernierTour = -1, tourVisible = -1;
    private int restant, atout;
    private Vector3 positionPile;
    internal UI_Multijoueur.Message VueAffichee => precedente;
    internal bool Pret(long tour) => tour == tourVisible; // Faux tant que toutes les animations de cette vue ne sont pas terminées.
    internal Renderer RenduRetournee(int numero) => numero >= 1 && numero < cartes.Length ? cartes[numero]?.GetComponent<Renderer>() : null;
    /// <summary>
    /// Needs at least one card left in the deck, because the turned card is laid out relative to
    /// the current top card.
    /// </summary>
    private Vector3 PositionRetournee(Carte3DObjet carte) => TrajetCartesTable.PositionCarteRetournee(carte, pile[restant - 1]);
    internal RenduMultijoueur(MonoBehaviour hote, System.Func<int, bool, bool> survol, System.Action changement)
    { this.hote = hote; this.survol = survol; this.changement = changement; }

    // Les animations sont produites après le serveur: aucune action du client ne peut devancer la décision publiée.
    internal void Recevoir(UI_Multijoueur.Message vue)
    {
        // Stale or repeated views are ignored, so a view is animated at most once.
        if (vue.partie.tour <= dernierTour)
            return;
        dernierTour = vue.partie.tour;
        vues.Enqueue(vue);
        // Only one coroutine drains the queue; views that arrive while it runs are picked up by
        // its while loop.
        if (sequence == null) sequence = hote.StartCoroutine(JouerVues());
    }
    /// <summary>
    /// Gives a seat relative to the local player, where 0 is the local seat; for example seat 1
    /// seen from seat 3 gives (1 - 3 + 4) % 4 = 2, the seat opposite.
    /// </summary>
    private static int Place(int siege, int local) => (siege - local + 4) % 4;
    private static GameObject Pivot(Carte3DObjet carte) => carte.transform.parent.gameObject;
    private IEnumerator JouerVues()
    {
        // Waits one frame before doing anything, and builds the scene objects lazily on the first
        // view.
        yield return null;
        if (racine == null) { Initialiser(); yield return null; }
        while (vues.Count > 0)
        {
            var vue = vues.Dequeue();
            UI_Multijoueur.Partie p = vue.partie;
            // Any direction other than -1 or 1 falls back to 1.
            var evenements = p.evenements ?? System.Array.Empty<UI_Multijoueur.Evenement>(); int sens = (p.sens == -1 || p.sens == 1) ? p.sens : 1;
            int[] mainConfirmee = vue.prive?.main ?? System.Array.Empty<int>();
            // Treated as a new deal when nothing has been shown yet or the deal number changed;
            // otherwise only events with a turn above the last shown view are replayed.
            if (precedente == null || precedente.partie.donne != p.donne)
            {
                // Début de donne: animer les seuls événements confirmés par le serveur, jamais un seat adverse comme face visible.
                yield return DebutDonne(Place(p.donneur, vue.siege)); atout = p.atout;
                // The cut size depends on the deal number: deal 5 gives 12 + 5 % 9 = 17 cards
                // lifted. The cut is done by the seat one step before the dealer in the playing
                // direction.
                if (p.phase == "prise" && evenements.Length == 0)
                { int coupe = 12 + p.donne % 9; yield return CouperPaquet(Place(p.donneur, vue.siege), Place(ReglesIA.Suivant(p.donneur, -sens), vue.siege), coupe); yield return DistribuerDebut(mainConfirmee, p.retournee, p.donneur, vue.siege, sens); }
                else Reconstituer(vue, mainConfirmee, evenements);
            }
            else foreach (var e in evenements) if (e.tour > precedente.partie.tour)
            {
                // Relative place plus one is the 1-based player index expected by the message
                // display.
                int place = Place(e.siege, vue.siege);
                switch (e.type)
                {
                    case "passe": jeu.GameAnnimMessageJoueur(place + 1, "Passe"); yield return new WaitForSeconds(1.4f); break;
                    // The trump is updated before the second deal so the fan sorts the completed
                    // hand by the new suit.
                    case "prend": jeu.GameAnnimMessageJoueur(place + 1, p.tourPrise != 2 ? "Prends" : Belote.CoulStr(e.valeur)); yield return new WaitForSeconds(1.25f); atout = e.valeur; yield return DistribuerFin(mainConfirmee, p.retournee, p.donneur, e.siege, vue.siege, sens); break;
                    case "belote": jeu.GameAnnimMessageJoueur(place + 1, "Belote"); break;
                    case "rebelote": jeu.GameAnnimMessageJoueur(place + 1, "ReBelote"); break;
                    case "carte": yield return Poser(e.valeur, place); break;
                    case "pli": yield return Ramasser(place); break;
                }
            }
            // Pret(p.tour) only becomes true here, after every animation of the view has
            // completed.
            precedente = vue; tourVisible = p.tour; changement();
        }
        sequence = null;
    }

    private void Initialiser()
    {
        // Hides the single-player deck, the grandparent of card 1, so only this renderer's copy is
        // visible until Effacer shows it again.
        jeu = Object.FindAnyObjectByType<Game_Principale>(); jeu.GameFabricationDesCartes();
        paquetSolo = jeu.GameGetCarteobject(1).transform.parent.parent.gameObject; paquetSolo.SetActive(false);
        racine = Object.Instantiate(Resources.Load<GameObject>("Prefab/Paquet32Cartes")); racine.name = "PaquetMultijoueur";
        // Colliders start disabled; Eventail turns them on only for cards in the local hand.
        foreach (var c in racine.GetComponentsInChildren<Carte3DObjet>(true)) { cartes[c.value] = c; c.SurvolEnLigne = survol; ChoisirCollider(c, false); }
        for (int i = 0; i < pile.Length; i++)
        {
            // Each deck card is a copy of card 1's pivot under the new root, so Effacer destroys
            // it along with the root.
            var clone = Object.Instantiate(Pivot(cartes[1]), racine.transform);
            clone.name = "Dos " + (i + 1);
            pile[i] = clone.GetComponentInChildren<Carte3DObjet>(true); ChoisirCollider(pile[i], false);
        }
        table = GameObject.Find("Table").transform;
        for (int i = 0; i < 4; i++) { origines[i] = GameObject.Find("P" + (i + 1) + "Position").transform; arrivees[i] = GameObject.Find("P" + (i + 1) + "Arrivee").transform; }
        chevalet = GameObject.Find("Chevalet").transform;
    }
    private static void ChoisirCollider(Carte3DObjet carte, bool actif) { foreach (var collider in Pivot(carte).GetComponentsInChildren<Collider>(true)) collider.enabled = actif; }
    private static void Masquer(Carte3DObjet carte)
    {
        carte.RetireSurvol(); carte.AnnuleAnimationsEnCours(); ChoisirCollider(carte, false); Pivot(carte).SetActive(false);
    }
    private static void Fixer(Carte3DObjet carte, Vector3 position, Quaternion rotation)
    {
        carte.AnnuleAnimationsEnCours();
        Pivot(carte).transform.SetPositionAndRotation(position, rotation);
        Pivot(carte).SetActive(true);
    }
    private IEnumerator DebutDonne(int donneur)
    {
        jeu.RendinvisibleLesTextes(); main.Clear(); pli.Clear(); gagnes0.Clear(); gagnes1.Clear();
        for (int i = 1; i < cartes.Length; i++) Masquer(cartes[i]);
        // The deck sits near the dealer, and all 32 copies are counted as remaining.
        positionPile = TrajetCartesTable.PositionDonneur(arrivees[donneur], origines[donneur]); restant = pile.Length;
        // The deck starts from the centre only if the previous deal ended with a gathered pile.
        var arriveeInitiale = paquetRassemble ? TrajetCartesTable.Centre(arrivees[0], arrivees[2]) : positionPile;
        var cibles = new Transform[restant]; var positions = new Vector3[restant];
        for (int i = 0; i < restant; i++)
        {
            // Cards stack upward by one card thickness each above a small base height, with the
            // last index on top.
            Vector3 depart = Vector3.up * (0.04f + TrajetCartesTable.Epaisseur * (i + 1));
            Fixer(pile[i], arriveeInitiale + depart, Quaternion.identity);
            cibles[i] = Pivot(pile[i]).transform; positions[i] = positionPile + depart;
        }
        // The slide animation is played only when the deck starts from the centre.
        if (paquetRassemble) yield return TrajetCartesTable.Deplacer(cibles, positions, Quaternion.identity, 1.15f);
        paquetRassemble = false;
    }
    private IEnumerator CouperPaquet(int donneur, int coupeur, int cartesSoulevees)
    {
        var cibles = pile.Select(carte => Pivot(carte).transform).ToArray();
        // Offset between the cutter's and the dealer's arrival points, passed to the cut
        // animation.
        var correction = arrivees[coupeur].position - arrivees[donneur].position;
        yield return TrajetCartesTable.Couper(cibles, cartesSoulevees, positionPile, correction);
        // Rotates the array so the lifted top cards go to the bottom: with 32 cards and 17 lifted,
        // reste is 15, old slots 15–31 move to 0–16 and old slots 0–14 move to 17–31, so old
        // pile[14] becomes the new top.
        var apres = (Carte3DObjet[])pile.Clone(); int reste = pile.Length - cartesSoulevees;
        System.Array.Copy(apres, reste, pile, 0, cartesSoulevees); System.Array.Copy(apres, 0, pile, cartesSoulevees, reste);
    }
    /// <summary>
    /// Takes the top card and shrinks the deck; callers must not exceed the cards left.
    /// </summary>
    private Carte3DObjet RetirerDuPaquet() { restant--; return pile[restant]; }
    private void Reconstituer(UI_Multijoueur.Message vue, int[] mainConfirmee, UI_Multijoueur.Evenement[] evenements)
    {
        var p = vue.partie;
        // Pendant la prise, 11 cartes restent au talon après la première distribution.
        int dessus = p.phase == "prise" || p.phase == "redistribution" ? 11 : 0;
        while (restant > dessus) Masquer(RetirerDuPaquet()); main.AddRange(mainConfirmee);
        // Snapshot rebuild: the confirmed hand is laid out without animation.
        foreach (int c in main) Fixer(cartes[c], origines[0].position, Face); Eventail(false);
        // During bidding with a turned card there are no tricks to rebuild, so the method stops
        // here.
        if (p.phase == "prise" && p.retournee > 0) { Fixer(cartes[p.retournee], PositionRetournee(cartes[p.retournee]), Face); return; }
        var actuelles = new List<Carte3DObjet>(4);
        // Played cards accumulate until a trick event sends them to the pile of the team of that
        // trick's winner, stacked after what the team already holds.
        foreach (var e in evenements) if (e.type == "carte") actuelles.Add(cartes[e.valeur]); else if (e.type == "pli")
            {
                int equipe = Place(e.siege, vue.siege) % 2; var destination = equipe == 0 ? gagnes0 : gagnes1;
                foreach (var carte in actuelles) { Fixer(carte, PositionPli(equipe, destination.Count), TrajetCartesTable.RotationPile(equipe)); destination.Add(carte); }
                actuelles.Clear();
            }
        // If every card has been won, the snapshot shows the gathered end-of-deal pile, matching
        // what Ramasser leaves behind.
        if (gagnes0.Count + gagnes1.Count == 32)
        {
            int index = 0; var pilePartie = TrajetCartesTable.Centre(arrivees[0], arrivees[2]);
            foreach (var carte in gagnes0.Concat(gagnes1)) Fixer(carte, pilePartie + Vector3.up * (TrajetCartesTable.Epaisseur * ++index), Quaternion.identity);
            paquetRassemble = true;
        }
        // Cards of the trick still on the table are placed last, each in front of the seat that
        // played it.
        foreach (var e in evenements.Where(e => e.type == "carte" && p.pli.Contains(e.valeur)))
        { var carte = cartes[e.valeur]; Fixer(carte, Destination(Place(e.siege, vue.siege)), Face); pli.Add(carte); }
    }
    private IEnumerator DistribuerDebut(int[] mainConfirmee, int retournee, int donneur, int siege, int sens)
    {
        yield return new WaitForSeconds(.35f); int index = 0;
        // Deals 3 cards and then 2 to each seat, starting with the seat after the dealer in the
        // playing direction and ending with the dealer. That is 20 cards, and the local player's
        // five come from mainConfirmee in order.
        foreach (int quantite in new[] { 3, 2 }) for (int offset = 1; offset <= 4; offset++)
            {
                int place = Place(ReglesIA.Suivant(donneur, sens * offset), siege);
                for (int i = 0; i < quantite; i++) { Distribuer(place, place == 0 ? mainConfirmee[index++] : 0, i); yield return new WaitForSeconds(.18f); }
                // Courte pause entre deux joueurs.
                yield return new WaitForSeconds(.12f);
            }
        // The next card off the deck becomes the turned card: its face card takes the deck card's
        // spot, and then the turned card flips into its place.
        Eventail(true); var carteRetournee = RetirerDuPaquet();
        Fixer(cartes[retournee], carteRetournee.transform.parent.position, Quaternion.identity); Masquer(carteRetournee);
        yield return new WaitForSeconds(.42f);
        var carte = cartes[retournee]; var positionFinale = PositionRetournee(carte);
        yield return carte.AnimerRetournement(.38f, .55f, .4f, positionFinale);
        Fixer(carte, positionFinale, Face);
    }
    private IEnumerator DistribuerFin(int[] mainConfirmee, int retournee, int donneur, int preneur, int siege, int sens)
    {
        // The turned card goes to the taker; only the local player keeps it in the hand.
        int placePreneur = Place(preneur, siege); var attente = cartes[retournee];
        if (placePreneur == 0) main.Add(retournee);
        attente.DistribueCarteSurCible(origines[placePreneur].position);
        if (placePreneur != 0) hote.StartCoroutine(RangerApres(attente, 1f));
        yield return new WaitForSeconds(1.2f);
        // La retournée reste visible pendant l'annonce, puis s'intègre à la main confirmée.
        var nouvelles = mainConfirmee.Where(c => !main.Contains(c)).ToArray(); int index = 0;
        // The taker gets 2 more cards and the others get 3, so 2 + 3 × 3 = 11 cards, the number
        // left in the deck after bidding.
        for (int offset = 1; offset <= 4; offset++)
        {
            int place = Place(ReglesIA.Suivant(donneur, sens * offset), siege);
            // Local cards are the confirmed cards not already in the hand; if there are too few, a
            // face-down card is sent instead.
            for (int i = 0; i < (place == placePreneur ? 2 : 3); i++) { Distribuer(place, place == 0 && index < nouvelles.Length ? nouvelles[index++] : 0, i); yield return new WaitForSeconds(.18f); }
        }
        Eventail(true); yield return new WaitForSeconds(.33f);
    }
    private void Distribuer(int place, int valeur, int rang)
    {
        // A nonzero value replaces the deck copy with the real face card at the same position,
        // then hides the copy.
        var source = RetirerDuPaquet(); var carteVisible = valeur == 0 ? source : cartes[valeur];
        if (valeur != 0) { Fixer(carteVisible, Pivot(source).transform.position, Quaternion.identity); Masquer(source); main.Add(valeur); }
        // Cards of one batch are spread to the right by 0.35 per card.
        Vector3 cible = origines[place].position + Vector3.right * (.35f * rang);
        carteVisible.DistribueCarteSurCible(cible);
        // Les cartes des adversaires restent cachées et sont masquées une fois arrivées.
        if (valeur == 0) hote.StartCoroutine(RangerApres(carteVisible, 1));
    }
    private IEnumerator RangerApres(Carte3DObjet carte, float secondes)
    {
        yield return new WaitForSeconds(secondes);
        // Skips cards whose root was destroyed or replaced meanwhile, for example after Effacer.
        if (racine != null && carte != null && carte.transform.IsChildOf(racine.transform)) Masquer(carte);
    }

    private void Eventail(bool animer)
    {
        int[] ordre = OrdreCouleurs[atout];
        // Sorts suits by descending position in the trump row, then cards within a suit by
        // descending rank for that trump.
        main.Sort((a, b) => { int g = System.Array.IndexOf(ordre, Belote.CarteCoul(b)).CompareTo(System.Array.IndexOf(ordre, Belote.CarteCoul(a))); return g != 0 ? g : ReglesIA.Rang(b, atout).CompareTo(ReglesIA.Rang(a, atout)); });
        for (int i = 0; i < main.Count; i++) { var carte = cartes[main[i]]; carte.PlaceSurEventail(chevalet, i + 1, main.Count, animer); ChoisirCollider(carte, true); }
    }
    /// <summary>
    /// Each card in the trick is raised 0.09 above the previous one, so later cards lie on top.
    /// </summary>
    private Vector3 Destination(int place) => arrivees[place].position + Vector3.up * (.09f * (pli.Count + 1));
    private IEnumerator Poser(int valeur, int place)
    {
        var carte = cartes[valeur]; var destination = Destination(place); carte.RetireSurvol(); ChoisirCollider(carte, false);
        // Local cards leave the hand and the fan closes up; other players' cards first appear face
        // up at their seat.
        bool deMain = place == 0 && main.Remove(valeur); if (deMain) Eventail(true); else Fixer(carte, origines[place].position, Face);
        carte.AnnuleAnimationsEnCours();
        yield return TrajetCartesTable.Deplacer(
            new[] { Pivot(carte).transform }, new[] { destination }, Face, deMain ? .78f : .58f);
        carte.JoueSonPoseCarte(); Fixer(carte, destination, Face); pli.Add(carte);
    }
    private Vector3 PositionPli(int equipe, int index) => TrajetCartesTable.Pile(table, equipe, index);
    private IEnumerator Ramasser(int place)
    {
        yield return new WaitForSeconds(.55f);
        // The winner's team is place % 2, and new cards stack after the ones the team already has.
        var gagnes = place % 2 == 0 ? gagnes0 : gagnes1;
        var cibles = new Transform[pli.Count]; var positions = new Vector3[pli.Count];
        for (int i = 0; i < pli.Count; i++) { cibles[i] = Pivot(pli[i]).transform; positions[i] = PositionPli(place % 2, gagnes.Count + i); }
        if (pli.Count > 0) pli[0].JoueSonRamasseCarte();
        yield return TrajetCartesTable.Ramasser(cibles, arrivees[place], origines[place], place, place % 2, positions);
        gagnes.AddRange(pli); pli.Clear();
        // Only the last trick of the deal triggers the gathering of all 32 cards into one centre
        // pile.
        if (gagnes0.Count + gagnes1.Count != 32) yield break;
        var total = gagnes0.Concat(gagnes1).ToArray(); var pilePartie = TrajetCartesTable.Centre(arrivees[0], arrivees[2]);
        cibles = new Transform[total.Length]; positions = new Vector3[total.Length];
        for (int i = 0; i < total.Length; i++) { cibles[i] = Pivot(total[i]).transform; positions[i] = pilePartie + Vector3.up * (TrajetCartesTable.Epaisseur * (i + 1)); }
        yield return TrajetCartesTable.Deplacer(cibles, positions, Quaternion.identity, 1.4f);
        paquetRassemble = true;
    }
    internal void Effacer()
    {
        // Resets the turn counters to -1 so the next view is accepted whatever its turn number.
        if (sequence != null) hote.StopCoroutine(sequence); sequence = null; vues.Clear(); precedente = null; dernierTour = tourVisible = -1; main.Clear(); pli.Clear(); gagnes0.Clear(); gagnes1.Clear(); paquetRassemble = false;
        if (racine == null) return;
        foreach (var carte in racine.GetComponentsInChildren<Carte3DObjet>(true)) { carte.SurvolEnLigne = null; carte.AnnuleAnimationsEnCours(); }
        // Restores the single-player deck hidden by Initialiser.
        racine.SetActive(false); Object.Destroy(racine); racine = null; if (paquetSolo != null) paquetSolo.SetActive(true); if (jeu != null) jeu.RendinvisibleLesTextes();
    }
}
/// <summary>
/// Holds one finished result and tracks whether it has been sent and published.
/// </summary>
public sealed class ResultatScoreEnLigne
{
    public const string Endpoint = "https://scores.example/ajoutScore.php";
    public int Score { get; private set; } public int ScoreAdversaires { get; private set; } public int Difference { get; private set; }
    public bool Publie { get; private set; } public bool EnvoiEnCours { get; private set; }
    public ResultatScoreEnLigne(int nous, int eux)
    {
        // The difference is computed as a long so extreme inputs cannot overflow before the range
        // check.
        long diff = (long)nous - eux;
        // The own score must be 0 to 9999; the opponents' score has only a lower bound, besides
        // the difference limit. For example 200 against 10300 gives -10100 and is rejected.
        if (nous < 0 || nous > 9999 || eux < 0 || diff < -9999 || diff > 9999) throw new System.ArgumentOutOfRangeException(nameof(nous), "Résultat hors des limites de publication.");
        Score = nous; ScoreAdversaires = eux; Difference = (int)diff;
    }
    public Dictionary<string, string> Champs(string pseudo)
    {
        // A null or blank name is rejected after trimming, and numbers are written with the
        // invariant culture.
        pseudo = (pseudo ?? "").Trim();
        if (pseudo.Length == 0) throw new System.ArgumentException("Saisissez un pseudo.", nameof(pseudo));
        return new Dictionary<string, string>
        {
            { "nom", pseudo }, { "score", Score.ToString(System.Globalization.CultureInfo.InvariantCulture) }, { "difference", Difference.ToString(System.Globalization.CultureInfo.InvariantCulture) }
        };
    }
    public bool CommencerEnvoi()
    {
        // Returns false while a send is running or after success, so a result goes out once at a
        // time.
        if (Publie || EnvoiEnCours) return false;
        EnvoiEnCours = true; return true;
    }
    /// <summary>
    /// A failed send clears the running flag and leaves the result unpublished, so another attempt
    /// is allowed.
    /// </summary>
    public void TerminerEnvoi(bool reussite) { EnvoiEnCours = false; if (reussite) Publie = true; }
    /// <summary>
    /// Requires transport success, status 200 and an exact reply text once surrounding whitespace
    /// is trimmed.
    /// </summary>
    public static bool ReponseValide(bool transportReussi, long codeHttp, string contenu)
        => transportReussi && codeHttp == 200 && (contenu ?? "").Trim() == "Ok score inscrit";
}
