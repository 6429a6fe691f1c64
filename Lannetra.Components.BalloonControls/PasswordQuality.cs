/*
 * Rates a password's strength from 0 to 100 and maps the score to a German label and a color in
 * three stages. Calculate runs each character-group regex, then combines a log ratio of possible
 * combinations with a length-driven growth term. It then applies the optional repeat penalty, the
 * cap of 100 and the requirement cap of 67, and finally picks the stage. All results stay in the
 * properties and in _quality until the next Calculate.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text.RegularExpressions;

namespace Lannetra.Components.BalloonControls
{
    public class PasswordQuality : IPasswordQuality
    {
        /// <summary>
        /// Last computed score, or 0 until Calculate has run; Quality() without arguments reads it
        /// back.
        /// </summary>
        float _quality;

        public PasswordQuality()
        {
            MinLength = 8;
            // The second argument is the weight a group adds to the alphabet size when it occurs;
            // the four groups add up to 100.
            CapitalLetters = new CharType(@"[A-ZÖÄÜẞ]", 30);
            LowerCaseLetters = new CharType(@"[a-zöäüß]", 30);
            Digits = new CharType(@"[0-9]", 10);
            // Matches every character that is neither a listed letter nor a digit, so any
            // non-empty password hits at least one group.
            SpecialCharacters = new CharType(@"[^a-zöäüßA-ZÖÄÜẞ0-9]", 30);
            // Matches one character repeated four or more times in a row; with no weight it adds
            // nothing to the alphabet size.
            RepeatedCharacters = new CharType(@"(.)\1{3,}", null);
        }

        public CharType CapitalLetters
        {
            get;
            set;
        }
        public CharType LowerCaseLetters
        {
            get;
            set;
        }
        public CharType Digits
        {
            get;
            set;
        }
        public CharType SpecialCharacters
        {
            get;
            set;
        }

        public CharType RepeatedCharacters
        {
            get;
            set;
        }

        public string QualityLabel { get; set; }
        public Color QualityColor { get; set; }
        public int Length
        {
            get;
            set;
        }

        public int MinLength
        {
            get;
            set;
        }

        public bool LannetraMinimumRequirementsMet { get; set; }

        enum QualityStage { Schlecht, Mittel, Gut };
        public void Calculate(string password)
        {
            CapitalLetters.Check(password);
            LowerCaseLetters.Check(password);
            Digits.Check(password);
            SpecialCharacters.Check(password);
            Length = password.Length;

            //Overall amount of unique chars (Sum of all chars listed above)
            int overallAmount = CapitalLetters.DifferentPossibleChars +
                LowerCaseLetters.DifferentPossibleChars +
                Digits.DifferentPossibleChars +
                SpecialCharacters.DifferentPossibleChars;

            //Actual amount of unique chars (Sum of all chars of the categories that are contained in the password)
            int actualAmount = 0;
            actualAmount += CapitalLetters.Contained ? CapitalLetters.DifferentPossibleChars : 0;
            actualAmount += LowerCaseLetters.Contained ? LowerCaseLetters.DifferentPossibleChars : 0;
            actualAmount += Digits.Contained ? Digits.DifferentPossibleChars : 0;
            actualAmount += SpecialCharacters.Contained ? SpecialCharacters.DifferentPossibleChars : 0;

            //Overall Amount of different possible password combinations
            double overallDifferentPossiblePasswordsAmount = Math.Pow(actualAmount, password.Length);
            // For abc12345 only lower case and digits occur, so actualAmount is 40 of 100 and the
            // length is 8. The first term is ln(40^8)/ln(100^12)*65, about 34.7, and the second is
            // 1.24^8/1.3^12*35, about 8.4, giving about 43.1. An empty password gives Pow(0,0) =
            // 1, so only the second term, about 1.5, remains.
            _quality = (float)(
                    (Math.Log(overallDifferentPossiblePasswordsAmount)
                    //The highest possible overall password combinations with a 12 letter password as normalization value: Max. score is 65
                    / Math.Log(Math.Pow(overallAmount, 12))) * 65 +
                    ((Math.Pow((1.2 + ((double)actualAmount / overallAmount) * 0.1), password.Length) / Math.Pow(1.3, 12)) * 35)
                );
            //Additionally repeated characters reduce the overall quality by a third, capped at 50
            if (RepeatedCharacters.ToBeChecked)
            {
                // Runs only when a caller has set ToBeChecked to true, since the constructor
                // leaves it false. A score of 90 with a run like aaaa becomes 60 and is then
                // capped to 50.
                RepeatedCharacters.Check(password);
                _quality = RepeatedCharacters.Contained ? Math.Min((_quality * 2) / 3, 50) : _quality;
            }

            _quality = _quality > 100 ? 100 : _quality;

            LannetraMinimumRequirementsMet = AreLannetraRequirementsMet();

            //Forbid a good rating if the password requirements aren't fulfilled, yet.
            if (!LannetraMinimumRequirementsMet && _quality > 68)
            {
                // A score above 68 without the requirements drops to 67, which keeps it below the
                // Gut threshold in SetQualityStage.
                _quality = 67;
            }

            SetQualityStage(_quality);
        }

        /// <summary>
        /// Recalculates and returns the new score, whereas the overload without arguments returns
        /// the stored one.
        /// </summary>
        public float Quality(string password)
        {
            Calculate(password);
            return _quality;
        }
        public float Quality()
        {
            return _quality;
        }

        /// <summary>
        /// Letters count once whatever their case, so at least MinLength characters plus two of
        /// the three groups are needed.
        /// </summary>
        private bool AreLannetraRequirementsMet()
        {
            int charTypeAmount = 0;
            if (CapitalLetters.Contained || LowerCaseLetters.Contained) charTypeAmount++;
            if (Digits.Contained) charTypeAmount++;
            if (SpecialCharacters.Contained) charTypeAmount++;

            return Length >= MinLength && charTypeAmount >= 2;
        }

        private void SetQualityLabelAndColor(QualityStage qualityStage)
        {
            switch (qualityStage)
            {
                case QualityStage.Schlecht:
                    QualityLabel = "schlecht";
                    QualityColor = Color.FromArgb(208, 1, 27);
                    break;
                case QualityStage.Mittel:
                    QualityLabel = "mittel";
                    QualityColor = Color.FromArgb(248, 231, 29);
                    break;
                case QualityStage.Gut:
                    QualityLabel = "gut";
                    QualityColor = Color.FromArgb(126, 211, 33);
                    break;
            }
        }

        /// <summary>
        /// Gut needs a score above 68 and met requirements. Met requirements alone already give
        /// Mittel, as does a score of 53 or more, so abc12345 at about 43 is Mittel.
        /// </summary>
        private void SetQualityStage(double quality)
        {
            QualityStage qualityStage;
            if (quality > 68 && LannetraMinimumRequirementsMet)
            {
                qualityStage = QualityStage.Gut;
            }
            else if (quality >= 53 || LannetraMinimumRequirementsMet)
            {
                qualityStage = QualityStage.Mittel;
            }
            else
            {
                qualityStage = QualityStage.Schlecht;
            }
            SetQualityLabelAndColor(qualityStage);
        }

    }

    /// <summary>
    /// Pairs a regex with a weight. Check overwrites Contained on each call, and a null weight
    /// leaves DifferentPossibleChars at 0.
    /// </summary>
    public class CharType
    {
        public CharType(string regularExpressionString, int? charAmount)
        {
            Regex = new Regex(regularExpressionString);
            if (charAmount.HasValue) DifferentPossibleChars = (int)charAmount;
        }

        public bool Contained { get; set; }

        public Regex Regex { get; set; }

        public bool ToBeChecked { get; set; }

        public int DifferentPossibleChars { get; set; }

        public void Check(string word)
        {
            Contained = Regex.IsMatch(word);
        }
    }
}
