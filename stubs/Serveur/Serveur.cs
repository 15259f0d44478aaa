// DOUBLURE (stand-in) du côté web du jeu, sur 127.0.0.1 seulement : ni le vrai site des scores ni le vrai serveur
// de jeu, mais un programme simple qui fait le travail que le jeu leur demande.
//   - le site des scores : GET /classementBelote.php (le JSON que lit ClassementBelote) et POST /ajoutScore.php
//     (le formulaire de ResultatScoreEnLigne.Champs) ;
//   - le serveur du jeu en ligne : WebSocket ws://127.0.0.1:PORT/belote (TableBelote.cs), protocole ci-dessous.
// Démarrage : dotnet run --project stubs/Serveur -- [--port 8765] [--scores FICHIER.json] [--date AAAA-MM-JJ]
//   --port   : port d'écoute (8765 par défaut ; 0 : un port libre). La ligne « Serveur prêt : http://127.0.0.1:PORT »
//              est écrite sur la sortie standard quand il écoute.
//   --scores : fichier JSON des scores publiés (créé au premier score) ; sans lui, les scores restent en mémoire.
//   --date   : le jour pris pour « aujourd'hui » (heure de Paris sinon), pour les scores publiés et les périodes.
//
// SITE DES SCORES
//   POST /ajoutScore.php, formulaire nom, score, difference (une valeur chacun) : nom non vide après Trim, 1024
//   caractères au plus ; score entier 0..9999 ; difference entier -9999..9999, au plus score (les adversaires ont au
//   moins 0). Accepté : 200 « Ok score inscrit », le score est gardé avec la date du jour. Refusé : 400 et le motif.
//   GET /classementBelote.php : {"ok":true,"version":"3DBELOTE3","genere_a":"AAAA-MM-JJTHH:mm:ss+01:00",
//   "jour":P,"semaine":P,"annee":P}, P = {"debut":"AAAA-MM-JJ","fin":"AAAA-MM-JJ","scores":[{"nom","date","difference"}]}.
//   Jour : aujourd'hui, les 3 meilleurs ; semaine : du lundi au dimanche, les 3 meilleurs ; année : du 1er janvier
//   au 31 décembre, le meilleur. Classés par écart (difference) décroissant ; à égalité, le plus ancien d'abord.
//
// PROTOCOLE DU JEU EN LIGNE (écrit ici une seule fois ; UI_Multijoueur le suit)
// Un message est un texte JSON (UTF-8) : un objet dont le champ "type" vient en premier.
// Sièges 1 à 4 ; équipe 0 (« Nous » vu du siège 1) : sièges 1 et 3 ; équipe 1 : sièges 2 et 4. Le siège suivant est
// ReglesIA.Suivant(siege, sens), sens -1 (horaire, par défaut) ou 1 (antihoraire). Cartes 1 à 32 comme dans le jeu :
// couleur (c - 1) / 8 + 1 (1 carreau, 2 cœur, 3 pique, 4 trèfle), valeur (c - 1) % 8 + 1 (7, 8, 9, 10, V, D, R, As).
//
// Produits par ConnexionMultijoueur lui-même, jamais envoyés par le serveur :
//   {"type":"connexion"}                              la connexion est établie
//   {"type":"deconnexion","motif":"..."}              la connexion est perdue ou fermée (arrêt du serveur : 1001)
//
// Client -> serveur (les champs absents valent 0, "" ou false) :
//   {"type":"nom","nom":"Alice","licence":true}       se nommer (24 caractères au plus ; vide : « Joueur N ») ;
//                                                     licence : le joueur est enregistré (médaille dans les listes)
//   {"type":"creer"}                                  créer une table et s'y asseoir au siège 1, comme hôte
//   {"type":"rejoindre","table":3,"siege":0}          s'asseoir à une table hors partie ; siege 1..4, 0 : le premier libre
//   {"type":"quitter"}                                quitter sa table (en partie, un bot prend le siège ; l'hôte parti,
//                                                     le premier humain assis le devient). Fermer le WebSocket vaut quitter.
//   {"type":"reglages","vitesse":2,"sens":-1}         hôte, hors partie : vitesse 1..3 (pour l'animation des clients), sens
//   {"type":"bots","partenaire":1,"adversaires":2}    hôte, hors partie : niveau 1 ou 2 (0 : inchangé) du bot en face de
//                                                     l'hôte et des deux autres
//   {"type":"demarrer"}                               hôte, hors partie : bots dans les sièges vides, partie neuve, 1re donne
//   {"type":"passer"}                                 à son tour d'enchère
//   {"type":"prendre","couleur":0}                    à son tour d'enchère ; au 1er tour l'atout est la couleur de la
//                                                     retournée (couleur ignorée), au 2e couleur 1..4 autre que celle-ci
//   {"type":"jouer","carte":17}                       à son tour de jeu, une carte de prive.jouables
//   {"type":"continuer"}                              après le score d'une donne (phase "score")
//
// Serveur -> client :
//   {"type":"liste","siege":0,"tables":[TABLE...]}    à la connexion, puis à tous après chaque commande acceptée
//   {"type":"table","siege":S,"table":TABLE,"partie":PARTIE,"prive":{"main":[C...],"jouables":[C...]}}
//       la vue du siège S, envoyée à chaque humain de la table après chaque changement. "partie" est absent tant que
//       la table n'a pas démarré ; prive ne montre que la main de ce siège et, à son tour de jeu, ses cartes jouables.
//   {"type":"erreur","siege":0,"motif":"..."}         commande refusée ; rien n'a changé
// TABLE   = {"id":1,"hote":1,"enCours":false,"vitesse":2,"sens":-1,"partenaire":1,"adversaires":1,"joueurs":[
//            {"siege":1,"nom":"Alice","licence":true,"bot":false}, ... les 4 sièges ; siège libre : nom "", bot false]}
// PARTIE  = {"tour":T,"donne":D,"donneur":S,"sens":-1,"atout":A,"retournee":C,"tourPrise":1,"phase":"prise",
//            "pli":[C...],"evenements":[EV...],"preneur":S,"joueur":S,"scores":[N,E],"points":[N,E],"plis":[N,E],
//            "litige":0,"attente":[S...],"manches":[MANCHE...],"dernier":DERNIER}
//   tour      croît strictement d'une vue à la suivante d'une table ; toutes les vues d'un changement ont le même.
//   donne     numéro de la distribution dans la partie, redonnes comprises (1, 2, ...) ; nouvelle donne : nouveau numéro.
//   phase     "prise"          enchères (tourPrise 1 ou 2), retournee au milieu, mains de 5 cartes
//             "redistribution" les quatre ont passé deux fois ; la vue suivante est une nouvelle donne (donneur suivant)
//             "jeu"            les plis ; mains de 8 cartes dès la vue qui porte l'événement "prend"
//             "score"          donne comptée (manches, scores) ; attente : sièges humains dont on attend "continuer",
//                              la donne suivante part quand tous l'ont envoyé
//             "finie"          une équipe a au moins 1000 points et plus que l'autre ; l'hôte peut redémarrer
//   pli       cartes posées du pli en cours, dans l'ordre de jeu ; la 4e carte a sa vue (pli plein), l'événement "pli"
//             vient dans la vue suivante (pli vide).
//   joueur    siège qui doit enchérir ou jouer (0 : personne) ; preneur : 0 tant que personne n'a pris ; atout : 0 de même.
//   scores    totaux de la partie ; points, plis : points de cartes (dix de der compris) et plis de la donne en cours ;
//   litige    points en litige, versés à la donne suivante. Le donneur de la 1re donne est tiré au sort ; le premier à
//             parler et à jouer est le suivant du donneur.
// EV      = {"tour":T,"siege":S,"type":X,"valeur":V} : tous ceux de la donne, dans l'ordre ; tour : celui de la vue qui
//            l'apporte. "passe" (valeur 0), "prend" (valeur : atout), "belote" puis "rebelote" (valeur : la dame ou le
//            roi d'atout, juste avant son "carte" ; annoncées d'office par qui tient les deux), "carte" (valeur : la
//            carte), "pli" (siege : le gagnant, valeur : points du pli, dix de der compris).
// MANCHE  = {"donne":D,"preneur":S,"atout":A,"belote":S ou 0,"points":[N,E],"plis":[N,E],"resultat":[N,E]}, resultat
//            étant ReglesIA.ScoresFinaux de la donne (belote et litige compris).
// DERNIER = {"donne":D,"numero":1..8 (0 : aucun pli encore),"premier":S,"gagnant":S,"atout":A,"cartes":[carte des
//            sièges 1 à 4]} : le dernier pli ramassé de la partie.
// Bots : prennent avec le valet et deux autres cartes de la couleur ; jouent la plus faible carte qui gagne le pli si
// leur partenaire n'est pas maître, sinon la plus faible jouable. Les niveaux sont gardés et montrés, sans effet ici.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Primitives;

