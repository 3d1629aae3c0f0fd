// Starts the stand-in server for the app's hosts (stubs/server/standin_server.py, not the real
// servers), makes the app's own HttpClient reach it as its proxy, and trusts the stand-in's own
// certificate for those hosts.
using System.Diagnostics;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace VelreLor.Standin
{
    public sealed class StandinServer : IDisposable
    {
        private static readonly string[] Hosts = { "legal.example", "app-backend.example", "firmware-api.example" };
        private readonly Process process;

        /// <summary>Starts the server; its accounts, outbox and upload reports are kept in stateDirectory.</summary>
        public StandinServer(string stateDirectory)
        {
            StateDirectory = stateDirectory;
            var (certificate, key) = Certificate();
            var start = new ProcessStartInfo("python3") { RedirectStandardOutput = true };
            foreach (var argument in new[] { Path.Combine(AppContext.BaseDirectory, "StandinServer", "standin_server.py"), certificate, key, stateDirectory })
                start.ArgumentList.Add(argument);
            process = Process.Start(start)!;
            HttpClient.DefaultProxy = new WebProxy($"http://127.0.0.1:{process.StandardOutput.ReadLine()}");
        }

        public string StateDirectory { get; }

        public string Outbox => Path.Combine(StateDirectory, "outbox");

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }

        /// <summary>The stand-in's certificate for the app's hosts, made once and trusted by this user.</summary>
        private static (string Certificate, string Key) Certificate()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "VelreLor-standin");
            var certificatePath = Path.Combine(folder, "certificate.pem");
            var keyPath = Path.Combine(folder, "key.pem");
            if (!File.Exists(certificatePath) || !File.Exists(keyPath))
            {
                Directory.CreateDirectory(folder);
                using var rsa = RSA.Create(2048);
                var request = new CertificateRequest("CN=VelreLor stand-in servers", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                var names = new SubjectAlternativeNameBuilder();
                foreach (var host in Hosts) names.AddDnsName(host);
                request.CertificateExtensions.Add(names.Build());
                using var created = request.CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddYears(5));
                File.WriteAllText(keyPath, rsa.ExportPkcs8PrivateKeyPem());
                File.WriteAllText(certificatePath, created.ExportCertificatePem());
            }
            using var certificate = X509Certificate2.CreateFromPem(File.ReadAllText(certificatePath));
            using var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            // The certificate is added only when no certificate with the same thumbprint is
            // already in the store. It stays trusted after the server stops.
            if (store.Certificates.Find(X509FindType.FindByThumbprint, certificate.Thumbprint, false).Count == 0)
                store.Add(certificate);
            return (certificatePath, keyPath);
        }
    }
}
