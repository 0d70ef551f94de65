/*
 * Collects test values for a set of tokens and, when asked, a cookie header to send. The
 * constructor fills the grid from the caller's dictionary and keeps a reference to it, so value
 * edits are written straight into that same dictionary, which TokenTestValues returns. The cookie
 * text and the send choice are copied into fields whenever their controls change. The token grid
 * and cookie box split the flow panel's height, which SetHeight recomputes on every resize.
 */
namespace Obnevio.Workflow.Activities.Web.UI
{
  using LfWf = Obnevio.Workflow;
  using System;
  using System.Collections.Generic;
  using System.Workflow.ComponentModel;
  using System.Windows.Forms;

  public partial class TestTokenDialog : Obnevio.UI.AbstractDialogForm
  {
    /// <summary>
    /// Each value is either a string or, for input with semicolons, a string array.
    /// </summary>
    private Dictionary<string, object> tokenTestValues;
    private string cookieHeader;
    private bool sendCookies;

    private bool tokensVisible;
    private bool cookiesVisible;

    public TestTokenDialog(HashSet<string> tokens, bool setCookies, Dictionary<string, object> tokenTestValues, bool sendCookies, string cookieHeader)
    {
      InitializeComponent();

      this.tokenTestValues = tokenTestValues;
      this.cookieHeader = cookieHeader;

      // The grid is hidden when there are no tokens; this flag and cookiesVisible are reused by
      // SetHeight on each resize.
      this.tokensVisible = tokens.Count > 0;
      this.cookiesVisible = setCookies;
      this.sendCookies = sendCookies;

      InitializeGrid(tokens);
      this.uxTokens.Visible = this.tokensVisible;
      this.uxTokens.CellValueChanged += HandleTokensValueChanged;
      this.uxTokens.CellEnter += HandleTokensCellEnter;

      this.uxNoCookies.Visible = setCookies;
      this.uxSendCookies.Visible = setCookies;
      this.uxCookies.Visible = setCookies;

      // Changing Checked can raise CheckedChanged, whose handlers also set sendCookies and enable
      // or disable the cookie box.
      this.uxSendCookies.Checked = sendCookies;
      this.uxNoCookies.Checked = !sendCookies;
      this.uxCookies.Text = this.cookieHeader;

      this.SetHeight(tokensVisible, setCookies);
    }

    public string CookieHeader
    {
      get { return this.cookieHeader; }
    }

    public bool SendCookies
    {
      get { return this.sendCookies; }
    }

    public Dictionary<string, object> TokenTestValues
    {
      get { return this.tokenTestValues; }
    }

    protected override void OnReadOnlyChanged()
    {
      this.uxCancel.Enabled = !this.ReadOnly;
      this.uxTest.Enabled = !this.ReadOnly;
      this.uxTokens.ReadOnly = this.ReadOnly;

      base.OnReadOnlyChanged();
    }

    protected override void OnShown(EventArgs e)
    {
      base.OnShown(e);
      this.uxTokens.Focus();
      // Column 1 is the editable value column; a cell is selected only when at least one token row
      // exists.
      if (this.uxTokens.RowCount > 0)
        this.uxTokens.CurrentCell = this.uxTokens[1, 0];
    }

    private void HandleTokensCellEnter(object sender, DataGridViewCellEventArgs e)
    {
      // BeginEdit(true) starts editing at once with the cell's text selected.
      if (e.ColumnIndex == 1)
        this.uxTokens.BeginEdit(true);
    }

