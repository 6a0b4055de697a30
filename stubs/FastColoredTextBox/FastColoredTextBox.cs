// Stand-in for the FastColoredTextBox editor: a multi-line Windows Forms text box with the members
// that BatchScriptProcessor calls. Line numbers, folding lines and bookmarks are kept but not drawn.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace FastColoredTextBoxNS
{
    public class FastColoredTextBox : TextBox
    {
        public FastColoredTextBox()
        {
            Multiline = true;
            WordWrap = false;
            ScrollBars = ScrollBars.Both;
            Font = new Font(FontFamily.GenericMonospace, 10);
        }

        public bool ShowLineNumbers { get; set; }

        public bool ShowFoldingLines { get; set; }

        public new IList<string> Lines => base.Lines;

        public Bookmarks Bookmarks { get; } = new Bookmarks();

        public new event EventHandler<TextChangedEventArgs> TextChanged;

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            TextChanged?.Invoke(this, new TextChangedEventArgs());
        }
    }

    /// <summary>
    /// The marked line numbers, counted from zero.
    /// </summary>
    public class Bookmarks : List<int>
    {
    }

    public class TextChangedEventArgs : EventArgs
    {
    }
}
