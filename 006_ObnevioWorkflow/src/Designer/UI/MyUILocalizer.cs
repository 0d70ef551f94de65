/*
 * Localizer bound to a given form that keeps the base UILocalizer behavior but chooses where its
 * dictionary file is created.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Obnevio.Workflow.Designer.UI
{
    public class MyUILocalizer : Obnevio.UI.UILocalizer
  {
    private IContainer components;

    public MyUILocalizer(Form baseForm)
      : base(baseForm)
    {
      this.InitializeComponent();
    }

    /// <summary>
    /// Builds the name language_translationMethod.xml, so en and auto give en_auto.xml, and returns
    /// what CreateSettingsFile makes of it in subfolderName.
    /// </summary>
    protected override string CreateDictionaryFile(string language, string translationMethod, string subfolderName) 
    {
        return CommonWorkflowSR.Files.CreateSettingsFile(language + "_" + translationMethod + ".xml", subfolderName, true, false);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && this.components != null)
        this.components.Dispose();
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = (IContainer) new Container();
      this.AutoScaleMode = AutoScaleMode.Font;
    }
  }
}