    private void HandleTokensValueChanged(object sender, DataGridViewCellEventArgs e)
    {
      if (e.RowIndex >= 0 && e.RowIndex < uxTokens.Rows.Count)
      {
        // Column 0 holds the token name placed there by InitializeGrid.
        var tokenName = uxTokens.Rows[e.RowIndex].Cells[0].Value.ToString();

        var tokenValueString = String.Empty;
        var value = uxTokens.Rows[e.RowIndex].Cells[1].Value;

        if (value != null)
          tokenValueString = value.ToString();

        object tokenValue = tokenValueString;

        // For example, "a;b" is stored as {"a","b"}, "a;" as {"a",""}, and "a" stays a plain
        // string.
        if (!String.IsNullOrEmpty(tokenValueString))
        {
          var parts = tokenValueString.Split(';');
          if (parts.Length > 1)
            tokenValue = parts;
        }

        this.tokenTestValues[tokenName] = tokenValue;

        var rowIndex = e.RowIndex;
        // Runs after the current event returns. The user's choice of cell is kept unless it is in
        // the edited row or in the next row's value cell. Otherwise editing moves to the next
        // row's value cell, or, after the last row, focus moves to the Test button.
        this.BeginInvoke((MethodInvoker)delegate
        {
          // A cell the user chose in another row is kept.
          var current = uxTokens.CurrentCell;
          if (current != null && current.RowIndex != rowIndex && !(current.RowIndex == rowIndex + 1 && current.ColumnIndex == 1))
            return;
          if (uxTokens.Rows.Count - 1 > rowIndex)
          {
            uxTokens.CurrentCell = uxTokens[1, rowIndex + 1];
            uxTokens.BeginEdit(true);
          }
          else
          {
            this.uxTest.Focus();
          }
        });
      }
    }

    private void InitializeGrid(HashSet<string> tokens)
    {
      foreach (var t in tokens)
      {
        object val = string.Empty;

        if (this.tokenTestValues.ContainsKey(t))
        {
          object tokenVal = this.tokenTestValues[t];
          // Arrays are joined with ";", which HandleTokensValueChanged splits again, so a value
          // survives a round trip through the grid.
          if (tokenVal is string)
            val = tokenVal as string;
          else if (tokenVal is Array)
            val = string.Join(";", (string[])tokenVal);
        }
        else
        {
          // Each token shown in the grid gets an entry in the dictionary, even if the user never
          // edits it.
          this.tokenTestValues[t] = string.Empty;
        }

        uxTokens.Rows.Add(new object[] { t, val });
      }
    }

    private void SetHeight(bool tokens, bool cookies)
    {
      // The margin is reset so that radioHeight is measured without the extra top space. When both
      // areas are visible, the 6-pixel top margin is added back and taken off the cookie box. For
      // example, with a panel height of 400 and radioHeight 50, each area gets 175 minus its own
      // margins. When neither area is visible, nothing is resized.
      this.uxNoCookies.Margin = new Padding(0, 0, 3, 0);

      var radioHeight = this.uxNoCookies.Height + this.uxNoCookies.Margin.Bottom + this.uxNoCookies.Margin.Top 
                      + this.uxSendCookies.Height + this.uxSendCookies.Margin.Bottom + this.uxSendCookies.Margin.Top;

      if (tokens && cookies)
      {
        this.uxNoCookies.Margin = new Padding(0, 6, 3, 0);

        var temp = (this.uxFlowPanel.Height - radioHeight) / 2;

        this.uxCookies.Height = temp - uxCookies.Margin.Bottom - uxCookies.Margin.Top - 6;
        this.uxTokens.Height = temp - uxTokens.Margin.Bottom - uxTokens.Margin.Top;
      }
      else if (tokens && !cookies)
      {
        this.uxTokens.Height = this.uxFlowPanel.Height - uxTokens.Margin.Bottom - uxTokens.Margin.Top;
      }
      else if (!tokens && cookies)
      {
        this.uxCookies.Height = this.uxFlowPanel.Height - radioHeight - uxCookies.Margin.Bottom - uxCookies.Margin.Top;
      }
    }

    private void TestTokenDialog_Resize(object sender, EventArgs e)
    {
      this.SetHeight(tokensVisible, cookiesVisible);
    }

    private void uxCookies_TextChanged(object sender, EventArgs e)
    {
      this.cookieHeader = this.uxCookies.Text;
    }

    /// <summary>
    /// Both radio handlers read uxSendCookies, so whichever one fires, the resulting state is the
    /// same.
    /// </summary>
    private void uxNoCookies_CheckedChanged(object sender, EventArgs e)
    {
      this.sendCookies = this.uxSendCookies.Checked;
      this.uxCookies.Enabled = uxSendCookies.Checked;
    }

    private void uxSendCookies_CheckedChanged(object sender, EventArgs e)
    {
      this.sendCookies = this.uxSendCookies.Checked;
      this.uxCookies.Enabled = uxSendCookies.Checked;
    }
  }
}
