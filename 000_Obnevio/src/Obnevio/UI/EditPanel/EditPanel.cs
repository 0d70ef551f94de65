namespace Obnevio.UI.EditPanel
{
    /// <summary>A panel that hosts a property's edit control; IsScrollablePanel says whether it scrolls when the control is larger.</summary>
    public class EditPanel : RtlPanel
    {
        public bool IsScrollablePanel
        {
            get { return this.AutoScroll; }
            set { this.AutoScroll = value; }
        }
    }
}
