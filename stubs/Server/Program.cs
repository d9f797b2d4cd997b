// Stand-in for the maker's download server, which can't be reached from here: a static file
// server on https://localhost:PORT serving the folder ROOT. With PROXYPORT it is also an HTTP proxy
// on localhost that pipes each CONNECT to that HTTPS port, so a client with https_proxy pointing at
// it reaches this server under the maker's own addresses. Its self-signed certificate names
// localhost and www.manufacturer.example; it is kept in ~/.docuapp-server.pfx and added to the
// CurrentUser Root store, so .NET on this machine trusts it.
// Usage: Server ROOT [PORT [PROXYPORT]]   (0 picks a free port; the addresses are printed)
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.Extensions.FileProviders;

var root = Path.GetFullPath(args.Length > 0 ? args[0] : ".");
var port = args.Length > 1 ? int.Parse(args[1]) : 5443;

var builder = WebApplication.CreateSlimBuilder();
builder.Logging.ClearProviders();
builder.WebHost.ConfigureKestrel(k => k.Listen(IPAddress.Loopback, port, o => o.UseHttps(Certificate())));
var app = builder.Build();
app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(root),
    ServeUnknownFileTypes = true,
    ContentTypeProvider = new FileExtensionContentTypeProvider()
});
await app.StartAsync();
var address = app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First();
Console.WriteLine("listening " + address.Replace("127.0.0.1", "localhost") + " serving " + root);
if (args.Length > 2)
{
    var proxy = new TcpListener(IPAddress.Loopback, int.Parse(args[2]));
    proxy.Start();
    Console.WriteLine("proxy http://localhost:" + ((IPEndPoint)proxy.LocalEndpoint).Port);
    var httpsPort = new Uri(address).Port;
    _ = Task.Run(async () =>
    {
        while (true)
            _ = Tunnel(await proxy.AcceptTcpClientAsync(), httpsPort);
    });
}
await app.WaitForShutdownAsync();

// Answers a CONNECT, whatever host it names, and pipes the connection to the HTTPS port.
static async Task Tunnel(TcpClient client, int port)
{
    using (client)
    using (var server = new TcpClient())
    {
        var stream = client.GetStream();
        var header = "";
        while (!header.EndsWith("\r\n\r\n"))
        {
            var b = stream.ReadByte();
            if (b < 0) return;
            header += (char)b;
        }
        if (!header.StartsWith("CONNECT "))
        {
            await stream.WriteAsync("HTTP/1.1 405 Method Not Allowed\r\nContent-Length: 0\r\n\r\n"u8.ToArray());
            return;
        }
        await server.ConnectAsync(IPAddress.Loopback, port);
        await stream.WriteAsync("HTTP/1.1 200 Connection established\r\n\r\n"u8.ToArray());
        var piped = server.GetStream();
        await Task.WhenAny(stream.CopyToAsync(piped), piped.CopyToAsync(stream));
    }
}

static X509Certificate2 Certificate()
{
    const string maker = "www.manufacturer.example";
    var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".docuapp-server.pfx");
    if (File.Exists(file))
    {
        var kept = X509CertificateLoader.LoadPkcs12FromFile(file, "");
        if (kept.MatchesHostname(maker))
            return kept;
    }

    using var key = RSA.Create(2048);
    var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
    var names = new SubjectAlternativeNameBuilder();
    names.AddDnsName("localhost");
    names.AddDnsName(maker);
    names.AddIpAddress(IPAddress.Loopback);
    request.CertificateExtensions.Add(names.Build());
    request.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, true));
    request.CertificateExtensions.Add(new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false));
    using var created = request.CreateSelfSigned(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddYears(5));
    File.WriteAllBytes(file, created.Export(X509ContentType.Pkcs12, ""));

    using (var store = new X509Store(StoreName.Root, StoreLocation.CurrentUser))
    {
        store.Open(OpenFlags.ReadWrite);
        store.Add(X509CertificateLoader.LoadCertificate(created.RawData));
    }
    return X509CertificateLoader.LoadPkcs12FromFile(file, "");
}
