using System.Windows.Forms;

namespace ChromatixCommon
{
    public static class Message
    {
        /// <summary>
        /// Shows the text to the user in a message box.
        /// </summary>
        public static void Show(string text)
        {
            MessageBox.Show(text);
        }
    }
}
