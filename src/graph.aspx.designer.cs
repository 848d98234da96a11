namespace SignalR.Intro
{
    public partial class graph
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    }
}
