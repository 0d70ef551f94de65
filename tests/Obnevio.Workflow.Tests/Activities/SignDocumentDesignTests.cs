/*
 * Both tests build a designed workflow with a canvas and add a certificate, and in the first test
 * an image, to the workflow's own lists. They point the step's CertificateOptions at these through
 * their InternalId values. Errors are then recomputed for the named properties only, and the
 * step's ValidationErrors are read. The first test expects a CertificateOptions error other than
 * the image-required message, plus a TargetProperties error. The second expects no
 * CertificateOptions error at all.
 */
using System.Linq;
using Obnevio.Workflow.Activities.Signatures;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Workflow.ComponentModel.AttachedProperties;
using Xunit;

namespace Obnevio.Workflow.Tests.Activities
{
    // A Sign Document step in a designed workflow: its certificate and image are the workflow's own references; an
    // image never uploaded (no server id) is reported under the certificate options with the client's error code, and
    // signing without countersigning by signature ids asks for the ids.
    public class SignDocumentDesignTests
    {
        [Fact]
        public void AnImageWithoutIdAndMissingSignatureIdsAreReported()
        {
            SignDocumentActivityProxy step = new SignDocumentActivityProxy { DisplayName = "Sign" };
            Obnevio.Workflow.Activities.Proxies.LfSequentialWorkflowProxy designed = new Obnevio.Workflow.Activities.Proxies.LfSequentialWorkflowProxy { DisplayName = "Contracts" };
            designed.AddChild(step);
            // The canvas is created for its effect on the workflow; the instance itself is not
            // kept.
            new SequentialWorkflowCanvas(designed);
            X509CertificateReference certificate = new X509CertificateReference { Name = "Signer" };
            designed.GetCertificates(true).Add(certificate);
            WorkflowAttachmentFile image = new WorkflowAttachmentFile { Name = "stamp.png" };
            designed.GetAttachments(true).Add(image);

            // The image is asked for and named by its InternalId, but it was never given a server
            // id.
            step.CertificateOptions = new CertificateOptions(certificate.InternalId, true, image.InternalId, false, null);
            // The empty array gives no signature ids for the step to work on.
            step.SetProperty(SignDocumentActivityProxy.TargetPropertiesPropertyName, new SignatureTargetProperties(DocumentSigningLevel.DocumentOnly, false, true, new string[0]));
            // Errors are recomputed one property at a time, so both changed properties are
            // refreshed by name.
            step.RefreshPropertyValidationErrors(SignDocumentActivityProxy.CertificateOptionsPropertyName);
            step.RefreshPropertyValidationErrors(SignDocumentActivityProxy.TargetPropertiesPropertyName);

            // Flattening to "Property: text" strings lets the message checks below match property
            // and text together.
            string[] errors = step.ValidationErrors.Select(e => e.PropertyName + ": " + e.ErrorText).ToArray();
            // Leaving TargetProperties aside, exactly one property has errors: the certificate
            // options.
            Assert.Equal(new[] { "CertificateOptions" }, step.ValidationErrors.Select(e => e.PropertyName).Where(p => p != "TargetProperties").ToArray());
            // The image exists in the workflow, so its error is not the image-required one.
            Assert.DoesNotContain("CertificateOptions: " + ActivityWarnings.Validation_SignDocumentImageRequired, errors);
            Assert.Contains("TargetProperties: " + ActivityWarnings.SignaturesRequired, errors);
        }

        // Signing with a certificate and no image asked for needs no image.
        [Fact]
        public void NoImageIsRequiredWhenNoneIsIncluded()
        {
            SignDocumentActivityProxy step = new SignDocumentActivityProxy { DisplayName = "Sign" };
            Obnevio.Workflow.Activities.Proxies.LfSequentialWorkflowProxy designed = new Obnevio.Workflow.Activities.Proxies.LfSequentialWorkflowProxy { DisplayName = "Contracts" };
            designed.AddChild(step);
            new SequentialWorkflowCanvas(designed);
            X509CertificateReference certificate = new X509CertificateReference { Name = "Signer" };
            designed.GetCertificates(true).Add(certificate);

            // No image is included and no image id is given.
            step.CertificateOptions = new CertificateOptions(certificate.InternalId, false, null, false, null);
            step.RefreshPropertyValidationErrors(SignDocumentActivityProxy.CertificateOptionsPropertyName);

            Assert.DoesNotContain(step.ValidationErrors, e => e.PropertyName == SignDocumentActivityProxy.CertificateOptionsPropertyName);
        }
    }
}
