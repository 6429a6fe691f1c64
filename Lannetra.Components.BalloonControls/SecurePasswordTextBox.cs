using System.Windows.Forms;

namespace Lannetra.Components.BalloonControls
{
    /// <summary>
    /// Text box whose Text holds the clear text of the entry, offered as Password.
    /// </summary>
    public class SecurePasswordTextBox : TextBox, IPasswordControl
    {
        public string Password => Text;
    }
}
