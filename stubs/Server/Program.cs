// Stand-in for the maker's download server, which can't be reached from here: a static file
// server on https://localhost:PORT serving the folder ROOT. Its self-signed certificate is kept in
// ~/.docuapp-server.pfx and added to the CurrentUser Root store, so .NET on this machine trusts it.
// Usage: Server ROOT [PORT]   (PORT 0 picks a free one; the address is printed when it listens)
using System.Net;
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
await app.WaitForShutdownAsync();

static X509Certificate2 Certificate()
{
    var file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".docuapp-server.pfx");
    if (File.Exists(file))
        return X509CertificateLoader.LoadPkcs12FromFile(file, "");

    using var key = RSA.Create(2048);
    var request = new CertificateRequest("CN=localhost", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
    var names = new SubjectAlternativeNameBuilder();
    names.AddDnsName("localhost");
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
