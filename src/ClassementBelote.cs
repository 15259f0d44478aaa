/*
 * Checks a parsed ranking response and shortens player names for display. Valider first checks the
 * success flag, the expected version string and a parseable generation timestamp. It then checks
 * the three periods: day and week may hold up to three scores, and year at most one. Every score
 * row must have a name, a difference within ±9999 that does not rise from the row before, and a
 * date inside its period. Any failure throws ArgumentException.
 */
using System;
using System.Globalization;
using System.Text;

[Serializable]
public sealed class ClassementBelote
{
	public bool ok;
	public string version;
	public string genere_a;
	public PeriodeClassement jour;
	public PeriodeClassement semaine;
	public PeriodeClassement annee;

	public static void Valider(ClassementBelote resultat)
	{
		DateTimeOffset genere;
		if (resultat == null || !resultat.ok || resultat.version != "3DBELOTE3" || !DateTimeOffset.TryParse(
			resultat.genere_a, CultureInfo.InvariantCulture, DateTimeStyles.None, out genere))
			throw new ArgumentException("Réponse de classement invalide.");
		Valider(resultat.jour, 3);
		Valider(resultat.semaine, 3);
		Valider(resultat.annee, 1);
	}

	private static void Valider(PeriodeClassement periode, int maximum)
	{
		DateTime debut, fin;
		if (periode == null || periode.scores == null || periode.scores.Length > maximum ||
			!Date(periode.debut, out debut) || !Date(periode.fin, out fin) || debut > fin)
			throw new ArgumentException("Période de classement invalide.");
		// Starting at int.MaxValue lets the first row pass, and each later row may not exceed the
		// one before it. So differences 12, 12, 5 pass, but 5, 12 throws.
		int dernier = int.MaxValue;
		foreach (EntreeClassement entree in periode.scores) {
			DateTime jour;
			if (entree == null || entree.nom == null || entree.nom.Length > 1024 ||
				entree.difference < -9999 || entree.difference > 9999 || entree.difference > dernier ||
				!Date(entree.date, out jour) || jour < debut || jour > fin)
				throw new ArgumentException("Ligne de classement invalide.");
			dernier = entree.difference;
		}
	}

	/// <summary>
	/// Only exact yyyy-MM-dd text parses, so a time part or a null value returns false.
	/// </summary>
	public static bool Date(string valeur, out DateTime date)
	{
		return DateTime.TryParseExact(valeur, "yyyy-MM-dd", CultureInfo.InvariantCulture,
			DateTimeStyles.None, out date);
	}

	public static string NomCourt(string nom, int longueur = 24)
	{
		StringBuilder propre = new StringBuilder();
		// Control characters are dropped after trimming, so a name made only of spaces or control
		// characters becomes "Anonyme".
		string texte = (nom ?? "").Trim();
		for (int i = 0; i < texte.Length; i++) {
			char car = texte[i];
			if (!char.IsControl(car)) propre.Append(car);
		}
		string valeur = propre.Length == 0 ? "Anonyme" : propre.ToString();
		// Lengths are counted in text elements rather than chars, so surrogate pairs and combining
		// marks are not split. With longueur 24, a 30-element name keeps 23 elements plus the
		// ellipsis, 24 in all.
		StringInfo info = new StringInfo(valeur);
		return info.LengthInTextElements <= longueur
			? valeur : info.SubstringByTextElements(0, longueur - 1) + "…";
	}
}

[Serializable]
public sealed class PeriodeClassement
{
	public string debut;
	public string fin;
	public EntreeClassement[] scores;
}

[Serializable]
public sealed class EntreeClassement
{
	public string nom;
	public string date;
	public int difference;
}
