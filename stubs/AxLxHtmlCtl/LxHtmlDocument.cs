// Stand-in for the document object that the host's ActiveX HTML control (AxLxHtmlCtl) hands out: the
// head with its child elements (nodeName, OuterHtml, RemoveNode) and the body with its scroll size,
// measured from the page text as the control shows it. Also turns the body into that text and its links.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace AxLxHtmlCtl
{
	public class LxHtmlDocument
	{
		internal const int Margin = 8;
		private static readonly string[] Blocks = { "p", "div", "h1", "h2", "h3", "h4", "h5", "h6", "ul", "ol", "li", "table", "tr", "form", "hr" };
		private const RegexOptions Options = RegexOptions.Singleline | RegexOptions.IgnoreCase;

		internal LxHtmlDocument(Control control, string html)
		{
			head = new LxHtmlElement("HEAD", "");
			Match headMatch = Regex.Match(html, @"<head\b[^>]*>(.*?)</head\s*>", Options);
			foreach (Match element in Regex.Matches(headMatch.Groups[1].Value, @"<(\w+)\b[^>]*>(?:[^<]*</\1\s*>)?", Options))
			{
				head.Children.Add(new LxHtmlElement(element.Groups[1].Value.ToUpperInvariant(), element.Value) { Parent = head });
			}

			Match bodyMatch = Regex.Match(html, @"<body\b[^>]*>(.*?)(?:</body\s*>|$)", Options);
			string body = bodyMatch.Success ? bodyMatch.Groups[1].Value : html.Remove(headMatch.Index, headMatch.Length);
			body = Regex.Replace(body, @"<(script|style)\b.*?</\1\s*>|<!--.*?-->", "", Options);

			var text = new StringBuilder();
			int linkStart = 0;
			string href = null;
			foreach (Match token in Regex.Matches(body, @"<(/?)(\w+)([^>]*)>|<[^>]*>|([^<]+)", Options))
			{
				if (token.Groups[4].Success)
				{
					string words = Regex.Replace(WebUtility.HtmlDecode(token.Groups[4].Value), @"\s+", " ");
					if (text.Length == 0 || text[text.Length - 1] == '\n' || text[text.Length - 1] == ' ')
					{
						words = words.TrimStart();
					}
					text.Append(words);
					continue;
				}

				string name = token.Groups[2].Value.ToLowerInvariant();
				if (name == "a" && token.Groups[1].Value == "")
				{
					Match target = Regex.Match(token.Groups[3].Value, @"href\s*=\s*(?:""([^""]*)""|'([^']*)'|([^\s>]+))", Options);
					href = target.Success ? WebUtility.HtmlDecode(target.Groups[1].Value + target.Groups[2].Value + target.Groups[3].Value) : null;
					linkStart = text.Length;
				}
				else if (name == "a" && href != null)
				{
					Links.Add(Tuple.Create(linkStart, text.Length - linkStart, href));
					href = null;
				}
				else if (name == "br" || (Blocks.Contains(name) && text.Length > 0 && text[text.Length - 1] != '\n'))
				{
					text.Append('\n');
				}
			}
			Text = text.ToString();
			Body = new LxHtmlBody(control, Text);
		}

		public LxHtmlElement head { get; }

		public LxHtmlBody Body { get; }

		internal string Text { get; }

		/// <summary>Start, length and target of each link in Text.</summary>
		internal List<Tuple<int, int, string>> Links { get; } = new List<Tuple<int, int, string>>();
	}

	public class LxHtmlElement
	{
		internal LxHtmlElement(string nodeName, string outerHtml)
		{
			this.nodeName = nodeName;
			OuterHtml = outerHtml;
		}

		internal LxHtmlElement Parent { get; set; }

		internal List<LxHtmlElement> Children { get; } = new List<LxHtmlElement>();

		public string nodeName { get; }

		public string OuterHtml { get; }

		/// <summary>A copy, so that an element can be removed while the nodes are walked.</summary>
		public LxHtmlElement[] childNodes => Children.ToArray();

		public void RemoveNode()
		{
			Parent?.Children.Remove(this);
			Parent = null;
		}
	}

	public class LxHtmlBody
	{
		private readonly Control _control;
		private readonly string _text;

		internal LxHtmlBody(Control control, string text)
		{
			_control = control;
			_text = text;
		}

		/// <summary>The text laid out in the control's current width: at least that width.</summary>
		public int ScrollWidth => Math.Max(_control.Width, Measure().Width + 2 * LxHtmlDocument.Margin);

		public int ScrollHeight => Measure().Height + 2 * LxHtmlDocument.Margin;

		private Size Measure()
		{
			var width = Math.Max(1, _control.Width - 2 * LxHtmlDocument.Margin);
			return TextRenderer.MeasureText(_text, _control.Font, new Size(width, int.MaxValue), TextFormatFlags.WordBreak);
		}
	}
}
