/// <summary>
/// Snapshot of one finished trick: the four cards are copied from the given array and indexed by
/// seat, and six integer facts about the trick are set only by the constructor.
/// </summary>
public sealed class ReleveDernierPli
{
    private readonly int[] cartes;

    public int Manche { get; private set; }
    public int Numero { get; private set; }
    public int PremierJoueur { get; private set; }
    public int Sens { get; private set; }
    public int Gagnant { get; private set; }
    public int Atout { get; private set; }

    public ReleveDernierPli(int[] pli, int manche, int numero, int premierJoueur, int sens, int gagnant, int atout)
    {
        cartes = (int[])pli.Clone();
        Manche = manche;
        Numero = numero;
        PremierJoueur = premierJoueur;
        Sens = sens;
        Gagnant = gagnant;
        Atout = atout;
    }

    public int CarteDuJoueur(int joueur)
    {
        if (joueur < 1 || joueur > 4)
            throw new System.ArgumentOutOfRangeException(nameof(joueur));
        // Seat 1 reads cartes[0] and seat 4 reads cartes[3]. Because of the clone, later changes
        // to the caller's array never show here.
        return cartes[joueur - 1];
    }
}
