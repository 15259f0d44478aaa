using System.Collections;
using UnityEngine;

// Calcule les points des cartes jouées et de leurs piles sur le tapis d'un anneau.
internal static class TrajetCartesTable
{
    internal static readonly Quaternion FaceRetournee = Quaternion.Euler(0f, 0f, 180f);
    // Chaque carte est un objet distinct. Le léger écart vertical évite leur chevauchement
    // pendant l'animation, tandis que les cartes d'un pli restent visuellement groupées.
    internal const float Epaisseur = 0.02f;

    internal static Vector3 Centre(Transform avant, Transform arriere)
    {
        Vector3 centre = (avant.position + arriere.position) * 0.5f;
        centre.y = 0.04f;
        return centre;
    }

    internal static Vector3 PositionDonneur(Transform arrivee, Transform siege)
    {
        Vector3 direction = Vector3.ProjectOnPlane(siege.position - arrivee.position, Vector3.up);
        return arrivee.position + Vector3.ClampMagnitude(direction, 1.35f);
    }

    internal static Vector3 PositionCarteRetournee(Carte3DObjet carte, Carte3DObjet sommetPile)
    {
        Transform monde = carte.transform.parent;
        Bounds dimensions = carte.GetComponent<Renderer>().localBounds;
        // Deux retournements valent un passage à 180 degrés. On calcule donc directement
        // le point qui repose, de chef, sur la pile, sans passer par la position intermédiaire.
        Quaternion retournement = FaceRetournee * Quaternion.Inverse(monde.rotation);
        // The card's visual centre is taken relative to its parent and rotated by the flip, so it
        // is the offset the centre will have once the card lies face down in the parent's frame.
        Vector3 centreLocal = retournement * (carte.transform.TransformPoint(dimensions.center) - monde.position);
        // Summing each extent's absolute vertical component gives the half-height of the flipped
        // card's box; for a flat card almost all of it comes from the thin axis.
        float epaisseurVisuelle = Mathf.Abs((retournement * carte.transform.TransformVector(Vector3.right * dimensions.extents.x)).y)
            + Mathf.Abs((retournement * carte.transform.TransformVector(Vector3.up * dimensions.extents.y)).y)
            + Mathf.Abs((retournement * carte.transform.TransformVector(Vector3.forward * dimensions.extents.z)).y);
        // Évite que la carte retournée baigne juste dessous le sommet à cause
        // d'une imprécision numérique de la rotation.
        const float margeMontee = 0.001f;
        Bounds sommet = sommetPile.GetComponent<Renderer>().bounds;
        // The centre is aligned over the top of the pile in x and z, and the card's lowest face is
        // placed on the pile's upper bound plus the margin.
        return new Vector3(
            sommet.center.x - centreLocal.x,
            sommet.max.y - centreLocal.y + epaisseurVisuelle + margeMontee,
            sommet.center.z - centreLocal.z);
    }

    internal static Vector3 Pile(Transform table, int equipe, int index)
    {
        // Each team has a fixed pile spot in the table's local space; any equipe other than 0
        // takes the second spot.
        Vector3 centre = equipe == 0 ? new Vector3(-1.65f, 0f, 5.95f) : new Vector3(6.35f, 0f, -0.2f);
        Vector3 position = table.TransformPoint(centre);
        // The height ignores the table's transform: card index sits at its middle, so index 0 is
        // at -0.163 + 0.01 = -0.153 and each later card is 0.02 higher.
        position.y = -0.163f + Epaisseur * (index + 0.5f);
        return position;
    }

    internal static Quaternion RotationPile(int equipe) => equipe == 0
        ? Quaternion.Euler(0f, 90f, 0f)
        : Quaternion.identity;

