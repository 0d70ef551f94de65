using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using Obnevio.Workflow.Connection;

namespace Obnevio.Workflow.Internal
{
    /// <summary>
    /// The address of the support site for a repository server. The address is a setting of the
    /// program (appSettings "SupportSiteUrl", where {0} stands for the server); without it there is
    /// no address, and the Help menu opens nothing.
    /// </summary>
    public static class SupportSiteURLGenerator
    {
        public static string Generate()
        {
            return Generate(string.Empty);
        }

        public static string Generate(string server)
        {
            string format = ConfigurationManager.AppSettings["SupportSiteUrl"];
            return string.IsNullOrEmpty(format) ? null : string.Format(format, Uri.EscapeDataString(server ?? string.Empty));
        }
    }

    /// <summary>Takes a picture of a window into a JPEG file of its own.</summary>
    public class ScreenShotGenerator
    {
        /// <summary>The picture of the form, as it is drawn now; the path of the file.</summary>
        public string GenerateScreenShot(Form form)
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".jpg");
            using (Bitmap bitmap = new Bitmap(form.Width, form.Height))
            {
                form.DrawToBitmap(bitmap, new Rectangle(Point.Empty, form.Size));
                bitmap.Save(path, ImageFormat.Jpeg);
            }
            return path;
        }
    }

    /// <summary>
    /// The calls of a connection's session as the workflow server traced them (operation, time,
    /// duration, error), shown in a window. Disposing the monitor closes the connection.
    /// </summary>
    public class ConnectionCallMonitor : IDisposable
    {
        private readonly WorkflowConnection connection;

        public ConnectionCallMonitor(WorkflowConnection connection)
        {
            this.connection = connection;
        }

        /// <summary>A window listing the calls traced so far.</summary>
        public Form CreateDialogForShow()
        {
            var data = new ItemData(KnownTransfer.SessionCallTrace);
            data.SetParameter("Id", this.connection.ConnectionResults.SessionId.ToString());
            List<SessionCallData> calls = this.connection.TransferItems<SessionCallData>(data);
            ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
            foreach (string column in new[] { "Time", "Operation", "Duration", "Error" })
                list.Columns.Add(column, 150);
            foreach (SessionCallData call in calls)
                list.Items.Add(new ListViewItem(new[] { call.Time.ToLocalTime().ToString(), call.Operation, call.Duration.ToString(), call.Error }));
            Form form = new Form { Text = this.connection.ServerId, ClientSize = new Size(620, 300) };
            form.Controls.Add(list);
            return form;
        }

        public void Dispose()
        {
            this.connection.Dispose();
        }
    }
}
