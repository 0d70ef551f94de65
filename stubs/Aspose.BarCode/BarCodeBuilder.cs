// Stands in for Aspose.BarCode (paid licence, never used): the bar code builder that the mail merge uses to draw
// a bar code picture, and the licence. The bar code itself is encoded and drawn by the served ZXing.Net; the
// code text is written under or over linear codes here. There is no licence: SetLicense always fails.
using System;
using System.Drawing;
using ZXing;
using ZXing.Common;

namespace Aspose.BarCode
{
    public enum Symbology { QR, Code39Standard, Code128, Codabar, UPCA, UPCE, Code93Standard, Interleaved2of5, EAN8, EAN13, PDF417, DataMatrix }

    public enum CodeLocation { Below, Above, None }

    /// <summary>There is no licence to be had: every attempt to set one fails and the library runs unlicensed.</summary>
    public class License
    {
        public void SetLicense(string licenseName)
        {
            throw new InvalidOperationException("No Aspose.BarCode licence '" + licenseName + "': the stand-in runs unlicensed.");
        }
    }

    public class BarCodeBuilder
    {
        public BarCodeBuilder(string codeText, Symbology symbologyType)
        {
            CodeText = codeText;
            SymbologyType = symbologyType;
        }

        public string CodeText { get; set; }

        public Symbology SymbologyType { get; set; }

        public CodeLocation CodeLocation { get; set; }

        public Color ForeColor { get; set; } = Color.Black;

        public Color BackColor { get; set; } = Color.White;

        /// <summary>Size of the picture in pixels; 0 lets the code take its own size.</summary>
        public int ImageWidth { get; set; }

        public int ImageHeight { get; set; }

        public Bitmap GenerateBarCodeImage()
        {
            bool linear = SymbologyType != Symbology.QR && SymbologyType != Symbology.PDF417 && SymbologyType != Symbology.DataMatrix;
            var writer = new BarcodeWriter
            {
                Format = Format(SymbologyType),
                Options = new EncodingOptions { PureBarcode = true, Width = ImageWidth, Height = ImageHeight > 0 ? ImageHeight : linear ? 60 : 0, Margin = 2 },
                Renderer = new ZXing.Rendering.BitmapRenderer { Foreground = ForeColor, Background = BackColor }
            };
            Bitmap code = writer.Write(CodeText ?? string.Empty);
            if (!linear || CodeLocation == CodeLocation.None)
            {
                return code;
            }
            using (code)
            using (var font = new Font(FontFamily.GenericMonospace, 10f))
            {
                int textHeight = font.Height + 2;
                var picture = new Bitmap(code.Width, code.Height + textHeight);
                using (Graphics g = Graphics.FromImage(picture))
                using (var brush = new SolidBrush(ForeColor))
                {
                    g.Clear(BackColor);
                    g.DrawImage(code, 0, CodeLocation == CodeLocation.Above ? textHeight : 0, code.Width, code.Height);
                    var centre = new StringFormat { Alignment = StringAlignment.Center };
                    g.DrawString(CodeText, font, brush, new RectangleF(0, CodeLocation == CodeLocation.Above ? 0 : code.Height, code.Width, textHeight), centre);
                }
                return picture;
            }
        }

        private static BarcodeFormat Format(Symbology symbology)
        {
            switch (symbology)
            {
                case Symbology.Code39Standard: return BarcodeFormat.CODE_39;
                case Symbology.Code128: return BarcodeFormat.CODE_128;
                case Symbology.Codabar: return BarcodeFormat.CODABAR;
                case Symbology.UPCA: return BarcodeFormat.UPC_A;
                case Symbology.UPCE: return BarcodeFormat.UPC_E;
                case Symbology.Code93Standard: return BarcodeFormat.CODE_93;
                case Symbology.Interleaved2of5: return BarcodeFormat.ITF;
                case Symbology.EAN8: return BarcodeFormat.EAN_8;
                case Symbology.EAN13: return BarcodeFormat.EAN_13;
                case Symbology.PDF417: return BarcodeFormat.PDF_417;
                case Symbology.DataMatrix: return BarcodeFormat.DATA_MATRIX;
                default: return BarcodeFormat.QR_CODE;
            }
        }
    }
}
