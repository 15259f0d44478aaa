// DOUBLURE : le serveur du jeu en ligne (salon, tables de quatre, bots), selon le protocole écrit en tête de Serveur.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;

// Les messages, dans la forme des classes de données de UI_Multijoueur.
sealed class Message
{
    public string type;
    public int siege;
    public string motif;
    public Table[] tables;
    public Table table;
    public Partie partie;
    public Prive prive;
}

sealed class Table
{
    public int id, hote;
    public bool enCours;
    public int vitesse, sens, partenaire, adversaires;
    public Joueur[] joueurs;
}

sealed class Joueur
{
    public int siege;
    public string nom;
    public bool licence, bot;
}

sealed class Partie
{
    public long tour;
    public int donne, donneur, sens, atout, retournee, tourPrise;
    public string phase;
    public int[] pli;
    public Evenement[] evenements;
    public int preneur, joueur;
    public int[] scores, points, plis;
    public int litige;
    public int[] attente;
    public Manche[] manches;
    public DernierPli dernier;
}

sealed class Evenement
{
    public long tour;
    public int siege, valeur;
    public string type;
}

sealed class Prive
{
    public int[] main, jouables;
}

sealed class Manche
{
    public int donne, preneur, atout, belote;
    public int[] points, plis, resultat;
}

sealed class DernierPli
{
    public int donne, numero, premier, gagnant, atout;
    public int[] cartes;
}

// Une commande du client ; les champs absents gardent leur valeur par défaut.
sealed class Commande
{
    public string type, nom;
    public bool licence;
    public int table, siege, vitesse, sens, partenaire, adversaires, couleur, carte;
}

sealed class Client
{
    internal readonly int id;
    internal string nom;
    internal bool licence, arret;
    internal TableBelote table;
    internal int siege;
    // Les messages partent dans l'ordre où ils sont produits, par une seule boucle d'envoi.
    internal readonly Channel<string> sortie = Channel.CreateUnbounded<string>();

    internal Client(int id) { this.id = id; nom = "Joueur " + id; }

    internal void Envoyer(Message message) => sortie.Writer.TryWrite(JsonSerializer.Serialize(message, Json.Options));
}

static class Salon
{
    // Tout l'état du jeu en ligne est lu et changé sous ce seul verrou.
    private static readonly object verrou = new object();
    private static readonly List<Client> clients = new List<Client>();
    private static readonly List<TableBelote> tables = new List<TableBelote>();
    private static int numeroClient, numeroTable;

    internal static async Task Servir(HttpContext contexte)
    {
        if (!contexte.WebSockets.IsWebSocketRequest) { contexte.Response.StatusCode = 400; return; }
        using WebSocket socket = await contexte.WebSockets.AcceptWebSocketAsync();
        Client client;
        lock (verrou) { client = new Client(++numeroClient); clients.Add(client); client.Envoyer(Liste()); }
        Task ecriture = Ecrire(socket, client);
        await Lire(socket, client);
        lock (verrou) { clients.Remove(client); if (client.table != null) Sortir(client); DiffuserListe(); }
        client.sortie.Writer.TryComplete();
        await ecriture;
    }

    private static async Task Lire(WebSocket socket, Client client)
    {
        byte[] tampon = new byte[4096];
        using MemoryStream texte = new MemoryStream();
        try
        {
            while (true)
            {
                WebSocketReceiveResult resultat = await socket.ReceiveAsync(new ArraySegment<byte>(tampon), CancellationToken.None);
                // Comme côté client, un message binaire ou de plus de 64 Kio met fin à la session.
                if (resultat.MessageType != WebSocketMessageType.Text || texte.Length + resultat.Count > 65536) return;
                texte.Write(tampon, 0, resultat.Count);
                if (!resultat.EndOfMessage) continue;
                Recevoir(client, Encoding.UTF8.GetString(texte.GetBuffer(), 0, (int)texte.Length));
                texte.SetLength(0);
            }
        }
        catch (Exception e) when (e is WebSocketException || e is OperationCanceledException || e is IOException) { }
    }

