using System.Windows.Forms;
using Obnevio.Workflow;
using System;
using System.Drawing;
namespace Obnevio.Workflow.Activities.LookupUser.UI
{
    public partial class FolderMapEditControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FolderMapEditControl));
            this.uxFolderMaps = new Obnevio.UI.ComboBoxEx();
            this.uxManageMaps = new System.Windows.Forms.LinkLabel();
            this.SuspendLayout();
            // 
            // uxFolderMaps
            // 
            resources.ApplyResources(this.uxFolderMaps, "uxFolderMaps");
            this.uxFolderMaps.DropDownMaxExtraWidth = 13;
            this.uxFolderMaps.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.uxFolderMaps.FormattingEnabled = true;
            this.uxFolderMaps.InstructionTextColor = System.Drawing.SystemColors.GrayText;
            this.uxFolderMaps.IsDataLoaded = false;
            this.uxFolderMaps.Name = "uxFolderMaps";
            this.uxFolderMaps.ShouldDelayLoad = true;
            this.uxFolderMaps.ShowMessageBoxOnDelayLoadError = true;
            this.uxFolderMaps.UserDelayLoadData = null;
            this.uxFolderMaps.ValueChanged += new System.EventHandler<Obnevio.UI.ComboBoxEx.ValueChangedEventArgs>(this.HandleFolderMapsSelectedIndexChanged);
            this.uxFolderMaps.DelayLoadData += new System.EventHandler<Obnevio.UI.ComboBoxEx.DelayLoadEventArgs>(this.HandleFolderMapsDelayLoadData);
            // 
            // uxManageMaps
            // 
            resources.ApplyResources(this.uxManageMaps, "uxManageMaps");
            this.uxManageMaps.Name = "uxManageMaps";
            this.uxManageMaps.TabStop = true;
            this.uxManageMaps.ImageKey = Obnevio.Workflow.Summaries.Validation;
            this.uxManageMaps.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.HandleManageMapsClicked);
            this.uxManageMaps.Resize += new System.EventHandler(this.uxManageMaps_Resize);
            // 
            // FolderMapEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxManageMaps);
            this.Controls.Add(this.uxFolderMaps);
            this.Name = "FolderMapEditControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Obnevio.UI.ComboBoxEx uxFolderMaps;
        private LinkLabel uxManageMaps;
    }
}