IConfiguration reglages = new ConfigurationBuilder().AddCommandLine(args).Build();
WebApplicationBuilder constructeur = WebApplication.CreateBuilder();
constructeur.Logging.SetMinimumLevel(LogLevel.Warning);
constructeur.WebHost.UseUrls("http://127.0.0.1:" + (reglages["port"] ?? "8765"));
WebApplication application = constructeur.Build();
SiteScores.Configurer(reglages["scores"], reglages["date"]);
application.UseWebSockets();
application.MapGet("/classementBelote.php", () => Results.Text(SiteScores.Classement(), "application/json; charset=utf-8"));
application.MapPost("/ajoutScore.php", SiteScores.Ajouter);
application.Map("/belote", Salon.Servir);
application.Lifetime.ApplicationStopping.Register(Salon.Arreter);
await application.StartAsync();
Console.WriteLine("Serveur prêt : " + string.Join(" ", application.Urls));
await application.WaitForShutdownAsync();

static class Json
{
    // Champs publics, valeurs nulles omises, accents écrits tels quels.
    internal static readonly JsonSerializerOptions Options = new JsonSerializerOptions
    {
        IncludeFields = true, DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
    };
}

sealed class ScorePublie
{
    public string nom, date;
    public int score, difference;
}

static class SiteScores
{
    private static readonly List<ScorePublie> scores = new List<ScorePublie>();
    private static readonly TimeZoneInfo paris = TimeZoneInfo.FindSystemTimeZoneById("Europe/Paris");
    private static string fichier;
    private static DateTime? jourFixe;