    internal static IEnumerator Ramasser(
        Transform[] cartes, Transform arrivee, Transform joueur, int place, int equipe, Vector3[] pile)
    {
        // With no cards there is nothing to read pile[0] from, so the coroutine ends before any
        // movement.
        if (cartes.Length == 0)
            yield break;

        Quaternion face = FaceRetournee;
        Vector3 collecte = arrivee.position;
        // The gathering point is raised to at least 0.85 so the trick clears the cards still on
        // the table.
        collecte.y = Mathf.Max(collecte.y, 0.85f);
        Vector3[] destinations = new Vector3[cartes.Length];
        for (int i = 0; i < cartes.Length; i++)
            destinations[i] = collecte + Vector3.up * (Epaisseur * i);
        yield return Glisser(cartes, destinations, face, 0.35f);

        // Le pli gagnant sort d'abord vers son côté, en direction du joueur qui a gagné.
        Camera camera = Camera.main;
        // Without a main camera the screen edge cannot be computed, so the player's transform is
        // used as the exit and entry point.
        Vector3 sortie = camera == null ? joueur.position : BordEcran(camera, collecte, place, face);
        for (int i = 0; i < cartes.Length; i++)
            destinations[i] = sortie + Vector3.up * (Epaisseur * i);
        yield return Glisser(cartes, destinations, face, 0.55f);
        yield return new WaitForSeconds(0.16f);

        // Les cartes ne font qu'aller-retour. Elles se posent directement dans la pile
        // choisie par le serveur, dans l'orientation attendue du joueur local.
        Quaternion rotation = RotationPile(equipe);
        // Les cartes arrivent d'un bord différent de l'écran selon l'équipe, pour
        // ne pas croiser de nouveau le trajet qu'elles viennent de faire par-dessus l'autre équipe.
        Vector3 positionPile = pile[0] + Vector3.up * 0.42f;
        // Team 0 enters from the top edge and team 1 from the right edge; the values follow the
        // place mapping in BordEcran.
        int cote = equipe == 0 ? 2 : 1;
        Vector3 entree = camera == null ? joueur.position : BordEcran(camera, positionPile, cote, rotation);
        for (int i = 0; i < cartes.Length; i++)
        {
            // The cards jump to the entry point off screen, already turned to the pile's
            // orientation, so no rotation is seen on the way back.
            cartes[i].SetPositionAndRotation(entree + Vector3.up * (Epaisseur * i), rotation);
            destinations[i] = pile[i] + Vector3.up * 0.42f;
        }
        yield return Glisser(cartes, destinations, rotation, 0.5f);
        // pile must hold at least as many positions as cards; the last slide drops them 0.42 down
        // onto their final spots.
        yield return Glisser(cartes, pile, rotation, 0.2f);
    }

    // Cherche un point du bord d'écran où le groupe est entièrement sorti de l'écran,
    // à une profondeur suffisante devant la caméra.
    private static Vector3 BordEcran(Camera camera, Vector3 depart, int place, Quaternion rotation)
    {
        Vector3 vue = camera.WorldToViewportPoint(depart);
        // La profondeur doit prendre en compte le centre du groupe. Atteindre
        // viewport.y = 1 ne suffit pas : un point d'un bout de trois mètres peut rester
        // visible alors que ses quatre coins ont déjà quitté l'écran.
        Vector2 sens = place switch
        {
            0 => Vector2.down,
            1 => Vector2.right,
            2 => Vector2.up,
            _ => Vector2.left
        };
        // Only the axis facing the chosen edge is pinned to 0 or 1; the other keeps the departure
        // point's viewport coordinate.
        if (sens.x != 0f) vue.x = sens.x < 0f ? 0f : 1f;
        else vue.y = sens.y < 0f ? 0f : 1f;
        // Place 0 leaves by the bottom edge, towards the camera; halving the depth, then the 2.2
        // floor past the near plane, keeps the point in front of the camera.
        if (place == 0) vue.z *= 0.55f;
        vue.z = Mathf.Max(camera.nearClipPlane + 2.2f, vue.z);
        Vector3 centre = camera.ViewportToWorldPoint(vue);

        float manque = 0.05f;
        for (int x = -1; x <= 1; x += 2)
            for (int z = -1; z <= 1; z += 2)
                for (int haut = 0; haut <= 1; haut++)
                {
                    // Eight corners of a 2.28 by 3.64 box, 0.08 high, turned like the group, are
                    // tested so the whole group, not only its centre, is off screen.
                    Vector3 coin = centre + rotation * new Vector3(x * 1.14f, 0f, z * 1.82f) + Vector3.up * (haut * 0.08f);
                    Vector3 v = camera.WorldToViewportPoint(coin);
                    float depassement = Vector2.Dot((Vector2)v - (Vector2)vue, sens);
                    // Viewport overshoot is scaled by the depth ratio so corners nearer or farther
                    // than the centre are corrected in the centre's terms; orthographic cameras
                    // need no scaling.
                    float distance = camera.orthographic ? 1f : v.z / vue.z;
                    // manque starts at 0.05, so the group is always pushed at least that far past
                    // the edge, and more for any corner still short of 0.05 beyond it.
                    manque = Mathf.Max(manque, (0.05f - depassement) * distance);
                }

        vue += (Vector3)(sens * manque);
        return camera.ViewportToWorldPoint(vue);
    }

