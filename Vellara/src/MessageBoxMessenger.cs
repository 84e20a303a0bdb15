using System.Windows.Forms;
using Vellara.Exceptions;

namespace Vellara
{
    /// <summary>
    /// Shows the add-in's messages in message boxes, under the add-in's window title (Extension.Messages).
    /// </summary>
    public class MessageBoxMessenger : IMessenger
    {
        public static MessageBoxMessenger Instance { get; } = new MessageBoxMessenger();

        public void Error(string message) => Extension.Messages.Error(message);

        /// <summary>
        /// Asks a Yes/No question; true for Yes.
        /// </summary>
        public bool Confirm(string message) =>
            MessageBox.Show(message, Extension.Messages.WindowTitle, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;

        public void Warning(string message) => Extension.Messages.Warning(message);

        public void Info(string message) => Extension.Messages.Info(message);

        public void ShowUserErrorException(UserErrorException ex) => Extension.Messages.Error(ex);
    }
}
