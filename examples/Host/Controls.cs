/*
 * Builds one form holding a progress bar, a Markdown label and three balloon text boxes, then runs
 * it as the message loop until it is closed.
 */
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Lannetra.Components.BalloonControls;
using Lannetra.Components.BalloonControls.MarkdownLabel;

namespace Host
{
	/// <summary>
	/// controls [markdown-file] [value]: a form with the balloon controls as a host dialog holds them.
	/// </summary>
	internal static class Controls
	{
		public static int Run(string[] args)
		{
			Application.EnableVisualStyles();
			var form = new Form { Text = "Lannetra Balloon Controls", ClientSize = new Size(520, 420) };
			var bar = new Lannetra.Components.BalloonControls.ColoredProgressBar.ColoredProgressBar { Location = new Point(10, 10), Size = new Size(300, 20), MaxValue = 100 };
			// The second argument sets the bar value, parsed in the current culture; without it
			// the bar shows 40 of 100.
			bar.Value = args.Length > 1 ? float.Parse(args[1]) : 40;
			var label = new MarkdownLabel { AutoSizeEx = false, Location = new Point(10, 40), Size = new Size(500, 200) };
			// The first argument names a Markdown file; without it, a built-in sample shows a
			// heading, emphasis, bullets and a numbered step.
			label.MarkdownText = args.Length > 0 ? File.ReadAllText(args[0]) : "# Überschrift\n*Fett* und _kursiv_\n* Punkt eins\n* Punkt zwei\n1. Erster Schritt";
			var markdownBox = new MarkdownBalloonTextBox { Location = new Point(10, 260), Width = 200 };
			var passwordBox = new PasswordBalloonTextBox { Location = new Point(10, 300), Width = 200 };
			// The repeat box checks its text against the password box above.
			var repeatBox = new PasswordRepeatBalloonTextBox { Location = new Point(10, 340), Width = 200, TextboxToCheckAgainst = passwordBox };
			form.Controls.AddRange(new Control[] { bar, label, markdownBox, passwordBox, repeatBox });
			Application.Run(form);
			return 0;
		}
	}
}
