/*
 * Shows an animated 3D bid announcement for each of four players: pass, take, belote, rebelote, or
 * a suit name. After the scene loads, the class attaches itself to the "SceneJeu" object. Awake
 * builds one hidden hierarchy per player: letters, outline, halo, underline and six sparks.
 * Afficher normalizes the text, picks the mesh, restarts the timer and shows the hierarchy. Each
 * frame, LateUpdate advances the timer, and AppliquerPose recomputes placement and shader values
 * until the duration ends. NombreActives lets LateUpdate skip all work when nothing is shown.
 */
using UnityEngine;
using UnityEngine.Rendering;

public sealed class Annonces3D : MonoBehaviour
{
	/// <summary>
	/// Each visual keeps its own property block and reuses it every frame, so per-announcement
	/// shader values never touch the shared material.
	/// </summary>
	private sealed class Visuel
	{
		public Transform transform;
		public MeshRenderer renderer;
		public readonly MaterialPropertyBlock proprietes = new MaterialPropertyBlock();
	}

	/// <summary>
	/// Per-player slot. numero is 1 to 4, type 0 to 3 means passe, prends, belote, rebelote, and
	/// enseigne is -1 or a suit index 0 to 3.
	/// </summary>
	private sealed class Annonce
	{
		public Transform racine;
		public Visuel mot;
		public Visuel contour;
		public Visuel lueur;
		public Visuel trait;
		/// <summary>
		/// The six sparks match the fixed loops in Awake and AppliquerPose.
		/// </summary>
		public Visuel[] etincelles = new Visuel[6];
		public int numero;
		public int type;
		public int enseigne;
		public float temps;
		public float duree;
		public bool active;
	}

	private static readonly int Opacite = Shader.PropertyToID("_Opacity");
	private static readonly int Teinte = Shader.PropertyToID("_Color");
	private static readonly int Reflet = Shader.PropertyToID("_Sweep");
	private static readonly int Eclat = Shader.PropertyToID("_Eclat");
	private static readonly int Forme = Shader.PropertyToID("_Type");
	private static readonly int MetalArgente = Shader.PropertyToID("_MetalArgente");
	private static readonly int BordLumineux = Shader.PropertyToID("_BordLumineux");

	private ConfigurationAnnonces3D configuration;
	private Mesh quad;
	private Camera cameraJeu;
	/// <summary>
	/// Index is player number minus one.
	/// </summary>
	private readonly Annonce[] annonces = new Annonce[4];
	private readonly Transform[] originesJoueurs = new Transform[4];

	/// <summary>
	/// Rises only when an inactive slot becomes active, falls on expiry, and is reset by
	/// MasquerTout.
	/// </summary>
	public int NombreActives { get; private set; }

	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
	private static void PreparerAuChargement()
	{
		var jeu = GameObject.Find("SceneJeu");
		// Adds the component only when SceneJeu exists and lacks one, so reloads do not stack
		// duplicates.
		if (jeu != null && jeu.GetComponent<Annonces3D>() == null)
		{
			jeu.AddComponent<Annonces3D>();
		}
	}

	private void Awake()
	{
		configuration = Resources.Load<ConfigurationAnnonces3D>("Annonces3D/Configuration");
		// Without configuration nothing is built. Afficher then returns at its first check, and
		// the loops skip the null slots.
		if (configuration == null)
		{
			Debug.LogError("Configuration des annonces 3D absente.");
			return;
		}
		// Mesh plan partagé.
		quad = new Mesh { name = "Lueur annonce (partagee)" };
		// Unit quad centred on the origin. Scaling alone sets its world size.
		quad.vertices = new[]
		{
			new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, -0.5f, 0),
			new Vector3(0.5f, 0.5f, 0), new Vector3(-0.5f, 0.5f, 0)
		};
		quad.uv = new[] { Vector2.zero, Vector2.right, Vector2.one, Vector2.up };
		quad.triangles = new[] { 0, 2, 1, 0, 3, 2 };
		quad.RecalculateBounds();