    internal static void Configurer(string chemin, string jour)
    {
        fichier = chemin;
        if (jour != null) jourFixe = DateTime.ParseExact(jour, "yyyy-MM-dd", CultureInfo.InvariantCulture);
        if (fichier != null && File.Exists(fichier))
            scores.AddRange(JsonSerializer.Deserialize<List<ScorePublie>>(File.ReadAllText(fichier), Json.Options));
    }

    private static DateTimeOffset Maintenant()
    {
        DateTimeOffset maintenant = TimeZoneInfo.ConvertTime(DateTimeOffset.UtcNow, paris);
        return jourFixe == null ? maintenant : new DateTimeOffset(jourFixe.Value + maintenant.TimeOfDay, maintenant.Offset);
    }

    private static string Texte(DateTime jour) => jour.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);

    internal static string Classement()
    {
        DateTimeOffset maintenant = Maintenant();
        DateTime jour = maintenant.Date, lundi = jour.AddDays(-(((int)jour.DayOfWeek + 6) % 7)), janvier = new DateTime(jour.Year, 1, 1);
        lock (scores)
            return JsonSerializer.Serialize(new
            {
                ok = true, version = "3DBELOTE3",
                genere_a = maintenant.ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture),
                jour = Periode(jour, jour, 3), semaine = Periode(lundi, lundi.AddDays(6), 3),
                annee = Periode(janvier, janvier.AddYears(1).AddDays(-1), 1)
            }, Json.Options);
    }

    // Les meilleurs écarts de la période, bornes comprises ; le tri est stable, donc à égalité le plus ancien d'abord.
    private static object Periode(DateTime debut, DateTime fin, int nombre) => new
    {
        debut = Texte(debut), fin = Texte(fin),
        scores = scores.Where(s => string.CompareOrdinal(s.date, Texte(debut)) >= 0 && string.CompareOrdinal(s.date, Texte(fin)) <= 0)
            .OrderByDescending(s => s.difference).Take(nombre).Select(s => new { s.nom, s.date, s.difference }).ToArray()
    };

    internal static async Task Ajouter(HttpContext contexte)
    {
        string motif = "Formulaire attendu.";
        if (contexte.Request.HasFormContentType)
        {
            IFormCollection formulaire = await contexte.Request.ReadFormAsync();
            string nom = formulaire["nom"].ToString().Trim();
            int score, difference;
            if (formulaire["nom"].Count != 1 || nom.Length == 0 || nom.Length > 1024) motif = "Nom invalide.";
            else if (!Entier(formulaire["score"], 0, 9999, out score)) motif = "Score invalide.";
            else if (!Entier(formulaire["difference"], -9999, score, out difference)) motif = "Écart invalide.";
            else
            {
                lock (scores)
                {
                    scores.Add(new ScorePublie { nom = nom, score = score, difference = difference, date = Texte(Maintenant().Date) });
                    if (fichier != null) File.WriteAllText(fichier, JsonSerializer.Serialize(scores, Json.Options));
                }
                await contexte.Response.WriteAsync("Ok score inscrit");
                return;
            }
        }
        contexte.Response.StatusCode = 400;
        await contexte.Response.WriteAsync(motif);
    }

    // Un seul entier décimal, signe permis, dans [minimum ; maximum] ; l'écart ne dépasse ni 9999 ni le score.
    private static bool Entier(StringValues valeurs, int minimum, int maximum, out int valeur)
        => int.TryParse(valeurs.Count == 1 ? valeurs[0] : null, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out valeur)
            && valeur >= minimum && valeur <= Math.Min(maximum, 9999);
}
