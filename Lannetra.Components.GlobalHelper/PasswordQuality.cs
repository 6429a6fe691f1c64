/*
 * Scores a password from 0 to 100 and maps the score to a stage with a German label and a color.
 * Calculate checks four character-class regexes and builds the score from the size of the alphabet
 * those classes cover and from the password length. It then applies an optional penalty for
 * repeated characters, and in restricted mode sets the score to 0 for a disallowed character.
 * Finally it keeps the score below High when the minimum requirements are not met. All results are
 * stored in properties, so Quality() without an argument and the label, color and stage only
 * reflect the last Calculate call.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Media;

namespace Lannetra.Components.GlobalHelper
{
    public class PasswordQuality
    {
        /// <summary>
        /// Lannetra differs from Tallatix only in a narrower set of special characters and in
        /// restricted mode, which rejects any character outside the four classes.
        /// </summary>
        public enum Variants
        {
            Tallatix, Lannetra
        };

        public enum ePasswordQuality
        {
            /// <summary>
            /// A score above 68 is needed for the High stage; Medium starts at 68 - 15 = 53.
            /// </summary>
            High = 68
        };

        private float _quality;

        public PasswordQuality()
        {
            SetVariantTallatix();
        }

        public PasswordQuality(Variants variant)
        {
            switch (variant)
            {
                case Variants.Tallatix:
                    SetVariantTallatix();
                    break;
                case Variants.Lannetra:
                    SetVariantLannetra();
                    break;
            }
        }

        private void SetVariantTallatix()
        {
            MinLength = 8;
            CapitalLetters = new CharType("[A-ZÖÄÜẞ]", 30);
            LowerCaseLetters = new CharType("[a-zöäüß]", 30);
            Digits = new CharType("[0-9]", 10);
            SpecialCharacters = new CharType("[^a-zöäüßA-ZÖÄÜẞ0-9]", 30);
            // Matches any character repeated four or more times in a row, such as "aaaa". No
            // alphabet size is passed, and ToBeChecked defaults to false, so the penalty applies
            // only when a caller turns it on.
            RepeatedCharacters = new CharType("(.)\\1{3,}");
        }

        private void SetVariantLannetra()
        {
            SetVariantTallatix();
            // This explicit list replaces the catch-all special class, so charMax drops from 100
            // to 98.
            SpecialCharacters = new CharType("[!#$%&'()*+,-./:;=?@[\\]^_`{|}~]", 28);
            Restricted = true;
        }

        public CharType CapitalLetters { get; set; }
        public CharType LowerCaseLetters { get; set; }
        public CharType Digits { get; set; }
        public CharType SpecialCharacters { get; set; }
        public CharType RepeatedCharacters { get; set; }

        public bool Restricted { get; set; }

        /// <summary>
        /// Holds the first disallowed character found in restricted mode, or empty.
        /// </summary>
        public string Violator { get; set; } = string.Empty;

        public string QualityLabel { get; set; }
        public Color QualityColor { get; set; }
        public int Length { get; set; }
        public int MinLength { get; set; }

        public bool LannetraMinimumRequirementsMet { get; set; }

        public QualityStage QualityLevel { get; set; }

        public string SpecialCharsHint => $"Sonderzeichen {(Restricted ? "(!, #, $, %, &, ...)" : "(?, $, §, /, ...)")}";

        public void Calculate(string password)
        {
            CapitalLetters.Check(password);
            LowerCaseLetters.Check(password);
            Digits.Check(password);
            SpecialCharacters.Check(password);

            Length = password.Length;
            // charMax is the size of the full alphabet. For Tallatix it is 30+30+10+30 = 100.
            var charMax = CapitalLetters.DifferentPossibleChars +
                                 LowerCaseLetters.DifferentPossibleChars +
                                 Digits.DifferentPossibleChars +
                                 SpecialCharacters.DifferentPossibleChars;

            var charCount = 0;
            charCount += CapitalLetters.Contained ? CapitalLetters.DifferentPossibleChars : 0;
            charCount += LowerCaseLetters.Contained ? LowerCaseLetters.DifferentPossibleChars : 0;
            charCount += Digits.Contained ? Digits.DifferentPossibleChars : 0;
            charCount += SpecialCharacters.Contained ? SpecialCharacters.DifferentPossibleChars : 0;

            // Example in the Tallatix variant: "abcdefgh" gives charCount 30, and 8·ln30 /
            // (12·ln100) ≈ 0.492, times 65 ≈ 32.0. The second term is 1.23^8 / 1.3^12 ≈ 0.225,
            // times 35 ≈ 7.9, for a total of about 39.9. For very long passwords the power
            // overflows to infinity, which the cap of 100 below absorbs.
            var bruteMethodCount = Math.Pow(charCount, password.Length);

            // In the Lannetra variant, a password made only of characters outside every class
            // gives charCount 0 and a score of negative infinity here; the restricted check below
            // then sets it to 0.
            _quality = (float) ((Math.Log(bruteMethodCount) / Math.Log(Math.Pow(charMax, 12))) * 65 + (Math.Pow((1.2 + ((double)charCount / charMax) * 0.1), password.Length) / Math.Pow(1.3, 12))*35);

            if (RepeatedCharacters.ToBeChecked)
            {
                RepeatedCharacters.Check(password);
                // The score is reduced to two thirds and capped at 50, e.g. 90 becomes 50 and 60
                // becomes 40.
                _quality = RepeatedCharacters.Contained ? Math.Min((_quality * 2f / 3f), 50f) : _quality;
            }

            if (_quality > 100)
            {
                _quality = 100;
            }

            Violator = string.Empty;

            if (Restricted)
            {
                foreach (char c in password)
                {
                    // Each character is tested on its own against the four class regexes; the
                    // first character matching none of them becomes the violator.
                    if (!CapitalLetters.Regex.IsMatch("" + c) && !LowerCaseLetters.Regex.IsMatch("" + c) && !Digits.Regex.IsMatch("" + c) && !SpecialCharacters.Regex.IsMatch("" + c))
                    {
                        Violator = c + "";
                        _quality = 0;
                        break;
                    }
                }
            }

            // The requirement check runs after Violator is set for this password, so a disallowed
            // character fails it and an earlier call's violator does not.
            LannetraMinimumRequirementsMet = AreLannetraRequirementsMet();
            if (!LannetraMinimumRequirementsMet && _quality > (int)ePasswordQuality.High)
            {
                // A password that misses the requirements gets at most 67, so it can never reach
                // the High stage.
                _quality = (int)ePasswordQuality.High - 1;
            }

            SetQualityStage(_quality);
        }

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
        /// Upper and lower case letters count as one class together. Restricted mode needs 3 of
        /// letter, digit and special, otherwise 2 are enough, and in both cases the length must
        /// reach MinLength (8).
        /// </summary>
        private bool AreLannetraRequirementsMet()
        {
            if (Violator != string.Empty)
            {
                return false;
            }

            var charTypesCount = 0;
            if (CapitalLetters.Contained || LowerCaseLetters.Contained)
            {
                charTypesCount++;
            }

            if (Digits.Contained)
            {
                charTypesCount++;
            }

            if (SpecialCharacters.Contained)
            {
                charTypesCount++;
            }

            return Length >= MinLength && charTypesCount >= (Restricted ? 3 : 2);
        }

        private void SetQualityLabelAndColor(QualityStage qualityStage)
        {
            switch (qualityStage)
            {
                case QualityStage.Low:
                    QualityLabel = "schlecht";
                    QualityColor = Color.FromArgb(255, 208, 1, 27);
                    break;
                case QualityStage.Medium:
                    QualityLabel = "mittel";
                    QualityColor = Color.FromArgb(255, 248, 231, 29);
                    break;
                case QualityStage.High:
                    QualityLabel = "gut";
                    QualityColor = Color.FromArgb(255, 126, 211, 33);
                    break;
            }
        }

        /// <summary>
        /// High needs both a score above 68 and the requirements. Medium needs a score of at least
        /// 53 or met requirements, even with a low score. Everything else is Low; the "abcdefgh"
        /// example above ends as Low.
        /// </summary>
        private void SetQualityStage(double quality)
        {
            if (quality > (int)ePasswordQuality.High && LannetraMinimumRequirementsMet)
            {
                QualityLevel = QualityStage.High;
            }
            else if (quality >= (int)ePasswordQuality.High - 15 || LannetraMinimumRequirementsMet)
            {
                QualityLevel = QualityStage.Medium;
            }
            else
            {
                QualityLevel = QualityStage.Low;
            }
            SetQualityLabelAndColor(QualityLevel);
        }

        public class CharType
        {
            public CharType(string regularExpressionString, int? charAmount = null)
            {
                Regex = new Regex(regularExpressionString);

                if (charAmount != null)
                {
                    DifferentPossibleChars = (int)charAmount;
                }
            }

            public bool Contained { get; set; }
            public Regex Regex { get; set; }
            public bool ToBeChecked { get; set; }
            public int DifferentPossibleChars { get; set; }

            public void Check(string word)
            {
                // Contained is true if the regex matches anywhere in the word.
                Contained = Regex.IsMatch(word);
            }
        }
    }
}
