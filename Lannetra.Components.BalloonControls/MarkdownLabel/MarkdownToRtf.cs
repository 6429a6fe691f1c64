namespace Lannetra.Components.BalloonControls.MarkdownLabel
{
	using Elistia.DotNetRtfWriter;
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Text;
	using System.Text.RegularExpressions;

	/// <summary>Convert markdown text to RTF</summary>
    public class MarkdownToRtf
    {
        /// <summary>
        /// Inclusive character range in _sb. End -1 marks an area that is still open and gets
        /// closed at line end. Value equality as a dictionary key lets bold and italic over the
        /// same range merge into one entry.
        /// </summary>
        private struct TextArea
        {
            public int Begin;
            public int End;
        }
        /// <summary>
        /// Flags for one area, OR-ed together when bold and italic share a range.
        /// </summary>
        private struct TextFormat
        {
            public bool Italic;
            public bool Bold;
        }

        #region Membervariables

        /// <summary>Lists the bullet characters to be used for unsorted lists</summary>
        public enum UnsortedListBulletStyles
        {
            /// <summary>
            /// The values index _bulletChars, so the order and numbering must match that array.
            /// Dash (0) is drawn in the label font, ArialUnicode in Arial Unicode MS, the others in Wingdings 2.
            /// </summary>
            Dash = 0,
            SmallDot = 1,
            MediumDot = 2,
            LargeDot = 3,
            Star = 4,
            Diamond = 5,
            Square = 6,
            Checkmark =7,
            /// <summary>A bullet drawn in Arial Unicode MS.</summary>
            ArialUnicode = 8
        }

        /// <summary>Gets/sets the unsorted list bullet style.</summary>
        public UnsortedListBulletStyles UnsortedListBulletStyle { get; set; }

        /// <summary>Gets/sets the relative indentation width. Only sensful values are > 1.0.
        /// The value is lowercase "m" (1em or 1m) which is M dash, the same width as the
        /// currently used font.
        /// </summary>
        public float IndentWidth { get; set; }

        /// <summary>Gets/sets the relative line spacing added to the normal height of the font</summary>
        public float LineSpacing { get; set; }

        /// <summary>The rtf font for my label</summary>
        private FontDescriptor _myFont;

        /// <summary>Font size multiplicators for headings</summary>
        static float[] _headingFontSizeMultiplicators = { 1.0f, 2f, 1.8f, 1.6f, 1.4f, 1.2f, 1.1f };

        /// <summary>List bullet characters as they are displayed in the font of their style: the dash in the label font, the last in Arial Unicode MS, the others in Wingdings 2.</summary>
        static char[] _bulletChars = {
            '-',        // normal dash
            '\u0096',   // small dot
            '\u0097',   // medium dot
            '\u0098',   // large dot
            'é',        // star
            '®',        // diamond
            '¡',        // square
            'P',        // checkmark
            '\u2022'    // bullet (Arial Unicode MS)
        };

        /// <summary>The current font size</summary>
        private float _myFontSize;

        #endregion Membervariables

        #region Implementation

        #region Methods


        /// <summary>Convert the specified text in Markdown format to RTF</summary>
        /// <param name="lines">text to convert in markdown format</param>
        /// <param name="initialFont">The system font</param>
        /// <returns>rtf text</returns>
        /// <exception cref="ArgumentException">if the text cannot be converted</exception>
        public string ToRtf(IEnumerable<string> lines, Font initialFont)
        {
            // The instance keeps its parse state in fields, so it converts one text at a time.
            // Only the name and size of initialFont are used.
            var rtfDoc = new RtfDocument(PaperSize.A4, PaperOrientation.Landscape, Lcid.EnglishUS);
            _myFont = rtfDoc.createFont(initialFont.Name);
            _myFontSize = initialFont.Size;

            // A null sequence renders one empty paragraph.
            foreach (string line in lines ?? new[] { "" })
            {
                convertLine(rtfDoc, line);
            }

            // Tab stops are patched into the rendered string, so this step must come after
            // render().
            string rtf = rtfDoc.render();

            // indented paragraphs get a tab stop at their left indentation, so the text
            // following the list prefix tab starts at the indentation

            rtf = addTabToIndentedParagraphs(rtf);

            return rtf;
        }


        /// <summary>Add \tx tag into indented paragraphs so that the first char is not location under the
        /// first TAB and therefore is displayed wrongly</summary>
        private Regex rxIndent = null;
        private string addTabToIndentedParagraphs(string rtfInput)
        {
            // precompile the regex
            if (rxIndent == null)
            {
                // Matches a hanging indent whose first-line indent is exactly minus the left
                // indent, and appends a tab stop at that position: "\li260\fi-260" becomes
                // "\li260\fi-260\tx260". The regex is created once per instance.
                rxIndent = new Regex(@"\\li(\d+)\\fi-\1");
            }
            return rxIndent.Replace(rtfInput, "$0\\tx$1");
        }

        #region Conversion

        /// <summary>tells if we have just read an asterisk inside the current line</summary>
        private bool _thisCharAsterisk = false;

        /// <summary>tells we have a sorted list</summary>
        private bool _isSortedList = false;

        private int _boldLevel = 0;

        private int _italicLevel = 0;

        private bool _inLinePrefix = true;

        private int _prefixEffectiveIdx = 0;
        private int _headingLevel = 0;

        /// <summary>collects the number of sorted list items</summary>
        private StringBuilder _listItemNumber;

        /// <summary>The stringbuilder - collects the final string for the element</summary>
        private StringBuilder _sb;

        private bool _prefixProcessed = false;

        private bool _isUnsortedList;

        private bool _leftIndent = false;

        /// <summary>tells if the char is escaped</summary>
        private bool _isEscapedChar = false;

        /// <summary>tells what char we are on. the Index of C# strings ist 0 based. So the
        /// first char has index 0 and not 1.</summary>
        private int _charIndexInLine;

        /// <summary>Bold text areas</summary>
        private List<TextArea> _boldAreas;

        /// <summary>Italic text areas</summary>
        private List<TextArea> _italicAreas;

        /// <summary>The paragraph</summary>
        private RtfParagraph par;

        /// <summary>Convert a single line of text</summary>
        /// <param name="doc">the libRTF document</param>
        /// <param name="line">justt one line of input text</param>
        /// <exception cref="ArgumentException">if the text cannot be converted</exception>
        private void convertLine(RtfDocument doc, string line)
        {
            //reset initial values
            _thisCharAsterisk = false;
            // All parse state is reset here, so bold, italic and list state never carry over to
            // the next line.
            _isSortedList = false;
            _boldLevel = 0;
            _italicLevel = 0;
            _inLinePrefix = true;
            _prefixEffectiveIdx = 0;
            _headingLevel = 0;
            _prefixProcessed = false;
            _isUnsortedList = false;
            _leftIndent = false; // only list items and indented text paragraphs are indented; default is no indentation
            _isEscapedChar = false;
            _boldAreas = new List<TextArea>();
            _italicAreas = new List<TextArea>();

            _sb = new StringBuilder();

            _listItemNumber = new StringBuilder();

            for (int i = 0; i < line.Length; i++)
            {
                _charIndexInLine = i;
                char ch = line[i];
                if (_inLinePrefix)
                {
                    handlePrefix(ch, i);
                    // A line made only of prefix characters leaves prefix mode on its last
                    // character, so the body step below still runs for it.
                    if (i == line.Length - 1)
                    {
                        _inLinePrefix = false;
                    }
                }

                if (!_inLinePrefix)
                {
                    // This is false only for a blank at index 0. A line starting with a blank is
                    // indented like a list item but gets no bullet.
                    processListItem(ch != ' ' || _charIndexInLine > 0);
                    if (!_prefixProcessed)
                    {
                        // Jumps past the consumed prefix (heading marks, list number, bullet
                        // blank) to the first body character. If the prefix is the whole line, the
                        // body stays empty.
                        i = _prefixEffectiveIdx;
                        if (i >= line.Length)
                        {
                            break;
                        }
                        ch = line[i];
                    }
                    // ignore the first blank behind the markdown prefix because this is not displayed
                    if (i == 0 || ch != ' ' || _prefixProcessed)
                    {
                        if (_isEscapedChar)
                        {
                            // override some markdown characters with backslash
                            _sb.Append(ch);
                            _isEscapedChar = false;
                        }
                        else
                        {
                            processNormalCharacter(ch);
                        }
                    }
                    // The escape flag set by a backslash lasts for the one character behind it, so
                    // "\\" gives one literal backslash.
                    _prefixProcessed = true;
                    if (ch != '\\')
                    {
                        _isEscapedChar = false;
                    }
                }
            }

            // after the whole line has been parsed create an empty paragraph first then add the text and format
            par = doc.addParagraph();

            par.DefaultCharFormat.Font = _myFont;
            // Level 0 is plain text, and more than six '#' use the last factor. With a 10pt font,
            // "## x" gets 10 × 1.8 = 18pt.
            _headingLevel = Math.Min(_headingLevel, _headingFontSizeMultiplicators.Length - 1);
            par.DefaultCharFormat.FontSize = _myFontSize * _headingFontSizeMultiplicators[_headingLevel];
            if (LineSpacing > 0.0)
            {
                // For example, 10pt with LineSpacing 0.5 gives 10 × 0.5 × 1.29 = 6.45.
                par.LineSpacing = par.DefaultCharFormat.FontSize * LineSpacing * 1.29f;
            }
            // Left margin and negative first-line indent are equal, so the prefix sits at the
            // margin edge and the text at the indent. This pairing is what
            // addTabToIndentedParagraphs matches. A 10pt font with IndentWidth 1 gives 13.
            var fi = _leftIndent ? (par.DefaultCharFormat.FontSize * 1.3f * IndentWidth) : 0f;
            par.Margins[Direction.Left] = fi;
            par.FirstLineIndent = -fi;

            par.setText(_sb.ToString());
            // Position 0 holds the bullet, or the tab when the line began with a blank.
            if (_isUnsortedList && UnsortedListBulletStyle != UnsortedListBulletStyles.Dash)  // only if is style is defined
            {
                par.addCharFormat(0, 0).Font = doc.createFont(UnsortedListBulletStyle == UnsortedListBulletStyles.ArialUnicode ? "Arial Unicode MS" : "Wingdings 2");
            }

            // Char formats refer to positions in the text just set, so they must come after
            // setText.
            createBoldAndItalicAreas();
        }



        /// <summary>Handler for markdown and advanced markdown prefix in a single line</summary>
        private void handlePrefix(char ch, int idx)
        {
            bool lastCharWasAsterisk = _thisCharAsterisk;

            _thisCharAsterisk = false;

            switch (ch)
            {
                case '\\': // escape character
                    _inLinePrefix = false;
                    break;

                case '*':
                    _thisCharAsterisk = true;
                    if (lastCharWasAsterisk)
                    {
						if (_boldLevel == 0)
						{
							startBold();
						}
						else
						{
							endBold();
						}
						// "**" toggles bold once: the check after the switch must not toggle it again,
						// and the body starts behind both asterisks.
						lastCharWasAsterisk = _thisCharAsterisk = false;
						_prefixEffectiveIdx = Math.Max(_prefixEffectiveIdx, idx + 1);
                    }
                    break;

                case '#':
                    // Each '#' raises the heading level and moves the body start past it, so
                    // "#Title" needs no blank.
                    _prefixEffectiveIdx = Math.Max(_prefixEffectiveIdx, idx + 1);
                    _headingLevel++;
                    break;

                case '0':
                case '1':
                case '2':
                case '3':
                case '4':
                case '5':
                case '6':
                case '7':
                case '8':
                case '9':
                    // Digits alone do not move the body start. "2024 was" stays plain text,
                    // because only a '.' marks a numbered item. A digit behind the '.' makes a
                    // decimal number, so "3.5 l" is plain text too and the body starts at the number.
                    if (_isSortedList)
                    {
                        _isSortedList = false;
                        _prefixEffectiveIdx = idx - _listItemNumber.Length;
                    }
                    _listItemNumber.Append(ch);
                    break;

                case '.':
                    _listItemNumber.Append(ch);
                    _prefixEffectiveIdx = Math.Max(_prefixEffectiveIdx, idx + 1);
                    _isSortedList = true;
                    break;

                case ' ':
                    _inLinePrefix = false;
                    if (lastCharWasAsterisk || _charIndexInLine == 0)
                    {
                        // Cleared so that the check after the switch does not toggle bold for the
                        // "* " bullet.
                        lastCharWasAsterisk = false;
                        _isUnsortedList = true;
                        _prefixEffectiveIdx = Math.Max(_prefixEffectiveIdx, idx + 1);
                    }
                    break;

                case '_':
					if (_italicLevel == 0)
					{
						startItalic();
					}
					else
					{
						endItalic();
					}
					// The body starts behind the underscore, so it is not handled a second time.
					_prefixEffectiveIdx = Math.Max(_prefixEffectiveIdx, idx + 1);
                    break;

                default:
                    _inLinePrefix = false;
                    break;
            }

			if (lastCharWasAsterisk && !_thisCharAsterisk)
			{
				if (_boldLevel == 0)
				{
					startBold();
				}
				else
				{
					endBold();
				}

				// The body starts at the current character, so the asterisks are not output.
				_prefixEffectiveIdx = Math.Max(_prefixEffectiveIdx, idx);
			}
        }

        private void processListItem(bool showBulletChar)
        {
            if (!_prefixProcessed)
            {
                if (_isSortedList)
                {
                    _sb.Append(_listItemNumber).Append("\t");
                    // The number is output as typed, dot included.
                    _leftIndent = true;
                }

                // Note that a certain level of indentation must be set. If not, the List symbol will be
                // printed at the far left outermargin position.
                if (_isUnsortedList)
                {
                    if(showBulletChar)
                    {
                        // The bullet becomes the first character of the paragraph text; it is
                        // omitted when the line started with a blank.
                        _sb.Append(_bulletChars[(int)UnsortedListBulletStyle]);
                    }
                    _sb.Append('\t');
                    _leftIndent = true;
                }
            }
        }

        /// <summary>Handler for non formatting chars</summary>
        private void processNormalCharacter(char ch)
        {
            // "**" counts as one asterisk, so it toggles bold once.
            bool lastCharWasAsterisk = _thisCharAsterisk;
            _thisCharAsterisk = ch == '*';
            switch (ch)
            {
                case ' ':
                    _sb.Append(ch);
                    break;

                case '*':
                    if (_isEscapedChar)
                    {
                        _sb.Append(ch);
                        break;
                    }
                    if (lastCharWasAsterisk)
                    {
                        break;
                    }
					// Each unescaped '*', or "**", toggles bold.
					if (_boldLevel == 0)
					{
						startBold();
					}
					else if (_boldLevel == 1)
					{
						endBold();
					}
                    //process open italic char
                    if (_italicLevel == 1)
                    {
                        // Splitting the open italic area at the bold boundary makes both share the
                        // same ranges. "_ab*cd*_" gives italic 0–1 and 2–3 and bold 2–3, and the
                        // shared 2–3 becomes one bold italic format.
                        endItalic();
                        startItalic();
                    }
                    break;

                case '_':
                    if (_isEscapedChar)
                    {
                        _sb.Append(ch);
                        break;
                    }
					if (_italicLevel == 0)
					{
						startItalic();
					}
					else if (_italicLevel == 1)
					{
						endItalic();
					}
                    //process open bold char
                    if (_boldLevel == 1)
                    {
                        endBold();
                        startBold();
                    }
                    break;

                case '\\':
                    _isEscapedChar = true;
                    break;

                default:
                    _sb.Append(ch);
                    break;
            }
        }

        /// <summary>Starts a bold area</summary>
        private void startBold()
        {
            _boldLevel = 1;
            _boldAreas.Add(new TextArea { Begin = _sb.Length, End = -1 });
        }

        private void endBold()
        {
            _boldLevel = 0;
            TextArea area = _boldAreas[_boldAreas.Count - 1];
            // An area with no characters is removed rather than stored with End below Begin.
            if (_sb.Length - 1 < area.Begin)
            {
                _boldAreas.Remove(area);						
            }
            else
            {
				_boldAreas[_boldAreas.Count - 1] = new TextArea
				{
					Begin = area.Begin,
					End = _sb.Length - 1
				};
			}
        }

        private void startItalic()
        {
            _italicLevel = 1;
            _italicAreas.Add(new TextArea { Begin = _sb.Length, End = -1 });
        }

        private void endItalic()
        {
            _italicLevel = 0; 
            TextArea area = _italicAreas[_italicAreas.Count - 1];
			// An empty area is removed: at the line start its End would be -1, which reads as an
			// area still open.
			if (_sb.Length - 1 < area.Begin)
			{
				_italicAreas.RemoveAt(_italicAreas.Count - 1);
				return;
			}
			_italicAreas[_italicAreas.Count - 1] = new TextArea
			{
				Begin = area.Begin,
				End = _sb.Length - 1
			};
		}

        private void createBoldAndItalicAreas()
        {
            Dictionary<TextArea, TextFormat> formattingAreas = new Dictionary<TextArea, TextFormat>();

            foreach (var boldArea in _boldAreas)
            {
                AddFormatToFormattingAreas(boldArea, new TextFormat { Bold = true, Italic = false }, formattingAreas);
            }

            foreach (var italicArea in _italicAreas)
            {
                AddFormatToFormattingAreas(italicArea, new TextFormat { Bold = false, Italic = true }, formattingAreas);
            }

            //set char formatting
            foreach (var formattingArea in formattingAreas)
            {
                var area = formattingArea.Key;
                var format = formattingArea.Value;
                // End is the index of the last formatted character.
                RtfCharFormat cf = par.addCharFormat(area.Begin, area.End);
                if (format.Bold)
                {
                    cf.FontStyle.addStyle(FontStyleFlag.Bold);
                }
                if (format.Italic)
                {
                    cf.FontStyle.addStyle(FontStyleFlag.Italic);
                }
            }
        }

        private void AddFormatToFormattingAreas(TextArea textArea, TextFormat textFormat, Dictionary<TextArea, TextFormat> formattingAreas)
        {
            // An area still open at line end runs to the last character of the line text.
            textArea.End = textArea.End == -1 ? _sb.Length - 1 : textArea.End;
            if (textArea.End < textArea.Begin)
            {
                return;
            }

            TextFormat format = new TextFormat
			{
				Bold = false,
				Italic = false
			};

			// A missing key resets format to default with both flags false; a present one is OR-ed
			// with the new flag below.
			formattingAreas.TryGetValue(textArea, out format);

			format.Italic |= textFormat.Italic;
			format.Bold |= textFormat.Bold;

            formattingAreas[textArea] = format;
        }

		#endregion Conversion

		#endregion Methods

		#endregion Implementation
	}
}
