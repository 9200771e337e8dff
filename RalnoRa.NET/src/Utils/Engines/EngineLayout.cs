using System.Text.RegularExpressions;

namespace RalnoRa.Utils
{
    /// <summary>
    /// A layout filled for one object by Engine.Process: the subject and content with the
    /// markers replaced. HtmlContent says the content is Html (for e-mail bodies).
    /// </summary>
    public class EngineLayout
    {
        public EngineLayout()
        {
        }

        public EngineLayout(string subject, string content, bool htmlContent)
        {
            Subject = subject;
            Content = content;
            HtmlContent = htmlContent;
        }

        public string Subject { get; set; }

        public string Content { get; set; }

        public bool HtmlContent { get; set; }
    }

    /// <summary>
    /// A layout parsed once by Engine.ProcessLayout: the template texts and the markers found in
    /// them, so many objects can be filled without parsing the template again.
    /// </summary>
    public class PreProcessedEngineLayout
    {
        public string Subject { get; set; }

        public string Content { get; set; }

        public bool HtmlContent { get; set; }

        public MatchCollection ContentVars { get; set; }

        public MatchCollection SubjectVars { get; set; }
    }
}
