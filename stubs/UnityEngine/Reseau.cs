// Stand-in for the Unity engine (not Unity): UnityWebRequest over HttpClient. Moteur.Adresses maps each https
// origin that the game names to a local address, so no request leaves this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        readonly MemoryStream contenu = new MemoryStream();
        public string text => Donnees == null ? null : Encoding.UTF8.GetString(Donnees);
        internal virtual byte[] Donnees => contenu.ToArray();
        internal virtual void Recevoir(byte[] tampon, int n) => contenu.Write(tampon, 0, n);
        internal virtual void Terminer() { }
        internal virtual void Interrompre() { }
        internal virtual void Liberer() { }
    }

    public sealed class DownloadHandlerFile : DownloadHandler
    {
        readonly string chemin;
        FileStream flux;
        public bool removeFileOnAbort;

        public DownloadHandlerFile(string path) { chemin = path; }
        internal override byte[] Donnees => null;

        internal override void Recevoir(byte[] tampon, int n)
        {
            if (flux == null) { Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(chemin))); flux = File.Create(chemin); }
            flux.Write(tampon, 0, n);
        }

        internal override void Terminer()
        {
            if (flux == null) File.WriteAllBytes(chemin, new byte[0]);
            flux?.Dispose(); flux = null;
        }

        internal override void Interrompre()
        {
            flux?.Dispose(); flux = null;
            if (removeFileOnAbort && File.Exists(chemin)) File.Delete(chemin);
        }

        internal override void Liberer() { flux?.Dispose(); flux = null; }
    }

    public sealed class UnityWebRequestAsyncOperation : AsyncOperation { }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        readonly string adresse;
        readonly Dictionary<string, string> formulaire;
        readonly CancellationTokenSource annulation = new CancellationTokenSource();
        Task tache;
        volatile bool termine;

        public int timeout;
        public int redirectLimit = 32;
        public bool disposeDownloadHandlerOnDispose = true;
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public long responseCode { get; private set; }
        public Result result { get; private set; } = Result.InProgress;
        public ulong downloadedBytes { get; private set; }
        public float downloadProgress { get; private set; } = -1f;

        UnityWebRequest(string adresse, Dictionary<string, string> formulaire) { this.adresse = adresse; this.formulaire = formulaire; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, null);
        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields) => new UnityWebRequest(uri, formFields);

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call sends nothing more and hands back another operation watching the same
            // transfer, whereas Unity allows SendWebRequest only once per request.
            tache ??= Executer();
            return new UnityWebRequestAsyncOperation { fini = () => termine };
        }

        static string Local(string adresse)
        {
            foreach (var paire in Moteur.Adresses)
                if (adresse.StartsWith(paire.Key, StringComparison.OrdinalIgnoreCase)) return paire.Value.TrimEnd('/') + adresse.Substring(paire.Key.TrimEnd('/').Length);
            return adresse;
        }

        async Task Executer()
        {
            try
            {
                var gestion = new HttpClientHandler { AllowAutoRedirect = redirectLimit > 0, MaxAutomaticRedirections = Math.Max(1, redirectLimit) };
                using var client = new HttpClient(gestion) { Timeout = timeout > 0 ? TimeSpan.FromSeconds(timeout) : Timeout.InfiniteTimeSpan };
                using var demande = new HttpRequestMessage(formulaire == null ? HttpMethod.Get : HttpMethod.Post, Local(adresse));
                if (formulaire != null) demande.Content = new FormUrlEncodedContent(formulaire);
                using HttpResponseMessage reponse = await client.SendAsync(demande, HttpCompletionOption.ResponseHeadersRead, annulation.Token).ConfigureAwait(false);
                responseCode = (long)reponse.StatusCode;
                long? total = reponse.Content.Headers.ContentLength;
                using Stream flux = await reponse.Content.ReadAsStreamAsync(annulation.Token).ConfigureAwait(false);
                byte[] tampon = new byte[8192];
                int n;
                while ((n = await flux.ReadAsync(tampon, 0, tampon.Length, annulation.Token).ConfigureAwait(false)) > 0)
                {
                    downloadHandler?.Recevoir(tampon, n);
                    downloadedBytes += (ulong)n;
                    if (total > 0) downloadProgress = (float)downloadedBytes / total.Value;
                }
                downloadHandler?.Terminer();
                downloadProgress = 1f;
                result = responseCode >= 200 && responseCode < 300 ? Result.Success : Result.ProtocolError;
            }
            catch (Exception e) when (e is HttpRequestException || e is OperationCanceledException || e is IOException || e is InvalidOperationException)
            {
                result = Result.ConnectionError;
                if (annulation.IsCancellationRequested) downloadHandler?.Interrompre();
            }
            finally { termine = true; }
        }

        public void Abort()
        {
            if (termine) return;
            annulation.Cancel();
            try { tache?.Wait(); } catch (AggregateException) { }
        }

        public void Dispose()
        {
            Abort();
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Liberer();
        }
    }
}
