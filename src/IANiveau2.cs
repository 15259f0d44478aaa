/*
 * Chooses a card to play, and decides whether to take trump, for an automated player that sees
 * only public information. For a card choice, DistributionInconnue turns the observed state into
 * the exact set of ways the unseen cards can be split among the three other seats. ChoisirCarte
 * enumerates those splits or draws uniformly from them. For each split it builds a
 * perfect-information Simulation, plays each candidate card, and lets Terminer finish the hand
 * with the greedy Politique and a budgeted alpha-beta endgame search. Scores summed over all
 * splits pick the card, with NotePublique breaking near ties. ChoisirAtout deals random hands
 * around the bidder's visible cards and simulates the hand under each candidate trump.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Joueur automatique simple : niveau 2 ; joue seul, sans réseau.
public static class IANiveau2
{
    /// <summary>
    /// Echantillons sets how many splits are drawn when there are too many to enumerate;
    /// ChoisirCarte clamps it to 1..96 and ChoisirAtout derives its own count from it. Graine is
    /// the base that every seed is folded from, so changing it changes every random choice.
    /// </summary>
    public static int Echantillons = 24, Graine = 20261025;
    /// <summary>
    /// Diagnostics of the last ChoisirCarte call: splits actually evaluated, consistent splits
    /// counted, and whether all of them were enumerated rather than sampled.
    /// </summary>
    public static int DernieresHypothesesUtilisees { get; private set; }
    public static long DernierNombreRepartitions { get; private set; }
    public static bool DernieresRepartitionsExhaustives { get; private set; }


    /// <summary>
    /// Captures the public state seen by the given seat and delegates to the overload below.
    /// </summary>
    public static int ChoisirCarte(int joueur)
    {
        return ChoisirCarte(EtatPublicIA.Capturer(joueur));
    }

    public static int ChoisirCarte(EtatPublicIA e)
    {
        // The observation must carry a hand and a four-slot trick indexed by seat minus one;
        // anything else is rejected before any state is reset.
        if (e == null || e.Main == null || e.Pli == null || e.Pli.Length != 4) {
            throw new ArgumentException("Niveau 2 : observation absente ou incomplète.");
        }
        // The diagnostics are reset before the single-legal-card shortcut, so a forced play leaves
        // them at zero.
        DernieresHypothesesUtilisees = 0;
        DernierNombreRepartitions = 0;
        DernieresRepartitionsExhaustives = false;

        List<int> legales = ReglesIA.Jouables(e.Main, e.Joueur, e.Pli, e.Premier, e.Atout);
        if (legales.Count == 0) {
            throw new InvalidOperationException("Niveau 2 : aucune carte légale.");
        }
        if (legales.Count == 1) return legales[0];
        // Sorting fixes the candidate order, so every later loop that keeps the first best card
        // resolves ties the same way whatever order Jouables returned.
        legales.Sort();

        DistributionInconnue distribution = new DistributionInconnue(e);
        DernierNombreRepartitions = distribution.Nombre;
        // Nombre is zero when the constructor found the observation contradictory or no split fits
        // it; then only the public heuristic can be used.
        if (distribution.Nombre == 0) {
            return RepliPublic(e, legales);
        }

        // May shrink the candidates to a single card, in which case no simulation runs.
        legales = ChoixStrategiques(e, legales, distribution);
        if (legales.Count == 1) return legales[0];

        // valeurs[i] sums, over all evaluated splits, the final score difference seen by this
        // player after playing legales[i]. Each split builds one base Simulation, and every
        // candidate plays from its own copy, so all candidates start from the same hands.
        double[] valeurs = new double[legales.Count];
        System.Action<List<int>[]> evaluer = delegate(List<int>[] mains)
        {
            // This count is the divisor that turns the sums into averages in the selection loop
            // below.
            DernieresHypothesesUtilisees++;
            Simulation d = new Simulation(e, mains);
            for (int i = 0; i < legales.Count; i++) {
                Simulation essai = new Simulation(d);
                essai.Jouer(legales[i]);
                // Greedy play down to 12 remaining cards, then an exact search limited to
                // BudgetFinDeManche nodes.
                valeurs[i] += Terminer(essai, e.Joueur, 12, BudgetFinDeManche);
            }
        };
        // With the default Echantillons of 24 this gives 24 draws; with 0 or less it still gives
        // 1, and with more than 96 it gives 96.
        int pratique = Math.Max(1, Math.Min(MaximumEchantillons, Echantillons));
        // Up to 96 splits are all evaluated once each; Enumerer prunes dead branches, so it yields
        // exactly Nombre splits.
        if (distribution.Nombre <= MaximumEchantillons) {
            DernieresRepartitionsExhaustives = true;
            foreach (List<int>[] mains in distribution.Enumerer(MaximumEchantillons)) evaluer(mains);
        } else {
            // The seed depends only on the situation, so the same position always draws the same
            // splits and gives the same card.
            System.Random hasard = new System.Random(GraineSituation(e));
            for (int s = 0; s < pratique; s++) evaluer(distribution.Tirer(hasard));
        }

        // Averages closer than 0.001 count as equal and NotePublique decides. Example: with 10
        // splits, sums 50 and 50.005 give a margin of 0.0005, a tie. Each card is compared only
        // with the current best.
        int meilleur = 0;
        for (int i = 1; i < legales.Count; i++) {
            double marge = (valeurs[i] - valeurs[meilleur]) / DernieresHypothesesUtilisees;
            if (marge > 0.001 || (Math.Abs(marge) <= 0.001 && NotePublique(e, legales[i]) > NotePublique(e, legales[meilleur]))) meilleur = i;
        }
        return legales[meilleur];
    }

    /// <summary>
    /// Narrows the legal cards with a few fixed play rules before any simulation. An unchanged list
    /// means no rule applied, and a single card skips simulation. Rules apply only with more than
    /// two cards in hand and a known taker seat.
    /// </summary>
    private static List<int> ChoixStrategiques(EtatPublicIA e, List<int> legales, DistributionInconnue distribution)
    {
        if (e.Main.Length <= 2 || e.Preneur < 1 || e.Preneur > 4) return legales;
        // Number of cards already on the table in this trick; zero means this player leads.
        int pliJoue = 0; foreach (int b in e.Pli) if (b != 0) pliJoue++;
        int partenaire = ReglesIA.Partenaire(e.Joueur);
        bool preneurAllie = ReglesIA.Equipe(e.Joueur) == ReglesIA.Equipe(e.Preneur);

        if (pliJoue == 0) {
            List<int> atouts = legales.FindAll(delegate(int c) { return ReglesIA.Couleur(c) == e.Atout; });
            if (atouts.Count == 0) return legales;
            // When neither neighbouring opponent can still hold trump and the taker is on this
            // side, leading trump could only draw the partner's trumps. The code then leads a
            // non-trump card whenever the partner may still have trump.
            if (!AdversairePeutAvoirAtout(e, distribution)) {
                List<int> horsAtout = legales.FindAll(delegate(int c) { return ReglesIA.Couleur(c) != e.Atout; });
                if (preneurAllie && horsAtout.Count > 0 && PeutAvoirAtout(e, distribution, partenaire)) return horsAtout;
                return legales;
            }
            // When the other side took, it leads non-trump as soon as at least one non-trump legal
            // card's suit is not known to be ruffed by an opponent. A reste of 3 checks all three
            // following seats.
            if (!preneurAllie) {
                List<int> horsAtout = legales.FindAll(delegate(int c) { return ReglesIA.Couleur(c) != e.Atout; });
                if (horsAtout.Exists(delegate(int c) { return !CoupeAdverseConnue(e, distribution, ReglesIA.Couleur(c), 3); })) return horsAtout;
            } else if (e.Main.Length >= 5 || atouts.Count >= 3) {
                atouts.Sort(delegate(int a, int b) { return ReglesIA.Rang(a, e.Atout).CompareTo(ReglesIA.Rang(b, e.Atout)); });
                int gros = atouts[atouts.Count - 1];
                if (MaitressePublique(e, gros) && (atouts.Count >= 2 || (e.Preneur == partenaire && ReglesIA.Valeur(gros) == 5))) return new List<int> { gros };
                if (e.Main.Length >= 7 && atouts.Count >= 3 && ReglesIA.Points(atouts[0], e.Atout) < 10) return new List<int> { atouts[0] };
            }
            return legales;
        }

        int couleurEntree = ReglesIA.Couleur(e.Premier);
        int maitre = ReglesIA.Maitre(e.Pli, e.Premier, e.Atout);
        // No following rule applies when Maitre reports no winning seat or when trump was led.
        if (maitre == 0 || couleurEntree == e.Atout) return legales;
        int maitreCarte = e.Pli[maitre - 1];
        // Seats still to play after this one; for example one card on the table leaves two.
        int reste = 3 - pliJoue;
        bool adversairePeutBattre = AdversairePeutBattreDerriere(e, distribution, maitreCarte, reste);
        // When the other side took, and the partner is not safely winning, and the led suit has
        // appeared in no completed trick, and no opponent behind is known to ruff it, the code
        // plays the card numbered couleurEntree*8. That is the top-numbered card of the led suit's
        // block of eight, played if it is legal and beats the current winner.
        if (!preneurAllie && (maitre != partenaire || adversairePeutBattre)
            && !Array.Exists(e.Passees, delegate(int c) { return ReglesIA.Couleur(c) == couleurEntree; })
            && !CoupeAdverseConnue(e, distribution, couleurEntree, reste)) {
            int graal = couleurEntree * 8;
            if (legales.Contains(graal) && ReglesIA.Bat(graal, maitreCarte, couleurEntree, e.Atout)) return new List<int> { graal };
        }
        // The partner is winning but an opponent behind could beat them, and this player cannot
        // follow. Only trumps and cards worth at most 4 points are kept, so no points are thrown
        // onto a trick that may be lost. The Exists test keeps the result non-empty.
        if (maitre == partenaire && adversairePeutBattre && !ReglesIA.ACouleur(e.Main, couleurEntree)
            && legales.Exists(delegate(int c) { return ReglesIA.Couleur(c) != e.Atout && ReglesIA.Points(c, e.Atout) <= 4; })) {
            return legales.FindAll(delegate(int c) { return ReglesIA.Couleur(c) == e.Atout || ReglesIA.Points(c, e.Atout) <= 4; });
        }
        return legales;
    }

    private static bool PeutAvoirAtout(EtatPublicIA e, DistributionInconnue distribution, int joueur)
    {
        // Suit k owns cards (k-1)*8+1 to k*8; with trump 2 this checks cards 9 to 16.
        int premier = (e.Atout - 1) * 8 + 1;
        for (int c = 0; c < 8; c++) if (distribution.PeutDetenir(joueur, premier + c)) return true;
        return false;
    }

    private static bool AdversairePeutAvoirAtout(EtatPublicIA e, DistributionInconnue distribution)
    {
        // The seats one step either way from the player are the two opponents.
        return PeutAvoirAtout(e, distribution, ReglesIA.Suivant(e.Joueur, 1))
            || PeutAvoirAtout(e, distribution, ReglesIA.Suivant(e.Joueur, -1));
    }

    /// <summary>
    /// Walks the next reste seats in play order, skipping the partner. It returns true when a seat
    /// recorded as void in the suit may still hold trump. It returns false when no void data
    /// exists.
    /// </summary>
    private static bool CoupeAdverseConnue(EtatPublicIA e, DistributionInconnue distribution, int couleur, int reste)
    {
        if (e.Absences == null) return false;
        int siege = ReglesIA.Suivant(e.Joueur, e.Sens);
        for (int i = 0; i < reste; i++) {
            if (siege != ReglesIA.Partenaire(e.Joueur) && e.Absences[siege, couleur] && PeutAvoirAtout(e, distribution, siege)) return true;
            siege = ReglesIA.Suivant(siege, e.Sens);
        }
        return false;
    }

    /// <summary>
    /// True if any opponent still to play after this player could hold an unseen card that beats
    /// maitresse.
    /// </summary>
    private static bool AdversairePeutBattreDerriere(EtatPublicIA e, DistributionInconnue distribution, int maitresse, int reste)
    {
        int couleur = ReglesIA.Couleur(e.Premier);
        int siege = ReglesIA.Suivant(e.Joueur, e.Sens);
        for (int i = 0; i < reste; i++) {
            if (siege != ReglesIA.Partenaire(e.Joueur)) {
                // If this opponent owns the turned card, which is of the led suit and still
                // unplayed, the seat is treated as able to follow. Only led-suit cards then count
                // as possible beaters, which excludes a ruff.
                bool inconnueNonBattante = e.ProprietaireRetournee == siege && ReglesIA.Couleur(e.Retournee) == couleur && distribution.PeutDetenir(siege, e.Retournee);
                for (int c = 1; c <= 32; c++) {
                    if (inconnueNonBattante && ReglesIA.Couleur(c) != couleur) continue;
                    if (ReglesIA.Bat(c, maitresse, couleur, e.Atout)
                        && distribution.PeutDetenir(siege, c)) return true;
                }
            }
            siege = ReglesIA.Suivant(siege, e.Sens);
        }
        return false;
    }

    /// <summary>
    /// A card is publicly master when every higher-ranked card of its suit is in the own hand, a
    /// completed trick or the current trick. An unseen higher card, wherever it might be, makes it
    /// false.
    /// </summary>
    private static bool MaitressePublique(EtatPublicIA e, int carte)
    {
        int couleur = ReglesIA.Couleur(carte), rang = ReglesIA.Rang(carte, e.Atout);
        for (int c = 1; c <= 32; c++) {
            if (ReglesIA.Couleur(c) != couleur || ReglesIA.Rang(c, e.Atout) <= rang) continue;
            bool connue = false; foreach (int m in e.Main) if (m == c) connue = true;
            if (e.Passees != null) foreach (int p in e.Passees) if (p == c) connue = true;
            foreach (int p in e.Pli) if (p == c) connue = true;
            if (!connue) return false;
        }
        return true;
    }

    /// <summary>
    /// Folds every public field into one int with seed = seed * 31 + n, wrapping on overflow. The
    /// hand is sorted first, so the order in which own cards are stored does not change the seed.
    /// </summary>
    private static int GraineSituation(EtatPublicIA e)
    {
        int seed = Graine;
        System.Action<int> ajoute = delegate(int n) { seed = seed * 31 + n; };
        ajoute(e.Joueur); ajoute(e.Atout); ajoute(e.Preneur); ajoute(e.Sens); ajoute(e.Premier);
        ajoute(e.BeloteAnnoncee); ajoute(e.Litige); ajoute(e.Retournee); ajoute(e.ProprietaireRetournee);
        int[] main = (int[])e.Main.Clone(); Array.Sort(main);
        foreach (int c in main) ajoute(c);
        foreach (int c in e.Pli) ajoute(c);
        if (e.Passees != null) foreach (int c in e.Passees) ajoute(c);
        if (e.Appels != null) foreach (int c in e.Appels) ajoute(c);
        if (e.Points != null) foreach (int c in e.Points) ajoute(c);
        if (e.Plis != null) foreach (int c in e.Plis) ajoute(c);
        if (e.Absences != null) for (int i = e.Absences.GetLowerBound(0); i <= e.Absences.GetUpperBound(0); i++)
            for (int j = e.Absences.GetLowerBound(1); j <= e.Absences.GetUpperBound(1); j++) ajoute(e.Absences[i, j] ? 1 : 0);
        return seed;
    }

    /// <summary>
    /// In-place Fisher–Yates shuffle: position i swaps with a uniformly chosen position in 0..i,
    /// from the end down to 1.
    /// </summary>
    private static void Melanger<T>(IList<T> liste, System.Random hasard)
    {
        for (int i = liste.Count - 1; i > 0; i--) {
            int j = hasard.Next(i + 1);
            T tenue = liste[i]; liste[i] = liste[j]; liste[j] = tenue;
        }
    }

    // Ne survient qu'avec des observations publiques contradictoires.
    private static int RepliPublic(EtatPublicIA e, List<int> legales)
    {
        // Takes the highest NotePublique; the strict comparison keeps the earliest card on ties.
        int meilleur = legales[0];
        double note = NotePublique(e, meilleur);
        for (int i = 1; i < legales.Count; i++) {
            double n = NotePublique(e, legales[i]);
            if (n > note) { note = n; meilleur = legales[i]; }
        }
        return meilleur;
    }

    /// <summary>
    /// Scores a card from public information only, treating each unseen card as possibly in any
    /// hand not known to be void in its suit. Higher means more attractive. The scale is separate
    /// from the simulated score differences and is used only for fallback and tie-breaking.
    /// </summary>
    private static double NotePublique(EtatPublicIA e, int carte)
    {
        int jouees = 0; foreach (int p in e.Pli) if (p != 0) jouees++;
        int couleur = ReglesIA.Couleur(carte), points = ReglesIA.Points(carte, e.Atout), rang = ReglesIA.Rang(carte, e.Atout);
        // connue[c] marks cards whose location is known: own hand, current trick and completed
        // tricks.
        bool[] connue = new bool[33];
        foreach (int c in e.Main) if (c >= 1 && c <= 32) connue[c] = true;
        foreach (int c in e.Pli) if (c >= 1 && c <= 32) connue[c] = true;
        if (e.Passees != null) foreach (int c in e.Passees) if (c >= 1 && c <= 32) connue[c] = true;
        // The card counts as master when no unseen card of its suit ranks above it.
        bool maitre = true;
        for (int c = 1; c <= 32; c++)
            if (!connue[c] && ReglesIA.Couleur(c) == couleur && ReglesIA.Rang(c, e.Atout) > rang) maitre = false;
        // bonus is the cost of spending this card: more for points, trumps and masters. Example: a
        // non-trump master worth 10 points gives 6 + 0 + 6 = 12.
        double bonus = points * 0.6 + (couleur == e.Atout ? 5 : 0) + (maitre ? 6 : 0);
        if (jouees == 0) {
            // On a lead, a master card earns 24 plus its points on top of the negated cost; for
            // the example above that is -12 + 34 = 22. Trump leads lose 8, and a non-trump suit
            // the partner called gains 12.
            double ouverture = -bonus + (maitre ? 24 + points : 0) + (couleur == e.Atout ? -8 : 0);
            int partenaireOuverture = ReglesIA.Partenaire(e.Joueur);
            if (e.Appels != null && e.Appels.Length > partenaireOuverture && e.Appels[partenaireOuverture] == couleur && couleur != e.Atout) ouverture += 12;
            return ouverture;
        }

        // Places the card in a copy of the trick to find the provisional winner.
        int[] pliProvisoire = (int[])e.Pli.Clone(); pliProvisoire[e.Joueur - 1] = carte;
        int maitreProvisoire = ReglesIA.Maitre(pliProvisoire, e.Premier, e.Atout);
        bool equipeGagne = ReglesIA.Equipe(maitreProvisoire) == ReglesIA.Equipe(e.Joueur);
        bool gainAssure = equipeGagne;
        // Checks each later seat of the other team for an unseen card, in a suit it is not known
        // to lack, that could beat the provisional winner. Any such card means the trick is not
        // assured.
        for (int restant = jouees + 1, siege = ReglesIA.Suivant(e.Joueur, e.Sens); restant < 4; restant++, siege = ReglesIA.Suivant(siege, e.Sens)) {
            if (ReglesIA.Equipe(siege) == ReglesIA.Equipe(e.Joueur)) continue;
            for (int c = 1; c <= 32; c++) {
                if (connue[c]) continue;
                if (e.Absences != null && e.Absences[siege, ReglesIA.Couleur(c)]) continue;
                if (!ReglesIA.Bat(c, pliProvisoire[maitreProvisoire - 1], ReglesIA.Couleur(e.Premier), e.Atout)) continue;
                gainAssure = false;
            }
        }
        // Three outcomes. For a 10-point non-master, non-trump card (bonus 6): assured win gives
        // 30 + 20 - 6 = 44, winning but not assured gives 2, losing gives -12.
        double valeurPli = gainAssure ? 30 + points * 2 - bonus : (equipeGagne ? 8 - bonus : -bonus * 2);
        // A low off-suit discard under the partner's winning card gains 4 when the hand keeps the
        // card of value 8 in that suit.
        if (ReglesIA.Maitre(e.Pli, e.Premier, e.Atout) == ReglesIA.Partenaire(e.Joueur) && couleur != e.Atout && couleur != ReglesIA.Couleur(e.Premier) && points <= 4) {
            foreach (int mm in e.Main) if (mm != carte && ReglesIA.Couleur(mm) == couleur && ReglesIA.Valeur(mm) == 8) { valeurPli += 4; break; }
        }
        return valeurPli;
    }

    /// <summary>
    /// Reads the live game: the seat's hand, the proposed card, the dealer and the direction of
    /// play.
    /// </summary>
    public static int ChoisirAtout(int joueur, int tour)
    {
        return ChoisirAtout(Belote.RenvoieTableauMain(joueur).ToArray(), Belote.jeu_CarteProposee,
            joueur, Belote.jeu_DonneurEnCours, Belote.jeu_SensRotation, tour);
    }

    /// <summary>
    /// Returns the suit to take, 1 to 4, or 0 to pass. Round 1 considers only the proposed card's
    /// suit; round 2 considers every other suit. The hand must hold 1 to 8 distinct cards in 1..32,
    /// seats must be 1..4, and direction must be ±1.
    /// </summary>
    public static int ChoisirAtout(int[] main, int retournee, int joueur, int donneur, int sens, int tour)
    {
        if (tour != 1 && tour != 2) throw new ArgumentOutOfRangeException("tour");
        if (main == null || main.Length < 1 || main.Length > 8 || joueur < 1 || joueur > 4 || donneur < 1 || donneur > 4 || (sens != 1 && sens != -1) || retournee < 1 || retournee > 32) {
            throw new ArgumentException("Prise N2 : données invalides.");
        }
        HashSet<int> visibles = new HashSet<int>();
        List<int> mainComplete = new List<int>();
        foreach (int c in main) {
            if (c < 1 || c > 32 || !visibles.Add(c)) {
                throw new ArgumentException("Prise N2 : carte invalide ou dupliquée.");
            }
            mainComplete.Add(c);
        }
        // The turned card joins the bidder's full hand unless it is already in it; a total above
        // eight cards is rejected.
        if (visibles.Add(retournee)) mainComplete.Add(retournee);
        if (mainComplete.Count > 8) {
            throw new ArgumentException("Prise N2 : main complète incompatible avec la retournée.");
        }
        mainComplete.Sort();
        List<int> candidats = new List<int>();
        int couleurProposee = ReglesIA.Couleur(retournee);
        for (int atout = 1; atout <= 4; atout++) {
            if (tour == 1 && atout != couleurProposee) continue;
            if (tour == 2 && atout == couleurProposee) continue;
            int longueur = 0; bool maitre = false, bonneSeconde = false;
            foreach (int c in mainComplete) if (ReglesIA.Couleur(c) == atout) {
                longueur++;
                if (ReglesIA.Valeur(c) == 5) maitre = true;
                if (ReglesIA.Valeur(c) == 3) bonneSeconde = true;
            }
            // A suit qualifies with its value-5 card and at least two cards, or without that card
            // but with its value-3 card and at least three cards.
            if ((maitre && longueur >= 2) || (!maitre && bonneSeconde && longueur >= 3)) candidats.Add(atout);
        }
        if (candidats.Count == 0) return 0;

        // Seed folded from the full hand, seat, dealer, direction and round, so the same bid
        // situation always gives the same deals.
        int divers = Graine; foreach (int c in mainComplete) divers = divers * 31 + c;
        divers = divers * 31 + joueur; divers = divers * 31 + donneur; divers = divers * 31 + sens; divers = divers * 31 + tour;
        System.Random hasard = new System.Random(divers);
        List<int> pioche = new List<int>();
        for (int c = 1; c <= 32; c++) if (!visibles.Contains(c)) pioche.Add(c);
        // With the default Echantillons of 24 this is max(48, 24 * 2) = 48; at 32 or more it
        // reaches 64 * 2 = 128.
        int echantillons = Math.Max(48, Math.Min(64, Math.Max(1, Echantillons)) * 2);
        double[] totaux = new double[candidats.Count], carres = new double[candidats.Count];
        int[] reussites = new int[candidats.Count];

        for (int s = 0; s < echantillons; s++) {
            Melanger(pioche, hasard);
            int p = 0;
            List<int>[] mains = new List<int>[5];
            for (int j = 1; j <= 4; j++) {
                // Every seat, the bidder included, is filled to eight cards from the shuffled
                // pool. A partial bidder's hand is topped up at random. The pool holds exactly 32
                // minus the visible cards, so it is used up exactly.
                mains[j] = j == joueur ? new List<int>(mainComplete) : new List<int>(8);
                while (mains[j].Count < 8) mains[j].Add(pioche[p++]);
            }
            for (int i = 0; i < candidats.Count; i++) {
                // Each candidate plays the same deal from the first card: the seat after the
                // dealer leads, the trick is empty and the bidder is the taker.
                Simulation d = new Simulation(new EtatPublicIA { Joueur = ReglesIA.Suivant(donneur, sens), Atout = candidats[i], Preneur = joueur, Sens = sens, Pli = new int[4], Appels = new int[5], BeloteAnnoncee = 0 }, mains);
                // Turns off the heavy penalty NoteOuverture gives early trump leads by the
                // defending side.
                d.StrategieEntame = false;
                // Greedy play down to 8 cards, then a 2000-node search; a positive result counts
                // as a success.
                double valeur = Terminer(d, joueur, 8, 2000);
                if (valeur > 0) reussites[i]++;
                totaux[i] += valeur; carres[i] += valeur * valeur;
            }
        }
        // A candidate must beat a score of 20 and succeed in at least 70% of deals; with 48 deals
        // that means 34 successes, since 33.6 is the bar.
        int meilleur = 0; double meilleurScore = 20;
        for (int i = 0; i < candidats.Count; i++) {
            double moyen = totaux[i] / echantillons;
            double variance = Math.Max(0, carres[i] / echantillons - moyen * moyen);
            // Mean minus half its standard error. Example: mean 40 and variance 400 over 48 deals
            // give 40 - 0.5 * sqrt(400 / 48) ≈ 38.56.
            double score = moyen - 0.5 * Math.Sqrt(variance / echantillons);
            if (reussites[i] >= echantillons * 0.7 && score > meilleurScore) { meilleur = candidats[i]; meilleurScore = score; }
        }
        return meilleur;
    }



    // ------- Hypothèses bornées des mains inconnues --------------------------------
    private sealed class DistributionInconnue
    {
        /// <summary>
        /// cartes lists the unseen cards in counting order. Bit k of masques[i] says seat
        /// joueurs[k] may hold cartes[i]. comptes memoizes Compter over remaining capacities, with
        /// -1 meaning not yet computed.
        /// </summary>
        private readonly int joueur;
        private readonly int[] main, cartes, masques;
        private readonly long[,,] comptes;
        /// <summary>
        /// Number of full assignments of the unseen cards that respect every mask and capacity; it
        /// stays 0 whenever the constructor stops early.
        /// </summary>
        public long Nombre { get; private set; }

        /// <summary>
        /// True only for an unseen card that the given other seat may hold. Known cards and the
        /// observer's own seat give false. Callers reach it only after Nombre proved nonzero, which
        /// means cartes was built.
        /// </summary>
        public bool PeutDetenir(int siege, int carte)
        {
            int index = Array.IndexOf(joueurs, siege), numero = Array.IndexOf(cartes, carte);
            return index >= 0 && numero >= 0 && (masques[numero] & (1 << index)) != 0;
        }
        /// <summary>
        /// joueurs holds the three other seats in ascending order; capacites holds how many unseen
        /// cards each still has.
        /// </summary>
        private readonly int[] joueurs = new int[3];
        private readonly int[] capacites = new int[3];
        /// <summary>
        /// Reused by AleatoireInferieur for each 64-bit draw instead of allocating a buffer per
        /// call.
        /// </summary>
        private readonly byte[] octetsAleatoires = new byte[8];

        public DistributionInconnue(EtatPublicIA e)
        {
            // Any out-of-range or malformed field makes the observation unusable; returning here
            // leaves Nombre at 0.
            if (e == null || e.Joueur < 1 || e.Joueur > 4 || e.Atout < 1 || e.Atout > 4
                || (e.Sens != 1 && e.Sens != -1) || e.Main == null || e.Pli == null || e.Pli.Length != 4
                || e.Passees == null || e.Passees.Length % 4 != 0 || e.Passees.Length > 28
                || e.BeloteAnnoncee < 0 || e.BeloteAnnoncee > 4 || e.Retournee < 0 || e.Retournee > 32
                || e.ProprietaireRetournee < 0 || e.ProprietaireRetournee > 4 || (e.Absences != null && (e.Absences.GetLength(0) < 5 || e.Absences.GetLength(1) < 5))) return;
            joueur = e.Joueur;
            main = (int[])e.Main.Clone();
            int[] proprietaires = new int[33];
            // Own cards are recorded as owned. An own card in a suit recorded as void for the
            // observer is a contradiction.
            foreach (int c in main) { if (!Noter(proprietaires, c, joueur)) return; if (e.Absences != null && e.Absences[joueur, ReglesIA.Couleur(c)]) return; }
            // Completed tricks are stored four entries per trick in seat order, so entry i belongs
            // to seat (i % 4) + 1. A card seen twice aborts.
            for (int i = 0; i < e.Passees.Length; i++) if (!Noter(proprietaires, e.Passees[i], (i % 4) + 1)) return;
            int jouees = 0;
            for (int j = 1; j <= 4; j++) {
                int c = e.Pli[j - 1]; if (c == 0) continue;
                if (!Noter(proprietaires, c, j)) return; jouees++;
            }
            // At most three cards may be on the table, and the observer must not have played yet.
            if (jouees > 3 || e.Pli[joueur - 1] != 0) return;
            int couches = e.Passees.Length / 4;
            // Each completed trick took one card from every hand, so the observer must hold 8
            // minus that many cards.
            if (main.Length != 8 - couches) return;
            int debut = joueur;
            // The leader is found by stepping back against the direction of play once per card
            // already on the table.
            for (int i = 0; i < jouees; i++) debut = ReglesIA.Suivant(debut, -e.Sens);
            if (jouees > 0 && e.Premier != e.Pli[debut - 1]) return;
            // The occupied slots must be exactly the first jouees seats from the leader, and
            // Premier must be the leader's card.
            for (int i = 0, siege = debut; i < 4; i++, siege = ReglesIA.Suivant(siege, e.Sens))
                if ((e.Pli[siege - 1] != 0) != (i < jouees)) return;
            int inconnues = 0, index = 0;
            for (int j = 1; j <= 4; j++) if (j != joueur) {
                // Each other seat holds 8 minus completed tricks, minus one more if it already
                // played in this trick; for example 8 - 2 - 1 = 5.
                joueurs[index] = j; capacites[index] = 8 - couches - (e.Pli[j - 1] != 0 ? 1 : 0);
                if (capacites[index] < 0 || capacites[index] > 8) return; inconnues += capacites[index++];
            }
            int[] autorisations = new int[33];
            // The turned card, once its owner is known, can only be in that owner's hand.
            if (e.Retournee != 0 && e.ProprietaireRetournee != 0) autorisations[e.Retournee] = e.ProprietaireRetournee;
            // An announced belote ties the two trump cards at offsets 6 and 7 to the announcer; a
            // conflicting assignment aborts.
            if (e.BeloteAnnoncee != 0) foreach (int c in new[] { (e.Atout - 1) * 8 + 6, (e.Atout - 1) * 8 + 7 }) {
                if (autorisations[c] != 0 && autorisations[c] != e.BeloteAnnoncee) return; autorisations[c] = e.BeloteAnnoncee;
            }
            for (int c = 1; c <= 32; c++) if (autorisations[c] != 0 && proprietaires[c] != 0 && proprietaires[c] != autorisations[c]) return;
            List<int> valides = new List<int>(inconnues);
            for (int c = 1; c <= 32; c++) if (proprietaires[c] == 0) {
                int masque = 0;
                // A seat may hold the card only if it has room, matches any forced owner, is not
                // void in the suit, is not excluded for that card, and could have made its card in
                // the current trick while holding it.
                for (int k = 0; k < 3; k++) { int sj = joueurs[k]; if (capacites[k] > 0 && (autorisations[c] == 0 || autorisations[c] == sj) && (e.Absences == null || !e.Absences[sj, ReglesIA.Couleur(c)]) && (e.AtoutsExclus == null || !e.AtoutsExclus[sj, c]) && CompatibleAvecPli(e, debut, jouees, sj, c)) masque |= 1 << k; }
                // A card no seat can hold makes the observation contradictory. autorisations is
                // reused from here on to store masks.
                if (masque == 0) return; valides.Add(c); autorisations[c] = masque;
            }
            // The unseen cards must exactly fill the three capacities, which Compter relies on to
            // find its next card.
            if (valides.Count != inconnues) return;
            // The most constrained cards come first, then by card number, giving a fixed order for
            // counting, drawing and enumeration.
            valides.Sort(delegate(int x, int y) { int cmp = Bits(autorisations[x]).CompareTo(Bits(autorisations[y])); return cmp != 0 ? cmp : x.CompareTo(y); });
            cartes = valides.ToArray(); masques = new int[cartes.Length];
            for (int i = 0; i < cartes.Length; i++) masques[i] = autorisations[cartes[i]];
            comptes = new long[capacites[0] + 1, capacites[1] + 1, capacites[2] + 1];
            for (int a = 0; a <= capacites[0]; a++) for (int b = 0; b <= capacites[1]; b++) for (int c = 0; c <= capacites[2]; c++) comptes[a, b, c] = -1;
            Nombre = Compter(capacites[0], capacites[1], capacites[2]);
        }

        /// <summary>
        /// Rejects a card outside 1..32 or one already owned, which is how duplicates across the
        /// hand, tricks and table are caught.
        /// </summary>
        private static bool Noter(int[] proprietaires, int carte, int proprietaire)
        {
            if (carte < 1 || carte > 32 || proprietaires[carte] != 0) return false;
            proprietaires[carte] = proprietaire; return true;
        }
        /// <summary>
        /// Counts the set bits among the three seat bits of a mask.
        /// </summary>
        private static int Bits(int masque) { return (masque & 1) + ((masque >> 1) & 1) + ((masque >> 2) & 1); }
        /// <summary>
        /// For a seat that already played in this trick, replays the trick up to that seat's card.
        /// It asks whether that card would still be legal from a hand of just that card plus the
        /// candidate. If the candidate would have forced another play, the seat cannot hold it.
        /// </summary>
        private static bool CompatibleAvecPli(EtatPublicIA e, int debut, int jouees, int proprietaire, int carte)
        {
            if (jouees == 0 || e.Pli[proprietaire - 1] == 0) return true;
            int[] pli = new int[4]; int siege = debut;
            for (int i = 0; i < jouees; i++) {
                int c = e.Pli[siege - 1]; if (siege == proprietaire) return ReglesIA.Jouables(new[] { c, carte }, siege, pli, e.Premier, e.Atout).Contains(c);
                pli[siege - 1] = c; siege = ReglesIA.Suivant(siege, e.Sens);
            }
            return true;
        }
        /// <summary>
        /// Counts ways to place the cards from index i onward with remaining capacities a, b, c.
        /// Since capacities sum to the card count, i equals the cards already placed. Example:
        /// masks {0,1} then {1}, capacities (1,1,0): placing card 0 at seat 0 leaves 1 way, at seat
        /// 1 leaves 0, total 1.
        /// </summary>
        private long Compter(int a, int b, int c)
        {
            long stock = comptes[a, b, c]; if (stock >= 0) return stock;
            int i = cartes.Length - a - b - c; if (i == cartes.Length) return comptes[a, b, c] = 1;
            int masque = masques[i]; long total = 0;
            if (a > 0 && (masque & 1) != 0) total += Compter(a - 1, b, c);
            if (b > 0 && (masque & 2) != 0) total += Compter(a, b - 1, c);
            if (c > 0 && (masque & 4) != 0) total += Compter(a, b, c - 1);
            return comptes[a, b, c] = total;
        }

        /// <summary>
        /// Draws one split uniformly among all Nombre. Each card goes to a seat with probability
        /// proportional to the completions left. Example: ga = 3, gb = 5 and a total of 10 send
        /// draws 0-2 to seat 0, 3-7 to seat 1 and 8-9 to seat 2.
        /// </summary>
        public List<int>[] Tirer(System.Random r)
        {
            if (r == null) { throw new ArgumentNullException("r"); }
            if (Nombre == 0) { throw new InvalidOperationException("Aucune répartition compatible avec les observations."); }
            List<int>[] mains = CreerMains();
            int a = capacites[0], b = capacites[1], c = capacites[2];
            for (int i = 0; i < cartes.Length; i++) {
                int masque = masques[i];
                long ga = a > 0 && (masque & 1) != 0 ? Compter(a - 1, b, c) : 0;
                long gb = b > 0 && (masque & 2) != 0 ? Compter(a, b - 1, c) : 0;
                long tirage = AleatoireInferieur(r, Compter(a, b, c));
                int cible;
                if (tirage < ga) { cible = 0; a--; }
                else if (tirage - ga < gb) { cible = 1; b--; }
                else { cible = 2; c--; }
                mains[joueurs[cible]].Add(cartes[i]);
            }
            return mains;
        }

        private long AleatoireInferieur(System.Random r, long maximum)
        {
            // Rejection sampling for an unbiased remainder. limite equals 2^64 mod n, so draws
            // below it are discarded and the accepted range is a whole multiple of n. maximum must
            // be positive.
            ulong n = (ulong)maximum, limite = (0UL - n) % n, tirage;
            do {
                r.NextBytes(octetsAleatoires); tirage = 0UL;
                for (int i = 0; i < 8; i++) tirage = (tirage << 8) | octetsAleatoires[i];
            } while (tirage < limite);
            return (long)(tirage % n);
        }

        /// <summary>
        /// Yields nothing unless the split count is between 1 and maximum; otherwise yields every
        /// split once.
        /// </summary>
        public IEnumerable<List<int>[]> Enumerer(int maximum)
        {
            if (Nombre == 0 || maximum < 1) yield break;
            if (Nombre > maximum) yield break;
            foreach (List<int>[] mains in EnumererDepuis(0, capacites[0], capacites[1], capacites[2], CreerMains())) yield return mains;
        }

        /// <summary>
        /// Depth-first over cards in counting order, trying seats 0, 1, 2 and skipping branches
        /// with no completion. The shared lists are undone after each branch, so each yielded split
        /// is a fresh copy.
        /// </summary>
        private IEnumerable<List<int>[]> EnumererDepuis(int i, int a, int b, int c, List<int>[] mains)
        {
            if (i == cartes.Length) {
                List<int>[] resultat = new List<int>[5];
                for (int j = 1; j <= 4; j++) resultat[j] = new List<int>(mains[j]);
                yield return resultat; yield break;
            }
            int masque = masques[i];
            if ((masque & 1) != 0 && a > 0 && Compter(a - 1, b, c) != 0) {
                mains[joueurs[0]].Add(cartes[i]);
                foreach (List<int>[] x in EnumererDepuis(i + 1, a - 1, b, c, mains)) yield return x;
                mains[joueurs[0]].RemoveAt(mains[joueurs[0]].Count - 1);
            }
            if ((masque & 2) != 0 && b > 0 && Compter(a, b - 1, c) != 0) {
                mains[joueurs[1]].Add(cartes[i]);
                foreach (List<int>[] x in EnumererDepuis(i + 1, a, b - 1, c, mains)) yield return x;
                mains[joueurs[1]].RemoveAt(mains[joueurs[1]].Count - 1);
            }
            if ((masque & 4) != 0 && c > 0 && Compter(a, b, c - 1) != 0) {
                mains[joueurs[2]].Add(cartes[i]);
                foreach (List<int>[] x in EnumererDepuis(i + 1, a, b, c - 1, mains)) yield return x;
                mains[joueurs[2]].RemoveAt(mains[joueurs[2]].Count - 1);
            }
        }

        /// <summary>
        /// Index 0 is unused; the observer's seat starts with the known hand, and the other seats
        /// start empty.
        /// </summary>
        private List<int>[] CreerMains()
        {
            List<int>[] mains = new List<int>[5];
            for (int j = 1; j <= 4; j++) mains[j] = j == joueur ? new List<int>(main) : new List<int>(8);
            return mains;
        }
    }

    /// <summary>
    /// Plays the greedy policy until at most seuilRecherche cards remain, then tries an exact
    /// search. If the budget runs out, the search has undone its moves, so the greedy policy
    /// finishes the hand from that same position.
    /// </summary>
    private static double Terminer(Simulation s, int joueur, int seuilRecherche, int budget)
    {
        while (s.Restantes > seuilRecherche) s.Jouer(Politique(s, s.Legales()));
        if (s.Restantes == 0) return s.Resultat(joueur);
        RechercheFin contexte = new RechercheFin(joueur, budget);
        double valeur;
        if (Rechercher(s, double.NegativeInfinity, double.PositiveInfinity, contexte, out valeur)) return valeur;
        while (s.Restantes > 0) s.Jouer(Politique(s, s.Legales()));
        return s.Resultat(joueur);
    }

    /// <summary>
    /// Alpha-beta over the rest of the hand from the evaluating player's team's view. It returns
    /// false once the node budget is exceeded, and every caller then abandons the whole search.
    /// </summary>
    private static bool Rechercher(Simulation s, double alpha, double beta, RechercheFin contexte, out double valeur)
    {
        if (s.Restantes == 0) { valeur = s.Resultat(contexte.Joueur); return true; }
        if (++contexte.Noeuds > contexte.Budget) { valeur = 0; return false; }
        double alphaOrigine = alpha, betaOrigine = beta;
        CleFin cle = new CleFin(s);
        EntreeFin memoire;
        // Stored entries: Borne 0 is an exact value, 1 a lower bound that raises alpha, and -1 an
        // upper bound that lowers beta. A window closed by the bound returns at once.
        if (contexte.Table.TryGetValue(cle, out memoire)) {
            if (memoire.Borne == 0) { valeur = memoire.Valeur; return true; }
            if (memoire.Borne > 0) alpha = Math.Max(alpha, memoire.Valeur); else beta = Math.Min(beta, memoire.Valeur);
            if (alpha >= beta) { valeur = memoire.Valeur; return true; }
        }
        // The side to move maximizes when it is the evaluating player's team.
        bool max = ReglesIA.Equipe(s.Joueur) == ReglesIA.Equipe(contexte.Joueur);
        valeur = max ? double.NegativeInfinity : double.PositiveInfinity;
        List<int> legales = s.Legales();
        Ordonner(s, legales);
        for (int i = 0; i < legales.Count; i++) {
            bool sym = false;
            // A card equivalent to one already tried would give the same value, so it is skipped.
            for (int j = 0; j < i; j++) if (Equivalentes(s, legales[i], legales[j])) { sym = true; break; }
            if (sym) continue;
            CoupSauve sauve = s.Jouer(legales[i]);
            double valeurEnfant;
            bool continuer;
            // Annuler runs even when the child aborts, so the simulation is always restored to
            // this node's position.
            try { continuer = Rechercher(s, alpha, beta, contexte, out valeurEnfant); }
            finally { s.Annuler(sauve); }
            if (!continuer) return false;
            if (max) { valeur = Math.Max(valeur, valeurEnfant); alpha = Math.Max(alpha, valeur); }
            else { valeur = Math.Min(valeur, valeurEnfant); beta = Math.Min(beta, valeur); }
            if (alpha >= beta) break;
        }
        // The table stops accepting new or updated entries at 4096 positions. The bound type comes
        // from comparing the result with the window this node received.
        if (contexte.Table.Count < 4096)
            contexte.Table[cle] = new EntreeFin { Valeur = valeur, Borne = valeur <= alphaOrigine ? -1 : (valeur >= betaOrigine ? 1 : 0) };
        return true;
    }

    /// <summary>
    /// Two cards of the same suit and points are interchangeable when no card of that suit ranked
    /// between them remains in the trick or in another player's hand.
    /// </summary>
    private static bool Equivalentes(Simulation s, int a, int b)
    {
        if (ReglesIA.Couleur(a) != ReglesIA.Couleur(b) || ReglesIA.Points(a, s.Atout) != ReglesIA.Points(b, s.Atout)) return false;
        int bas = Math.Min(ReglesIA.Rang(a, s.Atout), ReglesIA.Rang(b, s.Atout)), haut = Math.Max(ReglesIA.Rang(a, s.Atout), ReglesIA.Rang(b, s.Atout));
        Func<int, bool> entre = c => { int r = ReglesIA.Rang(c, s.Atout); return ReglesIA.Couleur(c) == ReglesIA.Couleur(a) && r > bas && r < haut; };
        foreach (int c in s.Pli) if (entre(c)) return false;
        for (int j = 1; j <= 4; j++) if (j != s.Joueur) foreach (int c in s.Mains[j]) if (entre(c)) return false;
        return true;
    }

    /// <summary>
    /// Insertion sort by descending OrdreTactique, so likely strong moves are searched first; equal
    /// scores keep their order.
    /// </summary>
    private static void Ordonner(Simulation s, List<int> cartes)
    {
        for (int i = 1; i < cartes.Count; i++) {
            int carte = cartes[i]; int j = i - 1; double note = OrdreTactique(s, carte);
            while (j >= 0 && OrdreTactique(s, cartes[j]) < note) { cartes[j + 1] = cartes[j]; j--; }
            cartes[j + 1] = carte;
        }
    }

    /// <summary>
    /// Move-ordering score: on a lead the opening heuristic; otherwise 30 for beating the current
    /// winner, double points when the partner is winning, minus the cost of spending the card.
    /// </summary>
    private static double OrdreTactique(Simulation s, int carte)
    {
        if (s.NombrePli == 0) return NoteOuverture(s, carte);
        int maitre = ReglesIA.Maitre(s.Pli, s.Premier, s.Atout);
        bool gagne = ReglesIA.Bat(carte, s.Pli[maitre - 1], ReglesIA.Couleur(s.Premier), s.Atout);
        return (gagne ? 30 : 0) + (maitre == ReglesIA.Partenaire(s.Joueur) ? ReglesIA.Points(carte, s.Atout) * 2 : 0) - Conservation(s, carte);
    }

    /// <summary>
    /// Uses the simulation's full knowledge: no higher card of the suit remains in any hand or in
    /// the trick.
    /// </summary>
    private static bool Maitresse(Simulation s, int carte)
    {
        int couleur = ReglesIA.Couleur(carte), rang = ReglesIA.Rang(carte, s.Atout);
        for (int j = 1; j <= 4; j++) foreach (int c in s.Mains[j]) if (ReglesIA.Couleur(c) == couleur && ReglesIA.Rang(c, s.Atout) > rang) return false;
        foreach (int c in s.Pli) if (ReglesIA.Couleur(c) == couleur && ReglesIA.Rang(c, s.Atout) > rang) return false;
        return true;
    }

    /// <summary>
    /// Cost of spending a card. Example: a 10-point non-trump master costs 5.5 + 0 + 6 = 11.5.
    /// </summary>
    private static double Conservation(Simulation s, int carte)
    {
        return ReglesIA.Points(carte, s.Atout) * 0.55 + (ReglesIA.Couleur(carte) == s.Atout ? 4 + ReglesIA.Rang(carte, s.Atout) * 0.2 : 0) + (Maitresse(s, carte) ? 6 : 0);
    }

    private static int CompteCouleur(IList<int> main, int couleur) { int n = 0; foreach (int c in main) if (ReglesIA.Couleur(c) == couleur) n++; return n; }

    /// <summary>
    /// Lead heuristic with full knowledge of all hands. atouts and mainMax count the opponents'
    /// trumps; couleursAtouts counts opponents who are void in the card's suit but can ruff it.
    /// </summary>
    private static double NoteOuverture(Simulation s, int carte)
    {
        int joueur = s.Joueur, partenaire = ReglesIA.Partenaire(joueur), equipe = ReglesIA.Equipe(joueur);
        int couleur = ReglesIA.Couleur(carte), points = ReglesIA.Points(carte, s.Atout), atouts = 0, mainMax = 0, couleursAtouts = 0;
        bool maitre = Maitresse(s, carte), enchere = equipe == ReglesIA.Equipe(s.Preneur);
        for (int j = 1; j <= 4; j++) if (ReglesIA.Equipe(j) != equipe) {
            int n = CompteCouleur(s.Mains[j], s.Atout); atouts += n; mainMax = Math.Max(mainMax, n);
            if (couleur != s.Atout && n > 0 && !ReglesIA.ACouleur(s.Mains[j], couleur)) couleursAtouts++;
        }
        double note = -Conservation(s, carte) * 0.35;
        if (maitre) note += 24 + points * 1.2;
        if (couleur == s.Atout) {
            // Leading trump scores badly when opponents have none left. The taker's side gains
            // when the trump is master or this hand clearly outnumbers each opponent. Defenders
            // early in the hand with other suits lose 75 when StrategieEntame is on, and 15
            // otherwise.
            if (atouts == 0) note -= 24;
            else if (enchere) { int mien = CompteCouleur(s.Mains[joueur], s.Atout); if (maitre) note += 32; else if (mien >= 3 && mien >= mainMax + 2) note += 16 - points * 0.6; else note -= 8; }
            else if (s.StrategieEntame && s.Restantes > 8 && CompteCouleur(s.Mains[joueur], s.Atout) < s.Mains[joueur].Count) note -= 75;
            else note -= 15;
        } else {
            // Each opponent able to ruff costs 35; a suit the partner called or holds a master in
            // gains.
            note -= couleursAtouts * 35;
            if (s.Appels[partenaire] == couleur) note += 14;
            foreach (int c in s.Mains[partenaire]) if (ReglesIA.Couleur(c) == couleur && Maitresse(s, c)) { note += 12; break; }
            int mienCouleur = CompteCouleur(s.Mains[joueur], couleur); if (!maitre && mienCouleur >= 3 && couleursAtouts == 0) note += 5 + mienCouleur;
            if (ReglesIA.Valeur(carte) == 4 && !maitre) note -= 8;
        }
        return note;
    }

    /// <summary>
    /// Greedy choice for simulated play. A lead is scored by NoteOuverture. A follow plays the
    /// card, searches the rest of the trick, and subtracts the card's cost while adding its signal
    /// bonus. The first best card wins ties.
    /// </summary>
    private static int Politique(Simulation s, List<int> legales)
    {
        if (legales.Count == 0) throw new InvalidOperationException("Simulation N2 : aucune carte légale.");
        if (legales.Count == 1) return legales[0];
        int meilleur = legales[0]; double meilleureNote = double.NegativeInfinity;
        // ecart is this team's point lead before the trick, against which FinDuPli measures the
        // change.
        int equipe = ReglesIA.Equipe(s.Joueur), ecart = s.Points[equipe] - s.Points[1 - equipe];
        foreach (int carte in legales) {
            double note;
            if (s.NombrePli == 0) note = NoteOuverture(s, carte);
            else {
                double garde = Conservation(s, carte), signal = NoteSignal(s, carte);
                CoupSauve sauve = s.Jouer(carte);
                try { note = FinDuPli(s, equipe, ecart, double.NegativeInfinity, double.PositiveInfinity) - garde + signal; }
                finally { s.Annuler(sauve); }
            }
            if (note > meilleureNote) { meilleureNote = note; meilleur = carte; }
        }
        return meilleur;
    }

    /// <summary>
    /// Minimax over the remaining cards of the current trick, with the scoring team as maximizer.
    /// Each card adds its cost against the side that spends it, and the alpha-beta window is
    /// shifted by that cost.
    /// </summary>
    private static double FinDuPli(Simulation s, int equipe, int pointsAvant, double alpha, double beta)
    {
        // Example: a lead of 10 before and 30 after gives 2 * 20 = 40, then +3 because the winner,
        // who now leads, is on the scoring team.
        if (s.NombrePli == 0) return 2 * (s.Points[equipe] - s.Points[1 - equipe] - pointsAvant) + (ReglesIA.Equipe(s.Joueur) == equipe ? 3 : -3);
        bool max = ReglesIA.Equipe(s.Joueur) == equipe;
        double valeur = max ? double.NegativeInfinity : double.PositiveInfinity;
        foreach (int carte in s.Legales()) {
            double cout = Conservation(s, carte) * (max ? -1 : 1);
            CoupSauve sauve = s.Jouer(carte);
            double note;
            try { note = cout + FinDuPli(s, equipe, pointsAvant, alpha - cout, beta - cout); }
            finally { s.Annuler(sauve); }
            if (max) { valeur = Math.Max(valeur, note); alpha = Math.Max(alpha, valeur); }
            else { valeur = Math.Min(valeur, note); beta = Math.Min(beta, valeur); }
            if (alpha >= beta) break;
        }
        return valeur;
    }

    /// <summary>
    /// Only for a low off-suit, non-trump discard while the partner wins: +4 when another card of
    /// that suit in hand is master, else -2.
    /// </summary>
    private static double NoteSignal(Simulation s, int carte)
    {
        int couleur = ReglesIA.Couleur(carte);
        if (couleur == s.Atout || couleur == ReglesIA.Couleur(s.Premier) || ReglesIA.Points(carte, s.Atout) > 4
            || ReglesIA.Maitre(s.Pli, s.Premier, s.Atout) != ReglesIA.Partenaire(s.Joueur)) return 0;
        foreach (int c in s.Mains[s.Joueur]) if (c != carte && ReglesIA.Couleur(c) == couleur && Maitresse(s, c)) return 4;
        return -2;
    }

    /// <summary>
    /// Snapshot of everything Jouer changes, so Annuler can restore it. Index puts the card back at
    /// its old position in the sorted hand.
    /// </summary>
    private struct CoupSauve
    {
        public int Joueur, Premier, Belote, NombrePli, Carte, Index, C0, C1, C2, C3, P0, P1, T0, T1, A1, A2, A3, A4;
        public CoupSauve(Simulation s, int carte, int index)
        { Joueur = s.Joueur; Premier = s.Premier; Belote = s.Belote; NombrePli = s.NombrePli; Carte = carte; Index = index; C0 = s.Pli[0]; C1 = s.Pli[1]; C2 = s.Pli[2]; C3 = s.Pli[3]; P0 = s.Points[0]; P1 = s.Points[1]; T0 = s.Plis[0]; T1 = s.Plis[1]; A1 = s.Appels[1]; A2 = s.Appels[2]; A3 = s.Appels[3]; A4 = s.Appels[4]; }
    }

    /// <summary>
    /// Per-search state: the evaluating seat, the node budget, the nodes used so far and the
    /// transposition table.
    /// </summary>
    private sealed class RechercheFin
    {
        public readonly int Joueur, Budget;
        public int Noeuds;
        public readonly Dictionary<CleFin, EntreeFin> Table = new Dictionary<CleFin, EntreeFin>();
        public RechercheFin(int joueur, int budget) { Joueur = joueur; Budget = budget; }
    }

    /// <summary>
    /// Position key for the transposition table: the four hand bitmasks, the trick and a packed
    /// summary of turn, lead, tricks and belote.
    /// </summary>
    private struct CleFin : IEquatable<CleFin>
    {
        private readonly uint h1, h2, h3, h4, pli;
        private readonly int situation;
        /// <summary>
        /// Trick cards take 6 bits each. situation packs Joueur at bit 0, Premier at 3, Points[0]
        /// at 9, the two trick counts at 17 and 21 and Belote at 25.
        /// </summary>
        public CleFin(Simulation s) { h1 = s.Masques[1]; h2 = s.Masques[2]; h3 = s.Masques[3]; h4 = s.Masques[4]; pli = (uint)(s.Pli[0] | (s.Pli[1] << 6) | (s.Pli[2] << 12) | (s.Pli[3] << 18)); situation = s.Joueur | (s.Premier << 3) | (s.Points[0] << 9) | (s.Plis[0] << 17) | (s.Plis[1] << 21) | (s.Belote << 25); }
        public bool Equals(CleFin k) { return h1 == k.h1 && h2 == k.h2 && h3 == k.h3 && h4 == k.h4 && pli == k.pli && situation == k.situation; }
        public override bool Equals(object o) { return o is CleFin && Equals((CleFin)o); }
        public override int GetHashCode() { return (((((int)h1 * 397 ^ (int)h2) * 397 ^ (int)h3) * 397 ^ (int)h4) * 397 ^ (int)pli) * 397 ^ situation; }
    }

    /// <summary>
    /// Borne 0 means exact, 1 a lower bound and -1 an upper bound.
    /// </summary>
    private struct EntreeFin { public double Valeur; public int Borne; }

    private const int MaximumEchantillons = 96;

    private const int BudgetFinDeManche = 6000;

    /// <summary>
    /// A full-information copy of a hand in progress, played forward with Jouer and undone with
    /// Annuler.
    /// </summary>
    private sealed class Simulation
    {
        public readonly List<int>[] Mains = new List<int>[5];
        /// <summary>
        /// Masques[j] mirrors Mains[j] with bit c-1 set for each card c.
        /// </summary>
        public readonly uint[] Masques = new uint[5];
        public readonly int[] Pli, Points, Plis, Appels;
        public int Joueur, Premier, Atout, Preneur, Sens, Belote, Litige, Restantes, NombrePli;
        public bool StrategieEntame = true;
        /// <summary>
        /// Copies and sorts each hand so Jouer's recorded index stays meaningful. Restantes counts
        /// every card still in the four hands.
        /// </summary>
        public Simulation(EtatPublicIA e, List<int>[] mains)
        {
            for (int j = 1; j <= 4; j++) {
                Mains[j] = new List<int>(mains[j]); Mains[j].Sort(); Restantes += Mains[j].Count;
                foreach (int c in Mains[j]) Masques[j] |= 1U << c - 1; }
            Pli = (int[])e.Pli.Clone(); Points = (int[])e.Points.Clone(); Plis = (int[])e.Plis.Clone();
            Appels = e.Appels == null ? new int[5] : (int[])e.Appels.Clone();
            Joueur = e.Joueur; Premier = e.Premier; Atout = e.Atout; Preneur = e.Preneur; Sens = e.Sens; Belote = e.BeloteAnnoncee; Litige = e.Litige;
            foreach (int c in Pli) if (c != 0) NombrePli++;
        }

        public Simulation(Simulation s)
        {
            for (int j = 1; j <= 4; j++) { Mains[j] = new List<int>(s.Mains[j]); Masques[j] = s.Masques[j]; }
            Pli = (int[])s.Pli.Clone(); Points = (int[])s.Points.Clone(); Plis = (int[])s.Plis.Clone(); Appels = (int[])s.Appels.Clone();
            Joueur = s.Joueur; Premier = s.Premier; Atout = s.Atout; Preneur = s.Preneur; Sens = s.Sens; Belote = s.Belote; Litige = s.Litige;
            Restantes = s.Restantes; NombrePli = s.NombrePli; StrategieEntame = s.StrategieEntame;
        }

        /// <summary>
        /// Legal cards for the seat to move, under the same rules as real play.
        /// </summary>
        public List<int> Legales() { return ReglesIA.Jouables(Mains[Joueur], Joueur, Pli, Premier, Atout); }

        public CoupSauve Jouer(int carte)
        {
            int index = Mains[Joueur].IndexOf(carte);
            // The card must be in the mover's hand and the mover's trick slot must be empty.
            if (index < 0 || Pli[Joueur - 1] != 0) { throw new InvalidOperationException("Simulation N2 : pose incohérente."); }
            CoupSauve s = new CoupSauve(this, carte, index);
            int couleur = ReglesIA.Couleur(carte), partenaire = ReglesIA.Partenaire(Joueur);
            // Leading the suit the partner called clears that call, and a small discard under the
            // partner's winning card records a call.
            if (NombrePli == 0) { Premier = carte; if (Appels[partenaire] == couleur) Appels[partenaire] = 0; }
            else if (couleur != Atout && couleur != ReglesIA.Couleur(Premier) && ReglesIA.Points(carte, Atout) <= 4 && ReglesIA.Maitre(Pli, Premier, Atout) == partenaire) Appels[Joueur] = couleur;
            // When the first belote is not yet recorded, playing one of the trump cards of values
            // 6 and 7 while still holding the other credits the belote to this player.
            if (Belote == 0 && couleur == Atout && (ReglesIA.Valeur(carte) == 6 || ReglesIA.Valeur(carte) == 7)) { int cherche = (Atout - 1) * 8 + (ReglesIA.Valeur(carte) == 6 ? 7 : 6); if (Mains[Joueur].Contains(cherche)) Belote = Joueur; }
            // Removes the card from hand and mask and puts it in the mover's trick slot.
            Mains[Joueur].RemoveAt(index); Masques[Joueur] &= ~(1U << carte - 1); Pli[Joueur - 1] = carte; Restantes--; NombrePli++;
            // A full trick scores its card points to the winner's team, adds 10 on the last trick,
            // clears the table and lets the winner lead. Otherwise the next seat in the direction
            // of play moves.
            if (NombrePli == 4) {
                int maitre = ReglesIA.Maitre(Pli, Premier, Atout), camp = ReglesIA.Equipe(maitre);
                foreach (int c in Pli) Points[camp] += ReglesIA.Points(c, Atout);
                Plis[camp]++; if (Restantes == 0) Points[camp] += 10; Array.Clear(Pli, 0, 4); NombrePli = 0; Premier = 0; Joueur = maitre;
            } else Joueur = ReglesIA.Suivant(Joueur, Sens);
            return s;
        }

        public void Annuler(CoupSauve s)
        {
            // Joueur is restored first, so the card goes back into the hand of the seat that
            // played it.
            Joueur = s.Joueur; Premier = s.Premier; Belote = s.Belote; NombrePli = s.NombrePli; Restantes++;
            Mains[Joueur].Insert(s.Index, s.Carte); Masques[Joueur] |= 1U << s.Carte - 1;
            Pli[0] = s.C0; Pli[1] = s.C1; Pli[2] = s.C2; Pli[3] = s.C3; Points[0] = s.P0; Points[1] = s.P1; Plis[0] = s.T0; Plis[1] = s.T1;
            Appels[1] = s.A1; Appels[2] = s.A2; Appels[3] = s.A3; Appels[4] = s.A4;
        }

        /// <summary>
        /// Final score difference from the given seat's team view, using the rules' end-of-hand
        /// scoring.
        /// </summary>
        public double Resultat(int joueur)
        {
            int[] scores = ReglesIA.ScoresFinaux(Points[0], Points[1], Plis[0], Plis[1], Preneur, Belote, Litige);
            int equipe = ReglesIA.Equipe(joueur);
            return scores[equipe] - scores[1 - equipe];
        }
    }
}