    internal static IEnumerator Couper(
        Transform[] cartes, int cartesSoulevees, Vector3 position, Vector3 versCoupeur)
    {
        // The last cartesSoulevees entries are the lifted top half; the first are the bottom.
        // cartesSoulevees above cards.Length makes the array sizes negative and throws.
        int restantes = cartes.Length - cartesSoulevees;
        Transform[] soulevees = new Transform[cartesSoulevees];
        Transform[] bas = new Transform[restantes];
        System.Array.Copy(cartes, restantes, soulevees, 0, soulevees.Length);
        System.Array.Copy(cartes, 0, bas, 0, bas.Length);

        // The side spot lies 3.2 units from position towards the cutter, flattened to the table; a
        // vertical or zero versCoupeur gives a zero direction and keeps it at position.
        Vector3 emplacement = position + Vector3.ProjectOnPlane(versCoupeur, Vector3.up).normalized * 3.2f;
        Vector3[] waypointsSoulevees = new Vector3[soulevees.Length];
        Vector3[] waypointsBas = new Vector3[bas.Length];
        Transform[] paquet = new Transform[cartes.Length];
        Vector3[] destinations = new Vector3[cartes.Length];
        for (int i = 0; i < paquet.Length; i++)
        {
            // Une épaisseur chaque : deux chemins différents ne se rejoignent plus à plat.
            // Le paquet final est le même qu'avant, mais chaque carte a son propre objet.
            Vector3 decalage = Vector3.up * (0.04f + Epaisseur * (i + 1));
            destinations[i] = new Vector3(position.x, 0f, position.z) + decalage;
            if (i < soulevees.Length)
            {
                // The lifted cards go first in paquet and get the lowest heights, so after the cut
                // they sit under the former bottom half.
                paquet[i] = soulevees[i];
                waypointsSoulevees[i] = new Vector3(emplacement.x, 0f, emplacement.z) + decalage;
            }
            else
            {
                paquet[i] = bas[i - soulevees.Length];
                waypointsBas[i - soulevees.Length] = new Vector3(emplacement.x, 0f, emplacement.z) + decalage;
            }
        }

        // Les deux moitiés suivent deux arcs très proches mais jamais confondus,
        // puis se reposent l'une au-dessus de l'autre comme une coupe physique.
        yield return Deplacer(soulevees, waypointsSoulevees, Quaternion.identity, 0.68f);
        yield return new WaitForSeconds(0.18f);
        yield return Deplacer(bas, waypointsBas, Quaternion.identity, 0.66f);
        yield return Glisser(paquet, destinations, Quaternion.identity, 0.48f);
    }

    private static IEnumerator Glisser(Transform[] cartes, Vector3[] destinations, Quaternion rotation, float duree)
    {
        Vector3[] departs = new Vector3[cartes.Length];
        Quaternion[] rotations = new Quaternion[cartes.Length];
        for (int i = 0; i < cartes.Length; i++)
        {
            departs[i] = cartes[i].position;
            rotations[i] = cartes[i].rotation;
        }

        // Time is accumulated frame by frame; a zero or negative duree skips the loop and snaps
        // straight to the end state.
        for (float temps = 0f; temps < duree; temps += Time.deltaTime)
        {
            float progression = Mathf.SmoothStep(0f, 1f, temps / duree);
            for (int i = 0; i < cartes.Length; i++)
                cartes[i].SetPositionAndRotation(
                    Vector3.Lerp(departs[i], destinations[i], progression),
                    Quaternion.Slerp(rotations[i], rotation, progression));
            yield return null;
        }

        // The final pass removes the leftover from the last frame so the cards end exactly on
        // their destinations.
        for (int i = 0; i < cartes.Length; i++)
            cartes[i].SetPositionAndRotation(destinations[i], rotation);
    }

    // Déplace un jeu de cartes au travers d'un plan commun, puis l'oriente en arrivant.
    internal static IEnumerator Deplacer(
        Transform[] cartes, Vector3[] destinations, Quaternion rotation, float duree)
    {
        Vector3[] departs = new Vector3[cartes.Length];
        Quaternion[] rotations = new Quaternion[cartes.Length];
        float plan = 2.1f;
        // Le plan dégagé doit couvrir toute la trajectoire : le départ peut déjà
        // être sur la pile alors que le mouvement utile est une remontée progressive.
        for (int i = 0; i < cartes.Length; i++)
        {
            departs[i] = cartes[i].position;
            rotations[i] = cartes[i].rotation;
            // The cruising height is at least 2.1 and always 1.25 above both the highest start and
            // end of any card.
            plan = Mathf.Max(plan, Mathf.Max(departs[i].y, destinations[i].y) + 1.25f);
        }

        for (float t = 0f; t < duree; t += Time.deltaTime)
        {
            float progression = t / duree;
            // Horizontal motion and rotation happen only in the middle half of the time: 0 until
            // 25 %, full at 75 %, while the first and last quarters only rise and descend.
            float horizontal = Mathf.SmoothStep(0f, 1f, Mathf.Clamp01((progression - 0.25f) / 0.5f));
            for (int i = 0; i < cartes.Length; i++)
            {
                // Each card keeps its own cruising level, 0.02 apart, so the stack stays in order
                // in the air.
                float niveau = plan + i * Epaisseur;
                Vector3 sol = Vector3.Lerp(departs[i], destinations[i], horizontal);
                if (progression < 0.25f)
                    sol.y = Mathf.SmoothStep(departs[i].y, niveau, progression / 0.25f);
                else if (progression > 0.75f)
                    sol.y = Mathf.SmoothStep(niveau, destinations[i].y, (progression - 0.75f) / 0.25f);
                else
                    sol.y = niveau;
                cartes[i].SetPositionAndRotation(sol, Quaternion.Slerp(rotations[i], rotation, horizontal));
            }
            yield return null;
        }

        for (int i = 0; i < cartes.Length; i++)
            cartes[i].SetPositionAndRotation(destinations[i], rotation);
    }
}
