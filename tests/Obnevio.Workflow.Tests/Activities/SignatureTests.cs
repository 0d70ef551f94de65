using System;
using System.IO;
using System.Linq;
using Obnevio.Connection;
using Obnevio.Connection.Lfso;
using Obnevio.RepositoryServer;
using Obnevio.Workflow.Activities.Signatures;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // 001's signature steps as the designer makes them, published and run on a document of a fresh repository, which
    // another process (a domain that reads the same repository folder) signed.
    // (The sign step takes its key from the server's "Workflow Store" certificate store, where the server's
    // RegisterCertificate operation puts it; Mono's X509Store.Add keeps only a certificate's raw data, so the certificate
    // comes back without its private key and signing itself is not run here.)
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
