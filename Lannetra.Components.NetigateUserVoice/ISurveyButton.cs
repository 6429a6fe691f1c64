using System.Drawing;
using System.Windows.Forms;
using Lannetra.Components.BalloonControls;

namespace Lannetra.Components.NetigateUserVoice
{
    /// <summary>
    /// What a Survey needs from the button that opens it.
    /// </summary>
    public interface ISurveyButton
    {
        void SetVisibility(bool isVisible);

        Point CreateBalloonLocation(int surveyBalloonWidth);

        void SetCursor(Cursor cursor);

        void ShowBalloonForm(BalloonForm balloonForm);
    }
}