    // Envoie la file du client ; quand elle est close, ferme la connexion (1001 si le serveur s'arrête).
    private static async Task Ecrire(WebSocket socket, Client client)
    {
        try
        {
            await foreach (string texte in client.sortie.Reader.ReadAllAsync())
                await socket.SendAsync(Encoding.UTF8.GetBytes(texte), WebSocketMessageType.Text, true, CancellationToken.None);
            await socket.CloseOutputAsync(client.arret ? WebSocketCloseStatus.EndpointUnavailable : WebSocketCloseStatus.NormalClosure,
                client.arret ? "Arrêt du serveur" : "", CancellationToken.None);
        }
        catch (Exception e) when (e is WebSocketException || e is OperationCanceledException || e is IOException || e is ObjectDisposedException) { }
    }

    internal static void Arreter()
    {
        lock (verrou) foreach (Client client in clients) { client.arret = true; client.sortie.Writer.TryComplete(); }
    }

    private static void Recevoir(Client client, string texte)
    {
        lock (verrou)
        {
            Commande commande;
            try { commande = JsonSerializer.Deserialize<Commande>(texte, Json.Options); }
            catch (JsonException) { commande = null; }
            string motif = commande == null ? "Message illisible." : Traiter(client, commande);
            if (motif != null) client.Envoyer(new Message { type = "erreur", motif = motif });
            else DiffuserListe();
        }
    }

    private static string Traiter(Client client, Commande commande)
    {
        TableBelote table;
        switch (commande.type)
        {
            case "nom":
                string nom = new string((commande.nom ?? "").Trim().Where(c => !char.IsControl(c)).Take(24).ToArray());
                client.nom = nom.Length > 0 ? nom : "Joueur " + client.id; client.licence = commande.licence;
                client.table?.Diffuser();
                return null;
            case "creer":
            case "rejoindre":
                if (client.table != null) return "Quittez d'abord votre table.";
                if (commande.type == "creer") tables.Add(table = new TableBelote(++numeroTable));
                else table = tables.Find(t => t.id == commande.table);
                if (table == null) return "Table inconnue.";
                string motif = table.Asseoir(client, commande.type == "creer" ? 1 : commande.siege);
                if (motif == null) table.Diffuser();
                return motif;
            case "quitter":
                if (client.table == null) return "Vous n'êtes à aucune table.";
                Sortir(client);
                return null;
            default:
                return client.table == null ? "Asseyez-vous d'abord à une table." : client.table.Traiter(client, commande);
        }
    }

    private static void Sortir(Client client)
    {
        TableBelote table = client.table;
        table.Quitter(client);
        if (table.Vide) tables.Remove(table);
    }

    private static Message Liste() => new Message { type = "liste", tables = tables.Select(t => t.Info()).ToArray() };

    private static void DiffuserListe()
    {
        Message liste = Liste();
        foreach (Client client in clients) client.Envoyer(liste);
    }
}

sealed class TableBelote
{
    private const int PointsPartie = 1000;
    internal readonly int id;
    private int hote = 1, vitesse = 2, sens = -1, partenaire = 1, adversaires = 1;
    private bool enCours;
    // Indices 1 à 4 : les sièges.
    private readonly Client[] humains = new Client[5];
    private readonly bool[] bots = new bool[5];
    private readonly List<int>[] mains = { null, new List<int>(), new List<int>(), new List<int>(), new List<int>() };
    // La partie : phase nulle tant que la table n'a pas démarré.
    private string phase;
    private long tour;
    private int donne, donneur, atout, retournee, tourPrise, preneur, joueur, beloteJoueur, belotesPosees, litige;
    private Queue<int> talon = new Queue<int>();
    private readonly List<int> posees = new List<int>(4), attente = new List<int>();
    private readonly int[] pli = new int[4], scores = new int[2], points = new int[2], plis = new int[2];
    private readonly List<Evenement> evenements = new List<Evenement>();
    private readonly List<Manche> manches = new List<Manche>();
    private DernierPli dernier = new DernierPli { cartes = new int[4] };

