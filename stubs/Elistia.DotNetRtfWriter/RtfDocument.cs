// Stand-in for Elistia.DotNetRtfWriter (not served by any registry): a small working RTF writer with
// only the members that MarkdownToRtf calls. Sizes are in points and written as twips (\li, \fi,
// \sl) or half-points (\fs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Elistia.DotNetRtfWriter
{
	/// <summary>
	/// RtfDocument keeps the font table and the paragraphs, and render writes the header, the font
	/// table, a fixed A4 landscape page and then each paragraph. Each paragraph cuts its text
	/// wherever a char format begins or ends, and wraps every piece in a group holding the codes of
	/// all the formats that cover it.
	/// </summary>
	public enum PaperSize { A4 }
	public enum PaperOrientation { Landscape }
	public enum Lcid { EnglishUS = 1033 }
	public enum Direction { Top, Right, Bottom, Left }
	public enum FontStyleFlag { Bold, Italic }

	public class FontDescriptor
	{
		internal FontDescriptor(int index) { Index = index; }
		internal int Index { get; }
	}

	public class FontStyle
	{
		internal readonly HashSet<FontStyleFlag> Flags = new HashSet<FontStyleFlag>();
		public void addStyle(FontStyleFlag flag) { Flags.Add(flag); }
	}

	public class RtfCharFormat
	{
		internal RtfCharFormat(int begin, int end) { Begin = begin; End = end; }
		internal int Begin { get; }
		internal int End { get; }
		public FontDescriptor Font { get; set; }
		public float FontSize { get; set; }
		public FontStyle FontStyle { get; } = new FontStyle();

		internal string Render()
		{
			var sb = new StringBuilder();
			if (Font != null) sb.Append("\\f").Append(Font.Index);
			if (FontSize > 0) sb.Append("\\fs").Append((int)Math.Round(FontSize * 2));
			if (FontStyle.Flags.Contains(FontStyleFlag.Bold)) sb.Append("\\b");
			if (FontStyle.Flags.Contains(FontStyleFlag.Italic)) sb.Append("\\i");
			return sb.ToString();
		}
	}

	public class Margins
	{
		private readonly float[] _values = new float[4];
		public float this[Direction direction]
		{
			get { return _values[(int)direction]; }
			set { _values[(int)direction] = value; }
		}
	}

	public class RtfParagraph
	{
		private string _text = "";
		private readonly List<RtfCharFormat> _formats = new List<RtfCharFormat>();

		public RtfCharFormat DefaultCharFormat { get; } = new RtfCharFormat(0, int.MaxValue);
		public float LineSpacing { get; set; }
		public Margins Margins { get; } = new Margins();
		public float FirstLineIndent { get; set; }

		public void setText(string text) { _text = text ?? ""; }

		/// <summary>Formats the characters from begin to end, both included.</summary>
		public RtfCharFormat addCharFormat(int begin, int end)
		{
			var format = new RtfCharFormat(begin, end);
			_formats.Add(format);
			return format;
		}

		internal string Render()
		{
			var sb = new StringBuilder("{\\pard");
			sb.Append("\\li").Append(Twips(Margins[Direction.Left]));
			sb.Append("\\fi").Append(Twips(FirstLineIndent));
			if (LineSpacing > 0) sb.Append("\\sl").Append(Twips(LineSpacing)).Append("\\slmult0");
			sb.Append(DefaultCharFormat.Render()).Append(' ');
			// Split the text where a char format begins or ends, one group per piece.
			var cuts = new SortedSet<int> { 0, _text.Length };
			foreach (var f in _formats)
			{
				cuts.Add(Math.Max(0, Math.Min(f.Begin, _text.Length)));
				cuts.Add(Math.Max(0, Math.Min(f.End + 1, _text.Length)));
			}
			var points = cuts.ToList();
			for (int i = 0; i + 1 < points.Count; i++)
			{
				int start = points[i];
				string codes = string.Concat(_formats.Where(f => f.Begin <= start && start <= f.End).Select(f => f.Render()));
				string text = Escape(_text.Substring(start, points[i + 1] - start));
				sb.Append(codes.Length == 0 ? text : "{" + codes + " " + text + "}");
			}
			return sb.Append("\\par}").ToString();
		}

		private static string Twips(float points)
		{
			return ((int)Math.Round(points * 20)).ToString(CultureInfo.InvariantCulture);
		}

		private static string Escape(string text)
		{
			var sb = new StringBuilder();
			foreach (char c in text)
			{
				if (c == '\\' || c == '{' || c == '}') sb.Append('\\').Append(c);
				else if (c == '\t') sb.Append("\\tab ");
				else if (c > 127) sb.Append("\\u").Append((short)c).Append('?');
				else sb.Append(c);
			}
			return sb.ToString();
		}
	}

	public class RtfDocument
	{
		private readonly List<string> _fonts = new List<string> { "Times New Roman" };
		private readonly List<RtfParagraph> _paragraphs = new List<RtfParagraph>();
		private readonly Lcid _lcid;

		public RtfDocument(PaperSize paperSize, PaperOrientation orientation, Lcid lcid)
		{
			_lcid = lcid;
		}

		public FontDescriptor createFont(string fontName)
		{
			int index = _fonts.IndexOf(fontName);
			if (index < 0)
			{
				_fonts.Add(fontName);
				index = _fonts.Count - 1;
			}
			return new FontDescriptor(index);
		}

		public RtfParagraph addParagraph()
		{
			var paragraph = new RtfParagraph();
			_paragraphs.Add(paragraph);
			return paragraph;
		}

		public string render()
		{
			var sb = new StringBuilder("{\\rtf1\\ansi\\deff0\\deflang").Append((int)_lcid).Append("{\\fonttbl");
			for (int i = 0; i < _fonts.Count; i++)
			{
				sb.Append("{\\f").Append(i).Append(' ').Append(_fonts[i]).Append(";}");
			}
			sb.Append('}');
			// A4 landscape is 16838 x 11906 twips.
			sb.Append("\\paperw16838\\paperh11906\\landscape");
			foreach (var paragraph in _paragraphs)
			{
				sb.Append(paragraph.Render());
			}
			return sb.Append('}').ToString();
		}
	}
}
