/*
 * Wraps a client WebSocket so a game loop can poll it without blocking. Ouvrir starts a background
 * receive loop that queues text messages, including locally made connexion and deconnexion
 * notices. List messages instead overwrite a single latest slot. Envoyer lets only one send run at
 * a time and reports a failed send as a queued deconnexion. Lire returns queued messages first,
 * then the latest list, then an empty string. Dispose cancels the loop and disposes the socket.
 */
using System;
using System.Collections.Concurrent;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

internal sealed class ConnexionMultijoueur : IDisposable
{
	private const int LimiteMessage = 65536;
	private readonly ConcurrentQueue<string> messages = new ConcurrentQueue<string>();
	private readonly ClientWebSocket socket = new ClientWebSocket();
	private readonly CancellationTokenSource arret = new CancellationTokenSource();
	private readonly SemaphoreSlim envoi = new SemaphoreSlim(1);
	private string derniereListe;
	private bool dispose;
	// Set once ConnectAsync has returned: the socket may report Open a moment before it accepts a send.
	private volatile bool etabli;

	internal bool Ouvrir(string adresse)
	{
		Uri uri;
		if (!Uri.TryCreate(adresse, UriKind.Absolute, out uri)) return false;
		// Ecouter runs without being awaited, so its outcome reaches the caller only through
		// messages returned by Lire.
		Ecouter(uri);
		return true;
	}

	private async Task Ecouter(Uri adresse)
	{
		CancellationToken token = arret.Token;
		string motif = "Connexion fermée";
		try {
			using (CancellationTokenSource connexion = CancellationTokenSource.CreateLinkedTokenSource(token)) {
				// Connecting gives up after eight seconds, or sooner if Dispose cancels arret. The
				// linked source is disposed once connected, so the timeout does not limit
				// receiving.
				connexion.CancelAfter(TimeSpan.FromSeconds(8));
				await socket.ConnectAsync(adresse, connexion.Token).ConfigureAwait(false);
			}
			etabli = true;
			messages.Enqueue("{\"type\":\"connexion\"}");
			byte[] tampon = new byte[4096];
			using (var texte = new System.IO.MemoryStream())
				while (!token.IsCancellationRequested) {
					WebSocketReceiveResult resultat = await socket.ReceiveAsync(
						new ArraySegment<byte>(tampon), token).ConfigureAwait(false);
					if (resultat.MessageType == WebSocketMessageType.Close) {
						motif = "Fermeture WebSocket " + (int)(resultat.CloseStatus ??
							WebSocketCloseStatus.Empty); return;
					}
					// Frames build up in texte until EndOfMessage. A binary frame, or a message
					// whose bytes would pass 65536 in total, ends the loop.
					if (resultat.MessageType != WebSocketMessageType.Text ||
						texte.Length + resultat.Count > LimiteMessage) {
						motif = "Message WebSocket invalide ou trop volumineux"; return;
					}
					texte.Write(tampon, 0, resultat.Count);
					if (!resultat.EndOfMessage) continue;
					// GetBuffer avoids a copy, but only the first Length bytes are valid;
					// SetLength(0) then reuses the stream for the next message.
					string recu = Encoding.UTF8.GetString(texte.GetBuffer(), 0, (int)texte.Length);
					texte.SetLength(0);
					// Only the newest list is kept, so a burst of lists cannot fill the queue.
					if (recu.StartsWith("{\"type\":\"liste\",", StringComparison.Ordinal))
						Interlocked.Exchange(ref derniereListe, recu);
					else {
						// With 128 unread messages the loop stops, which caps memory when the game
						// stops polling.
						if (messages.Count >= 128) { motif = "File de messages du jeu saturée"; return; }
						messages.Enqueue(recu);
					}
				}
		} catch (Exception e) when (e is WebSocketException || e is OperationCanceledException ||
			e is ObjectDisposedException || e is System.IO.IOException || e is InvalidOperationException) {
			var ws = e as WebSocketException;
			if (ws != null && ws.WebSocketErrorCode != WebSocketError.Success)
				motif = "Erreur WebSocket " + ws.WebSocketErrorCode;
			else if (!etabli)
				motif = e is OperationCanceledException ? "Délai WebSocket dépassé" : "Connexion WebSocket impossible";
			else motif = "Transport WebSocket interrompu";
		} finally {
			// After Dispose the token is cancelled, so no deconnexion notice is queued for a close
			// the owner asked for.
			if (!token.IsCancellationRequested)
				messages.Enqueue("{\"type\":\"deconnexion\",\"motif\":\"" + motif + "\"}");
			socket.Dispose();
		}
	}

	internal bool Envoyer(string message)
	{
		// Wait(0) fails at once while another send is running, so this message is refused with
		// false instead of waiting.
		if (dispose || !etabli || socket.State != WebSocketState.Open || !envoi.Wait(0)) return false;
		EnvoyerAsync(message); return true;
	}

	private async Task EnvoyerAsync(string message)
	{
		try {
			await socket.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(message)),
				WebSocketMessageType.Text, true, arret.Token).ConfigureAwait(false);
		} catch (Exception e) when (e is WebSocketException || e is OperationCanceledException ||
			e is ObjectDisposedException || e is System.IO.IOException || e is InvalidOperationException) {
			if (!dispose) messages.Enqueue("{\"type\":\"deconnexion\",\"motif\":\"Envoi WebSocket interrompu\"}");
		} finally { envoi.Release(); }
	}

	internal string Lire()
	{
		string message;
		if (messages.TryDequeue(out message)) return message;
		// The list slot is emptied as it is read, so each list is handed out at most once.
		return Interlocked.Exchange(ref derniereListe, null) ?? "";
	}

	public void Dispose()
	{
		if (dispose) return;
		dispose = true; arret.Cancel(); socket.Dispose();
	}
}