    internal TableBelote(int id) { this.id = id; }

    internal bool Vide => humains.All(h => h == null);

    internal Table Info() => new Table
    {
        id = id, hote = hote, enCours = enCours, vitesse = vitesse, sens = sens, partenaire = partenaire, adversaires = adversaires,
        joueurs = Enumerable.Range(1, 4).Select(s => new Joueur
        {
            siege = s, nom = humains[s]?.nom ?? (bots[s] ? "IA N" + (s == ReglesIA.Partenaire(hote) ? partenaire : adversaires) : ""),
            licence = humains[s]?.licence ?? false, bot = humains[s] == null && bots[s]
        }).ToArray()
    };

    internal string Asseoir(Client client, int siege)
    {
        if (enCours) return "Partie en cours à cette table.";
        if (siege == 0) siege = Array.FindIndex(humains, 1, h => h == null);
        if (siege < 1 || siege > 4 || humains[siege] != null) return "Siège pris ou inexistant.";
        humains[siege] = client; bots[siege] = false; client.table = this; client.siege = siege;
        return null;
    }

    internal void Quitter(Client client)
    {
        int siege = client.siege;
        humains[siege] = null; client.table = null; client.siege = 0;
        if (enCours) { bots[siege] = true; attente.Remove(siege); }
        if (Vide) return;
        if (siege == hote) hote = Array.FindIndex(humains, 1, h => h != null);
        Diffuser(); Avancer();
    }

    internal string Traiter(Client client, Commande commande)
    {
        int siege = client.siege;
        switch (commande.type)
        {
            case "reglages":
            case "bots":
            case "demarrer":
                if (siege != hote || enCours) return "Réservé à l'hôte, hors partie.";
                if (commande.type == "demarrer") { Demarrer(); break; }
                if (commande.type == "reglages")
                {
                    if (commande.vitesse < 1 || commande.vitesse > 3 || (commande.sens != -1 && commande.sens != 1)) return "Réglages invalides.";
                    vitesse = commande.vitesse; sens = commande.sens;
                }
                else
                {
                    if (commande.partenaire < 0 || commande.partenaire > 2 || commande.adversaires < 0 || commande.adversaires > 2) return "Niveaux invalides.";
                    if (commande.partenaire > 0) partenaire = commande.partenaire;
                    if (commande.adversaires > 0) adversaires = commande.adversaires;
                }
                Diffuser();
                break;
            case "passer":
            case "prendre":
                if (phase != "prise" || joueur != siege) return "Ce n'est pas à vous de parler.";
                int couleur = tourPrise == 1 ? ReglesIA.Couleur(retournee) : commande.couleur;
                if (commande.type == "passer") Passer();
                else if (couleur < 1 || couleur > 4 || (tourPrise == 2 && couleur == ReglesIA.Couleur(retournee))) return "Couleur invalide.";
                else Prendre(couleur);
                break;
            case "jouer":
                if (phase != "jeu" || joueur != siege || !Jouables(siege).Contains(commande.carte)) return "Carte non jouable.";
                Jouer(commande.carte);
                break;
            case "continuer":
                if (phase != "score" || !attente.Remove(siege)) return "Rien à continuer.";
                Diffuser();
                break;
            default:
                return "Commande inconnue.";
        }
        Avancer();
        return null;
    }

    // Fait jouer les bots, et passe aux donnes suivantes, jusqu'à ce qu'un humain doive agir.
    private void Avancer()
    {
        while (true)
            if ((phase == "prise" || phase == "jeu") && bots[joueur])
            {
                if (phase == "prise") Encherir(); else Jouer(ChoisirCarte());
            }
            else if (phase == "redistribution" || (phase == "score" && attente.Count == 0)) NouvelleDonne();
            else return;
    }

