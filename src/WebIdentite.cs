/*
 * Exposes a request token property and a check that accepts only absolute HTTPS addresses on the
 * default port for one fixed host.
 */
using System;

public static class WebIdentite
{
    public static string Csrf => "";
}

public static class WebOrigine
{
    public static bool AdresseAutorisee(string adresse)
    {
        return Uri.TryCreate(adresse, UriKind.Absolute, out var uri)
            && uri.Scheme == Uri.UriSchemeHttps && string.Equals(uri.Host, "jeu-cartes.example",
                StringComparison.OrdinalIgnoreCase) && uri.IsDefaultPort;
    }
}
