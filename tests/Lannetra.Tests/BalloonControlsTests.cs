/*
 * Exercises the balloon components: Markdown-to-RTF conversion, password quality labels, the
 * progress bar's value range, balloon padding and arrow side, and controls letting go of a former
 * parent's BackColor. The balloon text boxes are opened through small subclasses that expose
 * OpenBalloon. All and Texts walk a balloon's control tree to find the labels and bar it shows,
 * and the tests change the box text afterwards to check that the balloon follows.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Lannetra.Components.BalloonControls;
using Lannetra.Components.BalloonControls.MarkdownLabel;
using Xunit;

namespace Lannetra.Tests
{
	public class BalloonControlsTests
	{
		[Fact]
		public void MarkdownToRtfRendersHeadingsBoldAndBullets()
		{
			// The list assertions below depend on this IndentWidth and bullet style.
			var converter = new MarkdownToRtf { IndentWidth = 1, UnsortedListBulletStyle = MarkdownToRtf.UnsortedListBulletStyles.MediumDot };
			string rtf = converter.ToRtf(new[] { "## Titel", "*Fett* und _kursiv_", "* Punkt", "1. Erster" }, new Font("Arial", 10));

			Assert.StartsWith("{\\rtf1", rtf);
			Assert.Contains("\\fs36 Titel\\par", rtf);          // 10pt x 1.8 in half-points
			Assert.Contains("{\\b Fett}", rtf);
			Assert.Contains("{\\i kursiv}", rtf);
			Assert.Contains("\\li260\\fi-260\\tx260", rtf);     // list items hang at their tab stop
			Assert.Contains("Wingdings 2", rtf);
			Assert.Contains("1.\\tab Erster", rtf);
		}

		[Theory]
		[InlineData("_kursiv_ und mehr", "\\fs20 {\\i kursiv} und mehr\\par")]
		[InlineData("**fett** und mehr", "\\fs20 {\\b fett} und mehr\\par")]
		[InlineData("3.5 Liter Milch", "\\fs20 3.5 Liter Milch\\par")]
		public void MarkdownToRtfTakesOnlyTheMarkupAtTheLineStart(string line, string expected)
		{
			// A default converter with a 10pt font writes \fs20. "3.5 Liter Milch" comes out as
			// plain text, so a leading number with a dot does not start a list item here.
			Assert.Contains(expected, new MarkdownToRtf().ToRtf(new[] { line }, new Font("Arial", 10)));
		}

		[Fact]
		public void MarkdownLabelTakenFromItsParentNoLongerFollowsItsBackColor()
		{
			using (var panel = new Panel())
			using (var label = new MarkdownLabel())
			{
				panel.Controls.Add(label);
				// Once removed, the label must stop taking the panel's BackColor changes.
				panel.Controls.Remove(label);

				panel.BackColor = Color.Red;
				Assert.NotEqual(Color.Red, label.BackColor);
			}
		}

		[Fact]
		public void ProgressBarAcceptsValuesUpToMaxValueOnly()
		{
			var bar = new Lannetra.Components.BalloonControls.ColoredProgressBar.ColoredProgressBar { MaxValue = 50 };
			int changes = 0;
			bar.ValueChanged += (s, e) => changes++;

			// MaxValue itself is accepted and raises ValueChanged once; values above it or below
			// zero throw ArgumentException or a subtype.
			bar.Value = 50;

			Assert.Equal(50, bar.Value);
			Assert.Equal(1, changes);
			Assert.ThrowsAny<ArgumentException>(() => bar.Value = 51);
			Assert.ThrowsAny<ArgumentException>(() => bar.Value = -1);
		}

		[Theory]
		[InlineData("abc", "schlecht")]
		[InlineData("abc12345", "mittel")]
		[InlineData("Abc!12345xyz", "gut")]
		[InlineData("Abcdefghi", "mittel")]     // letters of both cases weigh 60 of the 100 characters
		public void PasswordQualityLevels(string password, string label)
		{
			// Calculate sets QualityLabel to one of schlecht, mittel or gut.
			var quality = new PasswordQuality();
			quality.Calculate(password);
			Assert.Equal(label, quality.QualityLabel);
		}

		[Fact]
		public void BalloonKeepsItsContentOffTheArrowAndFlipsOffScreen()
		{
			using (var form = new BalloonForm())
			{
				var balloon = new BalloonUserControl();
				// The default padding keeps the content clear of the arrow.
				Assert.Equal(new Padding(11, 1, 11, 1), balloon.Padding);
				form.Controls.Add(balloon);
				// The form is placed at the right edge of the rightmost screen, where the test
				// expects the arrow on the right side.
				form.Location = new Point(Screen.AllScreens.Max(screen => screen.Bounds.Right), 100);
				Assert.Equal(ArrowSide.Right, balloon.ArrowSide);
			}
		}

		[Fact]
		public void MarkdownBalloonOpensWithTheTextTypedBefore()
		{
			using (var form = new Form())
			{
				var box = new OpenableMarkdownBox { Text = "*fett*" };
				form.Controls.Add(box);
				form.Show();
				box.Open();

				// Text typed before opening reaches the label with a trailing newline.
				Assert.Equal("*fett*" + Environment.NewLine, All(box.Balloon).OfType<MarkdownLabel>().Single().MarkdownText);
			}
		}

		[Fact]
		public void ProgressBarLetsGoOfItsFormerParent()
		{
			using (var form = new Form())
			{
				var bar = new Lannetra.Components.BalloonControls.ColoredProgressBar.ColoredProgressBar();
				form.Controls.Add(bar);
				form.Controls.Remove(bar);
				form.BackColor = Color.Red;
				Assert.NotEqual(Color.Red, bar.BackColor);
			}
		}

		/// <summary>
		/// These subclasses exist only so the tests can call OpenBalloon.
		/// </summary>
		private class OpenablePasswordBox : PasswordBalloonTextBox
		{
			public void Open() => OpenBalloon();
		}

		private class OpenableRepeatBox : PasswordRepeatBalloonTextBox
		{
			public void Open() => OpenBalloon();
		}

		private class OpenableMarkdownBox : MarkdownBalloonTextBox
		{
			public void Open() => OpenBalloon();
		}

		/// <summary>
		/// Depth-first, with each child placed before its own descendants: a panel holding a label
		/// gives [panel, label].
		/// </summary>
		private static Control[] All(Control control) =>
			control.Controls.Cast<Control>().SelectMany(c => All(c).Prepend(c)).ToArray();

		private static string[] Texts(Control control) => All(control).Select(c => c.Text).ToArray();

		[Fact]
		public void PasswordBalloonShowsTheRulesOfTheTypedText()
		{
			using (var form = new Form())
			{
				var box = new OpenablePasswordBox();
				form.Controls.Add(box);
				form.Show();
				box.Text = "abc12345";
				box.Open();

				Assert.Contains("Mindestens 8 Zeichen", Texts(box.Balloon));
				var bar = All(box.Balloon).OfType<Lannetra.Components.BalloonControls.ColoredProgressBar.ColoredProgressBar>().Single();
				// The bar shows the computed quality and follows later text changes live.
				Assert.Equal(new PasswordQuality().Quality("abc12345"), bar.Value);
				box.Text = "abc";
				Assert.Equal(20, bar.Value);     // held at its floor for weak passwords
			}
		}

		[Fact]
		public void PasswordRepeatBalloonTellsWhetherBothMatch()
		{
			using (var form = new Form())
			{
				var first = new PasswordBalloonTextBox { Text = "abc12345" };
				var repeat = new OpenableRepeatBox { TextboxToCheckAgainst = first };
				form.Controls.Add(first);
				form.Controls.Add(repeat);
				form.Show();
				repeat.Open();

				// The repeat box compares against TextboxToCheckAgainst, and its message switches
				// as the text changes.
				repeat.Text = "abc1234";
				Assert.Contains("Die Passwörter stimmen nicht überein.", Texts(repeat.Balloon));
				repeat.Text = "abc12345";
				Assert.Contains("Die Passwörter stimmen überein.", Texts(repeat.Balloon));
			}
		}

		[Fact]
		public void MarkdownBalloonPreviewsTheTypedText()
		{
			using (var form = new Form())
			{
				var box = new OpenableMarkdownBox();
				form.Controls.Add(box);
				form.Show();
				box.Open();

				box.Text = "*fett*";
				Assert.Equal("*fett*" + Environment.NewLine, All(box.Balloon).OfType<MarkdownLabel>().Single().MarkdownText);
			}
		}
	}
}
