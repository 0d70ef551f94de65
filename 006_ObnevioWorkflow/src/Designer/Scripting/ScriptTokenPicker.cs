using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Obnevio.Workflow.ComponentModel;
using Obnevio.Project.Script.UI;
using Obnevio.Workflow.UI;

namespace Obnevio.Workflow.Designer.Scripting
{
    public class ScriptTokenPicker : Obnevio.UI.BackendUserControl, IScriptTokenPickerWindow
    {
        private System.ComponentModel.IContainer components;
        private FilteredTokenTreeView tvTokens;

        public ScriptTokenPicker() : base("ScriptTokenPicker")
        {      
            InitializeComponent();
            this.Title = Resources.ScriptTokenBrowser_Title;
            // Hook up events for code insertion
            this.tvTokens.TokenClicked += new EventHandler<Obnevio.EventArgs<Token>>(HandleTokenClicked);
        }
        /// <summary>
        /// Calls SetContext on the inner FilteredTokenTreeView. This has 
        /// to be done AFTER we call base.Title or else the base.Title 
        /// assignment overrides Name with something else.
        /// </summary>
        /// <param name="currentProxy"></param>
        /// <param name="availableTokens"></param>
        public void SetContext(IActivityProxyEx currentProxy, IEnumerable<Token> availableTokens)
        {
            // This must be called after the Title assignment in the constructor, because assigning
            // Title also changes Name.
            this.tvTokens.SetContext(currentProxy, availableTokens);
        }

        private void HandleTokenClicked(object sender, Obnevio.EventArgs<Token> e)
        {
            // Any missing link in the chain (no script manager, no document manager, no active
            // editor) makes the click do nothing.
            if (ScriptManager.Exists)
            {
                IScriptDocumentManager docMgr = ScriptManager.Instance.DocumentManager;
                if (docMgr != null)
                {
                    IScriptDocumentEditor activeDoc = docMgr.CurrentDocumentControl;
                    if (activeDoc != null)
                    {
                        string tokenName = e.Value.FullName;
                        // Look for the case where we need to wrap the token name in double quotes. 
                        // IF we're currently inside double quotes, don't put additional double quotes
                        // around the token name.
                        string curLine = activeDoc.GetLineText(activeDoc.CurrentLine - 1);
                        // Subtracting 1 makes curCol point at the character just before the caret,
                        // not the one after it.
                        int curCol = activeDoc.SelectionStart - 1; // length of selection ignores chars right before cursor
                        string selectedText = activeDoc.SelectedText;
                        int selectedTextLength = string.IsNullOrEmpty(selectedText) ? 0 : selectedText.Length;

                        bool bCursorCharIsDoubleQuote = false;
                        bool bFollowingCharIsDoubleQuote = false;
                        // The absolute index is turned into a column on the line, then reduced by
                        // 1 to get a zero-based string index. For example, a 1-based column 5
                        // becomes index 4.
                        curCol = activeDoc.GetLineAndColumnFromIndex(curCol).Second - 1;
                        if (!string.IsNullOrEmpty(curLine))
                        {
                            // curPos is clamped to the last character of the line and to no lower
                            // than 0. followingPos is the first character after the selection,
                            // also kept no lower than 0.
                            int curPos = curCol >= curLine.Length ? curLine.Length - 1 : curCol;
                            int followingPos = curCol + selectedTextLength + 1;
                            if (curPos < 0)
                            {
                                curPos = 0;
                            }
                            if (followingPos < 0)
                            {
                                followingPos = 0;
                            }

                            // Handle empty and undetermined quotes.
                            if (curLine.Length > curPos)
                            {
                                bCursorCharIsDoubleQuote = curLine[curPos] == '\"';
                                if (bCursorCharIsDoubleQuote)
                                {
                                    // Determine if we are in unknown quotation mode.
                                    int numUnescapedDoubleQuotesOnLine = 0;
                                    // Only unescaped quotes up to the caret are counted. An odd
                                    // count means the quote at the caret opens a string, so the
                                    // caret is inside quotes; an even count means it closes one.
                                    for (int i = 0; i <= Math.Min(curCol, curPos); i++)
                                    {
                                        if (curLine[i] == '\"')
                                        {
                                            if (i == 0 || curLine[i - 1] != '\\')
                                            {
                                                numUnescapedDoubleQuotesOnLine += 1;
                                            }
                                        }
                                    }

                                    bCursorCharIsDoubleQuote &= ((numUnescapedDoubleQuotesOnLine % 2) == 1);
                                }
                            }

                            if (curLine.Length > followingPos)
                            {
                                bFollowingCharIsDoubleQuote = curLine[followingPos] == '\"';
                            }
                        }

                        // Three outcomes. Outside quotes, the name is wrapped in both quotes.
                        // After an opening quote with no closing quote following, only a trailing
                        // quote is added. After an opening quote that is already followed by a
                        // closing one, the name is inserted bare.
                        if (!bCursorCharIsDoubleQuote)
                        {
                            // definitely need to wrap it in double quotes
                            tokenName = string.Format("\"{0}\"", tokenName);
                        }
                        else if (bCursorCharIsDoubleQuote && !bFollowingCharIsDoubleQuote)
                        {
                            // need to wrap it in double quotes. Only need a trailing double quote.
                            tokenName = string.Format("{0}\"", tokenName);
                        }

                        // The inserted text replaces the selection, so a selected range is
                        // overwritten by the token name.
                        activeDoc.ReplaceSelectedCode(tokenName);

                        // Remember last place we clicked before we replaced selected code, with or without quotes.
                        // This ensures that if the user double clicks on the name of a token in the tree view, the name
                        // will only be inserted once per double-click.
                        this.tvTokens.PostClickFocusTarget = activeDoc.EditorControl;

                        // For the convenience of those developers already knowledgeable with the scripting language
                        // let's put the full path token name on the clipboard. This name is already quoted.
                        try
                        {
                            // Clipboard access can throw, for example when another process holds
                            // the clipboard. The error is reported as a diagnostic only, and the
                            // insertion above still stands.
                            Clipboard.SetText(tokenName, TextDataFormat.UnicodeText);
                        }
                        catch (Exception ex)
                        {
                            ExceptionHandler.DiagnosticException(ex);
                        }
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.tvTokens = new Obnevio.Workflow.UI.FilteredTokenTreeView();
            this.SuspendLayout();
            //
            // tvTokens
            //
            this.tvTokens.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvTokens.Location = new System.Drawing.Point(0, 0);
            this.tvTokens.Name = "tvTokens";
            this.tvTokens.Size = new System.Drawing.Size(251, 298);
            this.tvTokens.TabIndex = 0;
            //
            // ScriptTokenPicker
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tvTokens);
            this.Name = "ScriptTokenPicker";
            this.Size = new System.Drawing.Size(251, 298);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