		// Le receveur de la plaque 3D ne doit pas superposer ses anciennes animations.
		foreach (var nomRecepteur in new[] { "TexPasse", "TexPrends", "TexBelote", "TexReBelote" })
		{
			var recepteur = GameObject.Find(nomRecepteur);
			if (recepteur == null) continue;
			// Stops that object's running tweens before hiding it.
			iTween.Stop(recepteur);
			var rendu = recepteur.GetComponent<Renderer>();
			if (rendu != null) rendu.enabled = false;
		}
		for (var i = 0; i < 4; i++)
		{
			// A missing marker leaves the slot null, and OrigineJoueur falls back to fixed screen
			// edges.
			var origine = GameObject.Find("P" + (i + 1) + "Position");
			if (origine != null) originesJoueurs[i] = origine.transform;
			var annonce = new Annonce { numero = i + 1 };
			annonce.racine = new GameObject("Annonce-J" + (i + 1)).transform;
			annonce.racine.SetParent(transform, false);
			// Letters and outline start on the first word mesh. Afficher swaps both meshes
			// together, so they stay aligned.
			annonce.mot = Creer(annonce.racine, "Lettres", configuration.mots[0], configuration.lettres);
			annonce.contour = Creer(annonce.racine, "Contour lumineux", configuration.mots[0], configuration.lettres);
			// The outline sits 0.14 behind the letters and is slightly wider and taller, so it
			// shows as a rim.
			annonce.contour.transform.localPosition = new Vector3(0, 0, 0.14f);
			annonce.contour.transform.localScale = new Vector3(1.035f, 1.13f, 1f);
			annonce.lueur = Creer(annonce.racine, "Halo", quad, configuration.lumieres);
			annonce.trait = Creer(annonce.racine, "Filet-lumineux", quad, configuration.lumieres);
			for (var j = 0; j < 6; j++)
			{
				annonce.etincelles[j] = Creer(
					annonce.racine, "Eclat-" + j, quad, configuration.lumieres);
			}
			annonce.racine.gameObject.SetActive(false);
			annonces[i] = annonce;
		}
	}

	private static Visuel Creer(
		Transform parent, string nom, Mesh mesh, Material material)
	{
		var objet = new GameObject(nom);
		objet.transform.SetParent(parent, false);
		var filtre = objet.AddComponent<MeshFilter>();
		filtre.sharedMesh = mesh;
		var rendu = objet.AddComponent<MeshRenderer>();
		rendu.sharedMaterial = material;
		rendu.shadowCastingMode = ShadowCastingMode.Off;
		rendu.receiveShadows = false;
		rendu.lightProbeUsage = LightProbeUsage.Off;
		rendu.reflectionProbeUsage = ReflectionProbeUsage.Off;
		return new Visuel { transform = objet.transform, renderer = rendu };
	}

	/// <summary>
	/// Hyphens and spaces are removed and the text is lowercased, so "Re-Belote" becomes
	/// "rebelote", type 3. Player numbers outside 1 to 4, empty text and unknown words are ignored.
	/// </summary>
	public void Afficher(int joueur, string texte)
	{
		if (configuration == null || joueur < 1 || joueur > 4 || string.IsNullOrEmpty(texte)) return;
		var normalise = texte.Replace("-", "").Replace(" ", "").ToLowerInvariant();
		var type = normalise == "passe" ? 0
			: normalise == "prends" ? 1
			: normalise == "belote" ? 2
			: normalise == "rebelote" ? 3 : -1;
		var couleur = normalise == "carreau" ? 0
			: normalise == "cœur" || normalise == "coeur" ? 1
			: normalise == "pique" ? 2
			: normalise == "trèfle" ? 3 : -1;
		if (type < 0 && couleur < 0) return;
		// A suit counts as a take, so it uses the take's duration, size and spark count.
		if (couleur >= 0) type = 1;
		var annonce = annonces[joueur - 1];
		annonce.type = type;
		annonce.enseigne = couleur;
		annonce.temps = 0f;
		annonce.duree = type == 2 ? 2.45f : type == 1 ? 2.20f : type == 0 ? 1.85f : 2.8f;
		// Repeating a bid for an already active player restarts its timer without counting it
		// twice.
		if (!annonce.active) NombreActives++;
		annonce.active = true;
		var mesh = couleur >= 0 ? configuration.couleurs[couleur] : configuration.mots[type];
		annonce.contour.transform.GetComponent<MeshFilter>().sharedMesh = mesh;
		annonce.mot.transform.GetComponent<MeshFilter>().sharedMesh = mesh;
		annonce.racine.gameObject.SetActive(true);
		// Posing at time zero right away means the first rendered frame is already placed
		// correctly.
		AppliquerPose(annonce, 0f);
	}

	public void MasquerTout()
	{
		foreach (var annonce in annonces)
		{
			if (annonce == null) continue;
			annonce.active = false;
			annonce.racine.gameObject.SetActive(false);
		}
		NombreActives = 0;
	}

	private void OnDisable()
	{
		MasquerTout();
	}

	private void OnDestroy()
	{
		// The quad was created at runtime, so it is destroyed with the component.
		if (quad != null) Destroy(quad);
	}

	private void LateUpdate()
	{
		if (NombreActives == 0 || Time.timeScale <= 0f) return;
		// Time is unscaled but sped up by the square root of timeScale, clamped to 0.7 through
		// 2.2. For example, timeScale 4 gives 2, and timeScale 0.25 gives 0.5, which is raised to
		// 0.7. While paused, nothing advances.
		var allure = Mathf.Clamp(Mathf.Sqrt(Time.timeScale), 0.7f, 2.2f);
		foreach (var annonce in annonces)
		{
			if (annonce == null || !annonce.active) continue;
			annonce.temps += Time.unscaledDeltaTime * allure;
			if (annonce.temps >= annonce.duree)
			{
				annonce.active = false;
				annonce.racine.gameObject.SetActive(false);
				NombreActives--;
			}
			else
			{
				AppliquerPose(annonce, annonce.temps);
			}
		}
	}

	/// <summary>
	/// Entry runs from 0 to 1 over the first 0.7 s, and exit over the last 0.4 s. With duree 1.85
	/// and temps 1.65, sortie is 0.5.
	/// </summary>
	private void AppliquerPose(Annonce a, float temps)
	{
		// With no main camera, the pose is left unchanged.
		if (cameraJeu == null) cameraJeu = Camera.main;
		if (cameraJeu == null) return;
		var entree = Mathf.Clamp01(temps / 0.7f);
		var sortie = Mathf.Clamp01((temps - a.duree + 0.4f) / 0.4f);
		// Cubic ease-out. vie adds a swell of up to 10% at mid-entry.
		var douceurEntree = 1f - Mathf.Pow(1f - entree, 3f);
		var vie = 1f + Mathf.Sin(entree * Mathf.PI) * 0.1f;
		var visibilite = Mathf.SmoothStep(0, 1, Mathf.Clamp01(temps / 0.16f)) *
			(1f - Mathf.SmoothStep(0, 1, sortie));
		var cible = a.numero == 1 ? new Vector2(0.44f, 0.35f)
			: a.numero == 2 ? new Vector2(0.615f, 0.53f)
			: a.numero == 3 ? new Vector2(0.44f, 0.69f) : new Vector2(0.22f, 0.53f);
		// Height is a fraction of viewport height. The cap keeps the word's width within 0.31 of
		// the viewport (players 1 and 3) or 0.25 (players 2 and 4). For aspect 1.78 and a word 6
		// units wide, player 1 is capped at 0.31·1.78/6 ≈ 0.092.
		var hauteur = a.type == 0 ? 0.041f : a.type == 1 ? 0.049f : a.type == 2 ? 0.055f : 0.06f;
		var bounds = a.mot.transform.GetComponent<MeshFilter>().sharedMesh.bounds;
		var larg = bounds.size.x;
		hauteur = Mathf.Min(hauteur, (a.numero == 1 || a.numero == 3 ? 0.31f : 0.25f) *
			cameraJeu.aspect / larg);
		// Converts to world height at depth 5, matching the viewport depth used below.
		// 10·tan(fov/2) is the visible height at that distance.
		var hauteurMonde = cameraJeu.orthographic
			? 2f * cameraJeu.orthographicSize * hauteur
			: 10f * Mathf.Tan(cameraJeu.fieldOfView * Mathf.Deg2Rad * 0.5f) * hauteur;
		var origine = OrigineJoueur(a.numero, cible);
		// Slides from origin to target with a small hop during entry, then slides back toward the
		// origin while fading out.
		var position = Vector2.Lerp(origine, cible, douceurEntree);
		position.y += Mathf.Sin(entree * Mathf.PI) * 0.025f;
		position = Vector2.Lerp(position, origine, Mathf.SmoothStep(0, 1, sortie));
		var point = new Vector3(position.x, position.y, 5f);
		a.racine.position = cameraJeu.ViewportToWorldPoint(point);
		// Faces the camera tilted 45° forward. The extra tilt and roll fade out as entry
		// completes, and player 4's roll is mirrored.
		a.racine.rotation = cameraJeu.transform.rotation * Quaternion.Euler(
			45 + (1f - douceurEntree) * 6f,
			-5 + (1f - douceurEntree) * 8f,
			(a.numero == 4 ? -1 : 1) * (1f - douceurEntree) * 4f);
		// Grows from 58% to full size during entry and shrinks 15% on exit.
		a.racine.localScale = Vector3.one * hauteurMonde * (0.58f + 0.42f * douceurEntree) *
			vie * (1f - sortie * 0.15f);
		// Hearts and diamonds (0 and 1) are red, and the other suits are silver-blue. Pass and
		// take are pale blue, and belote and rebelote are gold.
		var neutre = a.type < 2 && a.enseigne < 0;
		var rouge = a.enseigne == 0 || a.enseigne == 1;
		var couleur = a.enseigne >= 0
			? (rouge ? new Color(1f, 0.32f, 0.31f) : new Color(0.74f, 0.85f, 1f))
			: (neutre ? new Color(0.66f, 0.87f, 1f) : new Color(1f, 0.79f, 0.32f));
		var eclat = a.enseigne >= 0
			? (rouge ? new Color(1f, 0.18f, 0.22f) : new Color(0.14f, 0.17f, 0.23f))
			: (neutre ? new Color(0.93f, 0.97f, 1f) : new Color(1f, 0.88f, 0.48f));
		// passage is a sine bump from 0.2 s to 1.05 s. reflet sweeps from -0.2 to 1.2 between 0.32
		// s and 1.16 s.
		var passage = Mathf.Sin(Mathf.PI * Mathf.Clamp01((temps - 0.2f) / 0.85f));
		var reflet = Mathf.Lerp(-0.2f, 1.2f, Mathf.Clamp01((temps - 0.32f) / 0.84f));

		// Le filet métallique dépasse légèrement les lettres sur tous les côtés, puis le remplissage applique
		// un métal poli avec un filet lumineux au bord. Les deux tracés restent alignés.
		Parametrer(a.contour, couleur, visibilite * (0.64f + 0.28f * passage), -1f, 0f, false, true);
		// Suits 2 and 3 get half the eclat of the others. Pass and take letters use the silver
		// metal.
		Parametrer(a.mot, eclat, visibilite, reflet, a.enseigne >= 2 ? 0.46f : 0.92f, neutre);
		a.lueur.transform.localPosition = new Vector3(0, 0.02f, 0.19f);
		// The halo extends one unit beyond the word on each side.
		a.lueur.transform.localScale = new Vector3(larg + 2f, 2.45f, 1f);
		Lumineux(a.lueur, couleur, visibilite * (0.36f + 0.54f * passage), 0);
		a.trait.transform.localPosition = new Vector3(0, -0.65f, -0.12f);
		// The underline widens with the entry easing.
		a.trait.transform.localScale = new Vector3(larg * 0.92f * douceurEntree, 0.16f, 1f);
		Lumineux(a.trait, couleur, visibilite * (0.62f + 0.28f * passage), 2);
		// Pass shows 3 sparks, take and suits 4, and belote and rebelote 6.
		var particules = a.type == 0 ? 3 : a.type == 1 ? 4 : 6;
		for (var i = 0; i < 6; i++)
		{
			// Spark i appears at 0.65 + 0.12·i s and lasts 0.7 s, so spark 5 lives from 1.25 s to
			// 1.95 s.
			var progression = (temps - 0.65f - i * 0.12f) / 0.7f;
			var visible = i < particules && progression > 0 && progression < 1;
			a.etincelles[i].renderer.enabled = visible;
			if (!visible) continue;
			// Stepping the sine by 2.399 per spark spreads them across up to ±47% of the word
			// width.
			var rayon = Mathf.Sin(i * 2.399f + 0.4f) * larg * 0.47f;
			var hauteurEtincelle = 0.35f + Mathf.Cos(i * 1.7f) * 0.27f + progression * 0.12f;
			var particule = a.etincelles[i].transform;
			particule.localPosition = new Vector3(rayon, hauteurEtincelle, -0.19f);
			particule.localScale = Vector3.one * ((i % 2 == 0 ? 0.26f : 0.17f) * Mathf.Sin(progression * Mathf.PI));
			particule.localRotation = Quaternion.Euler(0, 0, progression * 25f);
			Lumineux(a.etincelles[i], couleur, visibilite * Mathf.Sin(progression * Mathf.PI), 1);
		}
	}

	/// <summary>
	/// Starts from a screen edge in line with the target. A player marker in front of the near
	/// plane replaces this with its clamped projection.
	/// </summary>
	private Vector2 OrigineJoueur(int numero, Vector2 cible)
	{
		var depart = numero == 1 ? new Vector2(cible.x, 0.1f)
			: numero == 2 ? new Vector2(0.8f, cible.y)
			: numero == 3 ? new Vector2(cible.x, 0.9f) : new Vector2(0.04f, cible.y);
		var origineJeu = originesJoueurs[numero - 1];
		if (origineJeu != null)
		{
			var projetee = cameraJeu.WorldToViewportPoint(origineJeu.position);
			if (projetee.z > cameraJeu.nearClipPlane)
			{
				depart = new Vector2(
					Mathf.Clamp(projetee.x, 0.04f, 0.8f),
					Mathf.Clamp(projetee.y, 0.1f, 0.9f));
			}
		}
		// Chaque annonce part d'une distance minimale de sa cible, selon le côté du joueur.
		if (numero == 1) depart.y = Mathf.Min(depart.y, cible.y - 0.22f);
		else if (numero == 2) depart.x = Mathf.Max(depart.x, cible.x + 0.18f);
		else if (numero == 3) depart.y = Mathf.Max(depart.y, cible.y + 0.20f);
		else depart.x = Mathf.Min(depart.x, cible.x - 0.18f);
		return depart;
	}

	/// <summary>
	/// Sets every property the letter and outline shader reads, then pushes the block to the
	/// renderer.
	/// </summary>
	private static void Parametrer(
		Visuel v, Color couleur, float alpha, float reflet, float eclat, bool argente, bool bord = false)
	{
		v.proprietes.SetFloat(BordLumineux, bord ? 1 : 0);
		v.proprietes.SetColor(Teinte, couleur);
		v.proprietes.SetFloat(Opacite, alpha);
		v.proprietes.SetFloat(Reflet, reflet);
		v.proprietes.SetFloat(Eclat, eclat);
		v.proprietes.SetFloat(MetalArgente, argente ? 1 : 0);
		v.renderer.SetPropertyBlock(v.proprietes);
	}

	/// <summary>
	/// Used for the halo, sparks and underline, which pass forme 0, 1 and 2.
	/// </summary>
	private static void Lumineux(Visuel v, Color couleur, float alpha, int forme)
	{
		v.proprietes.SetColor(Teinte, couleur);
		v.proprietes.SetFloat(Opacite, alpha);
		v.proprietes.SetFloat(Forme, forme);
		v.renderer.SetPropertyBlock(v.proprietes);
	}
}