    private void Demarrer()
    {
        for (int s = 1; s <= 4; s++) bots[s] = humains[s] == null;
        enCours = true; donne = litige = scores[0] = scores[1] = 0; manches.Clear();
        dernier = new DernierPli { cartes = new int[4] };
        donneur = Random.Shared.Next(1, 5);
        NouvelleDonne();
    }

    private void NouvelleDonne()
    {
        if (donne > 0) donneur = ReglesIA.Suivant(donneur, sens);
        donne++; phase = "prise"; tourPrise = 1; atout = preneur = beloteJoueur = belotesPosees = 0;
        evenements.Clear(); posees.Clear(); attente.Clear(); Array.Clear(pli);
        points[0] = points[1] = plis[0] = plis[1] = 0;
        int[] paquet = Enumerable.Range(1, 32).ToArray();
        Random.Shared.Shuffle(paquet);
        talon = new Queue<int>(paquet);
        for (int s = 1; s <= 4; s++) mains[s].Clear();
        // 3 puis 2 cartes à chacun en partant du suivant du donneur, puis la retournée ; 11 cartes restent au talon.
        foreach (int quantite in new[] { 3, 2 })
            for (int k = 1; k <= 4; k++) Donner(ReglesIA.Suivant(donneur, sens * k), quantite);
        retournee = talon.Dequeue();
        joueur = ReglesIA.Suivant(donneur, sens);
        Diffuser();
    }

    private void Donner(int siege, int quantite) { for (int i = 0; i < quantite; i++) mains[siege].Add(talon.Dequeue()); }

    private static int Carte(int couleur, int valeur) => (couleur - 1) * 8 + valeur;

    private void Ajouter(string type, int siege, int valeur)
        => evenements.Add(new Evenement { tour = tour + 1, siege = siege, type = type, valeur = valeur });

    private void Passer()
    {
        Ajouter("passe", joueur, 0);
        joueur = ReglesIA.Suivant(joueur, sens);
        if (joueur == ReglesIA.Suivant(donneur, sens))
            if (tourPrise == 1) tourPrise = 2;
            else { phase = "redistribution"; joueur = 0; }
        Diffuser();
    }

    private void Prendre(int couleur)
    {
        preneur = joueur; atout = couleur;
        Ajouter("prend", preneur, atout);
        // Le preneur reçoit la retournée et 2 cartes, les autres 3.
        mains[preneur].Add(retournee);
        for (int k = 1; k <= 4; k++)
        {
            int s = ReglesIA.Suivant(donneur, sens * k);
            Donner(s, s == preneur ? 2 : 3);
        }
        for (int s = 1; s <= 4; s++)
            if (mains[s].Contains(Carte(atout, 6)) && mains[s].Contains(Carte(atout, 7))) beloteJoueur = s;
        phase = "jeu"; joueur = ReglesIA.Suivant(donneur, sens);
        Diffuser();
    }

    private List<int> Jouables(int siege) => ReglesIA.Jouables(mains[siege], siege, pli, posees.Count > 0 ? posees[0] : 0, atout);

    private void Jouer(int carte)
    {
        int siege = joueur;
        if (siege == beloteJoueur && (carte == Carte(atout, 6) || carte == Carte(atout, 7)))
            Ajouter(belotesPosees++ == 0 ? "belote" : "rebelote", siege, carte);
        Ajouter("carte", siege, carte);
        mains[siege].Remove(carte); pli[siege - 1] = carte; posees.Add(carte);
        joueur = posees.Count < 4 ? ReglesIA.Suivant(siege, sens) : 0;
        Diffuser();
        if (posees.Count < 4) return;
        int gagnant = ReglesIA.Maitre(pli, posees[0], atout), equipe = ReglesIA.Equipe(gagnant);
        int valeur = posees.Sum(c => ReglesIA.Points(c, atout)) + (plis[0] + plis[1] == 7 ? 10 : 0);
        points[equipe] += valeur; plis[equipe]++;
        dernier = new DernierPli
        {
            donne = donne, numero = plis[0] + plis[1], premier = ReglesIA.Suivant(siege, sens), gagnant = gagnant,
            atout = atout, cartes = (int[])pli.Clone()
        };
        Ajouter("pli", gagnant, valeur);
        posees.Clear(); Array.Clear(pli);
        if (plis[0] + plis[1] < 8) joueur = gagnant;
        else Compter();
        Diffuser();
    }

