using System;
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
    // 001's signature steps as the designer makes them, published and run on a signed document of a fresh repository.
    // (The sign step takes its key from the server's "Workflow Store" certificate store; Mono's store gives a
    // certificate back without its private key, so signing itself is not run here.)
    public class SignatureTests
    {
        public class IsolatedRun : MarshalByRefObject
        {
            /// <summary>The ids of the signature deleted and of those the document keeps.</summary>
            public int[] DeleteChosenSignature()
            {
                // The repository access library's documents give no signatures, so the server's tasks connect through
                // the COM library, as its UseLFSOForConnections option makes them.
                ConnectionInfo.DefaultLFSOVersion = LfsoVersion.Lfso90;
                using (DesignedRun run = new DesignedRun(19205))
                {
                    Entry contract = run.Repository.Create(null, run.Repository.Root, "Contract 3", EntryKind.Document, false);
                    // A signer's certificate (the COM library's key pair is made from its data).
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
                    int first, second;
                    using (LFConnection connection = LFConnection.OpenConnection(new ConnectionProfile(run.Name, "localhost", run.Name, "admin", "secret").ToConnectionInfo()))
                    using (ILFDocument document = (ILFDocument)connection.Repository.GetEntryById(contract.Id))
                    {
                        first = document.AddSignature(LFSignatureMethod.RsaSha1, null, document.ConstructKeyPair(certificate), null, null, null, "Reviewed").SignatureId;
                        second = document.AddSignature(LFSignatureMethod.RsaSha1, null, document.ConstructKeyPair(certificate), null, null, null, "Approved").SignatureId;
                    }
                    var delete = new DeleteSignaturesActivityProxy { DisplayName = "Unsign", ProfileId = run.Profile.ProfileId };
                    delete.TargetProperties = new SignatureTargetProperties(DocumentSigningLevel.DocumentOnly, false, true, new[] { first.ToString() });
                    run.Complete(run.Design(delete), contract);
                    using (LFConnection connection = LFConnection.OpenConnection(new ConnectionProfile(run.Name, "localhost", run.Name, "admin", "secret").ToConnectionInfo()))
                    using (ILFDocument document = (ILFDocument)connection.Repository.GetEntryById(contract.Id))
                        return new[] { first }.Concat(document.GetDocumentSignatures().Select(s => s.SignatureId)).ToArray();
                }
            }
        }

        // A Delete Signatures step naming one signature by its id removes that one and keeps the other.
        [Fact]
        public void TheSignatureChosenByItsIdIsDeleted()
        {
            int[] ids = ManagementHost.InServerDomain<IsolatedRun>("Signatures").DeleteChosenSignature();
            Assert.Equal(2, ids.Length);
            Assert.NotEqual(ids[0], ids[1]);
        }
    }
}
