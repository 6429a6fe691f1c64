/*
 * Shows password rules as rows of check or cross icons, plus a colored strength bar, inside a
 * balloon. Each UpdateContent call runs the passwordQuality calculator on the typed text and
 * copies its score, color and per-group results onto the controls. The name, the plural and the
 * obligatory flag only rewrite the description text and show or hide the minimum-length row.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Lannetra.Components.BalloonControls.Properties;

namespace Lannetra.Components.BalloonControls
{
    internal partial class PasswordBalloonUserControl : BalloonUserControl
    {
        /// <summary>
        /// Must be assigned before UpdateContent is called, because that method runs Calculate on
        /// it and never creates one.
        /// </summary>
        public PasswordQuality passwordQuality;
        private string _passwordName = "Passwort";
        private string _passwordNamePlural = "Passwörter";
        private bool _minimumQualityObligatory;

        public PasswordBalloonUserControl()
        {
            InitializeComponent();
        }

        public PasswordBalloonUserControl(IContainer container)
            : this()
        {
            container.Add(this);
        }

        public string PasswordName
        {
            get { return _passwordName; }
            set
            {
                // Rewrites the description only when the value really changes, whereas
                // MinimumQualityObligatory rewrites it on every set.
                if (_passwordName != value)
                {
                    _passwordName = value;
                    AdoptTextChanges();
                }

            }
        }

        public string PasswordNamePlural
        {
            get { return _passwordNamePlural; }
            set
            {
                if (_passwordNamePlural != value)
                {
                    _passwordNamePlural = value;
                    AdoptTextChanges();
                }

            }
        }
        public bool MinimumQualityObligatory
        {
            get { return _minimumQualityObligatory; }
            set
            {
                _minimumQualityObligatory = value;
                AdoptTextChanges();
            }
        }



        /// <summary>
        /// With the obligatory flag, the description itself states the length rule and the
        /// two-of-three rule, so the separate minimum-length row is hidden. Otherwise the row comes
        /// back and a general hint is shown.
        /// </summary>
        private void AdoptTextChanges()
        {
            if (MinimumQualityObligatory)
            {
                descriptionLabel1.Text = $"{PasswordNamePlural} müssen eine Mindestlänge von\r\n8 Zeichen haben.\r\nDas {PasswordName} muss mindestens zwei der\r\nfolgenden drei Anforderungen erfüllen:";
                minimumLengthLabel.Visible = false;
                minimumLengthPictureBox.Visible = false;

            }
            else
            {
                minimumLengthLabel.Visible = true;
                minimumLengthPictureBox.Visible = true;
                descriptionLabel1.Text = $"Bitte beachten Sie folgende Grundregeln\r\nfür die Wahl eines sicheren {PasswordName}s:";
            }
        }

        public override void UpdateContent(string text)
        {
            passwordQuality.Calculate(text);
            UpdateQuality(passwordQuality);
        }

        /// <summary>
        /// Sets the bar and its color from the last calculation and rebuilds the length label from
        /// MinLength. A score of 5 is drawn as 20, while 45 stays 45. The letters row is checked
        /// when either lower-case or capital letters occur.
        /// </summary>
        private void UpdateQuality(PasswordQuality wordQuality)
        {
            //To have it always full sized and don't have it disappear with a low quality
            coloredProgressBar1.Value = Math.Max(20, wordQuality.Quality());
            coloredProgressBar1.BarColor = wordQuality.QualityColor;
            minimumLengthLabel.Text = $"Mindestens {wordQuality.MinLength} Zeichen";
            minimumLengthPictureBox.Image = CheckedImage(wordQuality.Length >= wordQuality.MinLength);
            lettersContainedPictureBox.Image = CheckedImage(wordQuality.LowerCaseLetters.Contained || wordQuality.CapitalLetters.Contained);
            digitsContainedPictureBox.Image = CheckedImage(wordQuality.Digits.Contained);
            specialCharactersContainedPictureBox.Image = CheckedImage(wordQuality.SpecialCharacters.Contained);
        }

        private Image CheckedImage(bool condition)
        {
            return condition ? Resources.Checkmark : Resources.X_Red;
        }
    }

}
