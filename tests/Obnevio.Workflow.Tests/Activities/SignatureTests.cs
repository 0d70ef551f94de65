using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.RepositoryServer;
using Obnevio.Workflow.Activities.Signatures;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Obnevio.Workflow.ComponentModel.DataContracts;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // 001's signature steps as the designer makes them, published and run on a document of a fresh repository (for the
    // delete step, signed by another process: a domain that reads the same repository folder).
    public class SignatureTests
    {
        /// <summary>A client of the repository in a process of its own: signs documents and lists their signatures.</summary>
        public class Signer : MarshalByRefObject
        {
            static ILFDocument Open(LFConnection connection, int entryId) => (ILFDocument)connection.Repository.GetEntryById(entryId);

            static LFConnection Connect(string repository) => LFConnection.OpenConnection(new ConnectionProfile(repository, "localhost", repository, "admin", "secret").ToConnectionInfo(), LfsoVersion.Lfso90);

            /// <summary>Signs the document with a new signer's certificate (the COM library's key pair is made from its data); the signature's id.</summary>
            public int Sign(string repository, int entryId, string comment)
            {
                var keys = new RsaKeyPairGenerator();
                keys.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
                AsymmetricCipherKeyPair pair = keys.GenerateKeyPair();
                var generator = new X509V3CertificateGenerator();
                generator.SetSerialNumber(BigInteger.One);
                generator.SetIssuerDN(new X509Name("CN=Signer"));
                generator.SetSubjectDN(new X509Name("CN=Signer"));
                generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
                generator.SetNotAfter(DateTime.UtcNow.AddDays(1));
                generator.SetPublicKey(pair.Public);
                byte[] certificate = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private)).GetEncoded();
                using (LFConnection connection = Connect(repository))
                using (ILFDocument document = Open(connection, entryId))
                    return document.AddSignature(LFSignatureMethod.RsaSha1, null, document.ConstructKeyPair(certificate), null, null, null, comment).SignatureId;
            }

            public int[] SignatureIds(string repository, int entryId)
            {
                using (LFConnection connection = Connect(repository))
                using (ILFDocument document = Open(connection, entryId))
                    return document.GetDocumentSignatures().Select(s => s.SignatureId).ToArray();
            }
        }

        public class IsolatedRun : MarshalByRefObject
        {
            /// <summary>The comments of the document's signatures after a sign step that names the server's certificate ran on it.</summary>
            public string[] SignWithTheServersCertificate(string thumbprint)
            {
                // The repository access library's documents make no signatures: through the COM library, as the server's
                // UseLFSOForConnections option makes its tasks connect.
                ConnectionInfo.DefaultLFSOVersion = LfsoVersion.Lfso90;
                using (DesignedRun run = new DesignedRun(19850))
                {
                    Entry contract = run.Repository.Create(null, run.Repository.Root, "Contract 4", EntryKind.Document, false);
                    // The server's certificate object, which the designer's certificate list names.
                    string name = "Signer " + run.Name;
                    ServerApplication.GetOptions().SetExternalObject(new ExternalObjectData { Name = name, Type = WorkflowExternalObjectType.X509Certificate,
                        Value = "<Certificate><Thumbprint>" + thumbprint + "</Thumbprint></Certificate>" });
                    var sign = new SignDocumentActivityProxy { DisplayName = "Sign", ProfileId = run.Profile.ProfileId };
                    var designed = run.Design(sign);
                    var certificate = new X509CertificateReference { Name = name, Thumbprint = thumbprint };
                    designed.GetCertificates(true).Add(certificate);
                    sign.CertificateOptions = new CertificateOptions(certificate.InternalId, false, null, true, "Signed by the workflow");
                    run.Complete(designed, contract);
                    lock (run.Repository.Sync)
                        return run.Repository.Signatures.Where(x => x.EntryId == contract.Id).Select(x => x.Comments).ToArray();
                }
            }

            /// <summary>The ids of the signature deleted and of those the document keeps, as the signer reads them.</summary>
            public int[] DeleteChosenSignature(Signer signer)
            {
                // The repository access library's documents give no signatures, so the server's tasks connect through
                // the COM library, as its UseLFSOForConnections option makes them.
                ConnectionInfo.DefaultLFSOVersion = LfsoVersion.Lfso90;
                using (DesignedRun run = new DesignedRun(19205))
                {
                    Entry contract = run.Repository.Create(null, run.Repository.Root, "Contract 3", EntryKind.Document, false);
                    int first = signer.Sign(run.Name, contract.Id, "Reviewed");
                    signer.Sign(run.Name, contract.Id, "Approved");
                    var delete = new DeleteSignaturesActivityProxy { DisplayName = "Unsign", ProfileId = run.Profile.ProfileId };
                    delete.TargetProperties = new SignatureTargetProperties(DocumentSigningLevel.DocumentOnly, false, true, new[] { first.ToString() });
                    run.Complete(run.Design(delete), contract);
                    return new[] { first }.Concat(signer.SignatureIds(run.Name, contract.Id)).ToArray();
                }
            }
        }

        // The server's signing certificate with its key, valid for the next day. Mono's key store keeps no key one of whose
        // private values is shorter than the modulus (the exponent) or than half of it (the primes and the CRT values): its
        // certificate comes back without a key, and the sign step, rightly, refuses it. About one key in thirty is so, so
        // the key is one that the store keeps, as a certificate installed for the server has to have.
        static X509Certificate2 NewCertificate()
        {
            var keys = new RsaKeyPairGenerator();
            keys.Init(new KeyGenerationParameters(new SecureRandom(), 2048));
            AsymmetricCipherKeyPair pair;
            RsaPrivateCrtKeyParameters key;
            do
            {
                pair = keys.GenerateKeyPair();
                key = (RsaPrivateCrtKeyParameters)pair.Private;
            }
            while (key.Exponent.ToByteArrayUnsigned().Length != 256 || new[] { key.P, key.Q, key.DP, key.DQ, key.QInv }.Any(value => value.ToByteArrayUnsigned().Length != 128));
            var generator = new X509V3CertificateGenerator();
            generator.SetSerialNumber(BigInteger.ValueOf(DateTime.UtcNow.Ticks));
            generator.SetIssuerDN(new X509Name("CN=Workflow Signer"));
            generator.SetSubjectDN(new X509Name("CN=Workflow Signer"));
            generator.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            generator.SetNotAfter(DateTime.UtcNow.AddDays(1));
            generator.SetPublicKey(pair.Public);
            var pkcs12 = new Pkcs12StoreBuilder().Build();
            pkcs12.SetKeyEntry("signer", new AsymmetricKeyEntry(pair.Private), new[] { new X509CertificateEntry(generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private))) });
            var pfx = new MemoryStream();
            pkcs12.Save(pfx, "pw".ToCharArray(), new SecureRandom());
            return new X509Certificate2(pfx.ToArray(), "pw", X509KeyStorageFlags.Exportable);
        }

        // Puts the certificate on this machine (or takes it off) as Mono keeps a machine's certificates, in the stores of its
        // Mono.Security: trusted as a root under its hashed name, where X509Certificate2.Verify looks (the sign step takes
        // only valid certificates), and in the "Workflow Store" with its key among the machine's key pairs (in a container
        // named by the certificate's hash), where the sign step finds it. (Mono's X509Store.Add keeps no key.)
        static void MonoStores(X509Certificate2 certificate, bool install)
        {
            Assembly mono = Assembly.Load("Mono.Security, Version=4.0.0.0, Culture=neutral, PublicKeyToken=0738eb9f132ed756");
            Type stores = mono.GetType("Mono.Security.X509.X509StoreManager");
            dynamic trusted = ((dynamic)stores.GetProperty("NewLocalMachine").GetValue(null)).TrustedRoot;
            dynamic workflowStore = ((dynamic)stores.GetProperty("LocalMachine").GetValue(null)).Open("Workflow Store", true);
            dynamic raw = Activator.CreateInstance(mono.GetType("Mono.Security.X509.X509Certificate"), certificate.RawData);
            if (install)
            {
                trusted.Import(raw);
                raw.RSA = (RSA)certificate.PrivateKey;
                workflowStore.Import(raw);
                return;
            }
            trusted.Remove(raw);
            workflowStore.Remove(raw);
            using (var key = new RSACryptoServiceProvider(new CspParameters { KeyContainerName = BitConverter.ToString((byte[])raw.Hash).Replace("-", ""), Flags = CspProviderFlags.UseMachineKeyStore }))
                key.PersistKeyInCsp = false;
        }

        // A Sign Document step naming the server's certificate signs the starting document with the comment chosen; the
        // signature is kept in the repository.
        [Fact]
        public void TheDocumentIsSignedWithTheServersCertificate()
        {
            X509Certificate2 certificate = NewCertificate();
            MonoStores(certificate, true);
            try
            {
                Assert.Equal(new[] { "Signed by the workflow" }, ManagementHost.InServerDomain<IsolatedRun>("Sign").SignWithTheServersCertificate(certificate.Thumbprint));
            }
            finally
            {
                MonoStores(certificate, false);
            }
        }

        // A Delete Signatures step naming one signature by its id removes that one and keeps the other; the signatures,
        // made in another process, and the deletion are kept in the repository that both processes share.
        [Fact]
        public void TheSignatureChosenByItsIdIsDeleted()
        {
            string repositories = Path.Combine(Path.GetTempPath(), "signature-repositories-" + Guid.NewGuid().ToString("N"));
            Environment.SetEnvironmentVariable("OBNEVIO_REPOSITORY_ROOT", repositories);
            try
            {
                int[] ids = ManagementHost.InServerDomain<IsolatedRun>("Signatures").DeleteChosenSignature(ManagementHost.InServerDomain<Signer>("Signer"));
                Assert.Equal(2, ids.Length);
                Assert.NotEqual(ids[0], ids[1]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("OBNEVIO_REPOSITORY_ROOT", null);
                if (Directory.Exists(repositories))
                    Directory.Delete(repositories, true);
            }
        }
    }
}
