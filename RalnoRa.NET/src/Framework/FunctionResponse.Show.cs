using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public partial class FunctionResponse
    {
        /// <summary>
        /// Shows the errors to the user when there are any and they may be shown (CanShowErrorMessage,
        /// or always with ignoreCanShow): as a message box, or as a notification with asNotification.
        /// </summary>
        public void ShowErrorMessage(bool ignoreCanShow = false, bool asNotification = false)
        {
            if (ErrorList.Count == 0 || !(CanShowErrorMessage || ignoreCanShow))
            {
                return;
            }
            if (asNotification)
            {
                MessageDispatcher.Notify(Constant.ApplicationName, GetErrorMessage(), MessageImage.Error);
            }
            else
            {
                MessageDispatcher.Show(GetErrorMessage(), Constant.ApplicationName, MessageButton.OK, MessageImage.Error);
            }
        }
    }
}
