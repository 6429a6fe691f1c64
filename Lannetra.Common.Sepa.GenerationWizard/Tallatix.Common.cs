namespace Tallatix.Common.Exceptions
{
    using System;

    /// <summary>
    /// An error whose message is meant for the user.
    /// </summary>
    [Serializable]
    public class UserException : Exception
    {
        public UserException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}

namespace Tallatix.Common.Exceptions.Presentation
{
    using System;
    using System.Windows.Forms;

    public static class ExceptionDialogs
    {
        /// <summary>
        /// Shows the error's message, and those of its inner errors, in a message box.
        /// </summary>
        public static void ShowExceptionToCustomer(Exception exception)
        {
            string text = exception.Message;
            for (Exception inner = exception.InnerException; inner != null; inner = inner.InnerException)
            {
                text += Environment.NewLine + inner.Message;
            }
            MessageBox.Show(text, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}

namespace Lannetra.Common.Tools
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Shows the wait cursor while it is alive.
    /// </summary>
    public sealed class WaitCursor : IDisposable
    {
        private readonly Cursor _previous;

        public WaitCursor()
        {
            _previous = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
        }

        public void Dispose()
        {
            Cursor.Current = _previous;
        }
    }
}
