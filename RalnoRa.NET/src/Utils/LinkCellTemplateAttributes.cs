namespace RalnoRa.Utils
{
    /// <summary>
    /// An e-mail address shown as a "mailto:" link.
    /// </summary>
    public class MailToCellTemplateAttribute : CellTemplateAttribute
    {
        public override string DataTemplate { get { return "cell_mailto"; } }
    }

    /// <summary>
    /// A Skype name shown as a call link.
    /// </summary>
    public class SkypeCellTemplateAttribute : CellTemplateAttribute
    {
        public override string DataTemplate { get { return "cell_skype"; } }
    }

    /// <summary>
    /// A Facebook profile shown as a link.
    /// </summary>
    public class FacebookCellTemplateAttribute : CellTemplateAttribute
    {
        public override string DataTemplate { get { return "cell_facebook"; } }
    }

    /// <summary>
    /// A LinkedIn profile shown as a link.
    /// </summary>
    public class LinkedInCellTemplateAttribute : CellTemplateAttribute
    {
        public override string DataTemplate { get { return "cell_linkedin"; } }
    }
}
