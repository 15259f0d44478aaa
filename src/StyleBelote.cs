/// <summary>
/// Declares two enums: NiveauIA with the values 1 and 2, and the three TypeJeuCartes variants.
/// </summary>
public enum NiveauIA
{
    Niveau1 = 1,
    Niveau2 = 2
}

public enum TypeJeuCartes
{
    Origine,
    Alternatif,
    Vintage
}