    private void Compter()
    {
        int[] resultat = ReglesIA.ScoresFinaux(points[0], points[1], plis[0], plis[1], preneur, beloteJoueur, litige);
        // À égalité avec la cible (sans capot), ScoresFinaux donne à la défense ses points : les 81 du preneur restent en litige.
        int equipe = ReglesIA.Equipe(preneur), cible = beloteJoueur > 0 ? 91 : 81;
        int belote = beloteJoueur > 0 && ReglesIA.Equipe(beloteJoueur) == equipe ? 20 : 0;
        litige = plis[0] != 8 && plis[1] != 8 && points[equipe] + belote == cible ? litige + 81 : 0;
        scores[0] += resultat[0]; scores[1] += resultat[1];
        manches.Add(new Manche
        {
            donne = donne, preneur = preneur, atout = atout, belote = beloteJoueur,
            points = (int[])points.Clone(), plis = (int[])plis.Clone(), resultat = resultat
        });
        enCours = Math.Max(scores[0], scores[1]) < PointsPartie || scores[0] == scores[1];
        phase = enCours ? "score" : "finie";
        if (enCours) for (int s = 1; s <= 4; s++) if (humains[s] != null) attente.Add(s);
    }

    // Enchère d'un bot : la première couleur permise dont il tient le valet et deux autres cartes (retournée comprise au 1er tour).
    private void Encherir()
    {
        List<int> cartes = new List<int>(mains[joueur]);
        if (tourPrise == 1) cartes.Add(retournee);
        for (int c = 1; c <= 4; c++)
            if ((c == ReglesIA.Couleur(retournee)) == (tourPrise == 1) && cartes.Contains(Carte(c, 5))
                && cartes.Count(x => ReglesIA.Couleur(x) == c) >= 3) { Prendre(c); return; }
        Passer();
    }

    // Jeu d'un bot : la plus faible carte qui prend la main si le partenaire n'est pas maître, sinon la plus faible.
    private int ChoisirCarte()
    {
        List<int> jouables = Jouables(joueur).OrderBy(c => ReglesIA.Points(c, atout) * 100 + ReglesIA.Rang(c, atout)).ToList();
        if (posees.Count > 0 && ReglesIA.Maitre(pli, posees[0], atout) != ReglesIA.Partenaire(joueur))
            foreach (int carte in jouables)
            {
                int[] essai = (int[])pli.Clone();
                essai[joueur - 1] = carte;
                if (ReglesIA.Maitre(essai, posees[0], atout) == joueur) return carte;
            }
        return jouables[0];
    }

    // Envoie à chaque humain de la table sa vue ; une partie commencée reçoit un nouveau tour.
    internal void Diffuser()
    {
        Partie partie = null;
        if (phase != null)
            partie = new Partie
            {
                tour = ++tour, donne = donne, donneur = donneur, sens = sens, atout = atout, retournee = retournee, tourPrise = tourPrise,
                phase = phase, pli = posees.ToArray(), evenements = evenements.ToArray(), preneur = preneur, joueur = joueur,
                scores = (int[])scores.Clone(), points = (int[])points.Clone(), plis = (int[])plis.Clone(), litige = litige,
                attente = attente.ToArray(), manches = manches.ToArray(), dernier = dernier
            };
        Table info = Info();
        for (int s = 1; s <= 4; s++)
            if (humains[s] != null)
                humains[s].Envoyer(new Message
                {
                    type = "table", siege = s, table = info, partie = partie, prive = new Prive
                    {
                        main = mains[s].OrderBy(c => c).ToArray(),
                        jouables = phase == "jeu" && joueur == s ? Jouables(s).OrderBy(c => c).ToArray() : Array.Empty<int>()
                    }
                });
    }
}
