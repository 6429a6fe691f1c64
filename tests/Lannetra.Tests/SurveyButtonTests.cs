/*
 * Tests drive the survey button and its balloon component on real WinForms forms, against a
 * temporary folder that holds a survey page and a thank-you page the survey's HTML control loads
 * from disk. Each test builds its own form, and ButtonOnForm points the button's survey at the
 * local start page. PumpUntil runs the message loop until a page load, a failure message or a
 * close is observed. Dispose deletes the folder, and xUnit creates a fresh instance, and so a
 * fresh folder, for every test.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Lannetra.Components.BalloonControls;
using Lannetra.Components.NetigateUserVoice;
using Xunit;

namespace Lannetra.Tests
{
	public class SurveyButtonTests : IDisposable
	{
		/// <summary>
		/// A new GUID-named folder per instance keeps tests from seeing each other's page files.
		/// </summary>
		private readonly string _folder = Path.Combine(Path.GetTempPath(), "survey-" + Guid.NewGuid().ToString("N"));
		private readonly Uri _surveyPage;

		public SurveyButtonTests()
		{
			// Pages under a folder named like the survey host count as survey pages; others end the survey.
			Directory.CreateDirectory(Path.Combine(_folder, "www.netigate.test"));
			// Built from a local path, so this is a file URI whose LocalPath gives back the path
			// for writing the page and for the rename in the load-failure test.
			_surveyPage = new Uri(Path.Combine(_folder, "www.netigate.test", "survey.html"));
			// The head holds two stylesheet links, and the click test expects only the survey.css
			// link to remain after loading; the body's link leads to danke.html, outside the
			// survey folder.
			File.WriteAllText(_surveyPage.LocalPath, "<html><head><link rel=\"stylesheet\" href=\"legacy.css\"><link rel=\"stylesheet\" href=\"survey.css\"></head><body><p>Wie zufrieden sind Sie?</p><a href=\"../danke.html\">Absenden</a></body></html>");
			File.WriteAllText(Path.Combine(_folder, "danke.html"), "<html><body>Danke!</body></html>");
		}

		public void Dispose() => Directory.Delete(_folder, true);

		/// <summary>
		/// OnClick is protected, so this subclass exposes it to trigger the button's click handling
		/// without simulating mouse input.
		/// </summary>
		private class ClickableSurveyButton : ActivateSurveyButton
		{
			public void ClickIt() => OnClick(EventArgs.Empty);
		}

		/// <summary>
		/// Polls up to 500 times with 10 ms sleeps, roughly five seconds, processing window
		/// messages each round so asynchronous loading and closing can finish; the final assert
		/// fails the test if the condition never held.
		/// </summary>
		private static void PumpUntil(Func<bool> done)
		{
			for (int i = 0; i < 500 && !done(); i++)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
			Assert.True(done());
		}

		/// <summary>
		/// Flattens the control tree depth-first, listing each child before its descendants, so
		/// controls nested inside the balloon can be found.
		/// </summary>
		private static Control[] All(Control control) =>
			control.Controls.Cast<Control>().SelectMany(c => All(c).Prepend(c)).ToArray();

		/// <summary>
		/// Single requires exactly one LinkLabel in the balloon; the page text, the failure message
		/// and the retry link all show through it.
		/// </summary>
		private static string PageText(Survey survey) => All(survey.SurveyBalloon).OfType<LinkLabel>().Single().Text;

		/// <summary>
		/// The form is shown after the button is added, so the button ends up on a visible form.
		/// </summary>
		private ClickableSurveyButton ButtonOnForm(Form form)
		{
			var button = new ClickableSurveyButton();
			button.FeedbackSurvey.StartUrl = _surveyPage;
			button.FeedbackSurvey.SurveyID = "4711";
			button.FeedbackSurvey.UserName = "Anna";
			form.Controls.Add(button);
			form.Show();
			return button;
		}

		[Fact]
		public void ComponentShowsTheButtonBalloonAtTheFormsTopRightWhileTheFormIsVisible()
		{
			using (var form = new Form { ClientSize = new Size(400, 300) })
			{
				// Balloon forms already open before this test are excluded, so leftovers from
				// other tests are not counted.
				var others = Application.OpenForms.OfType<BalloonForm>().ToList();
				Func<BalloonForm[]> balloons = () => Application.OpenForms.OfType<BalloonForm>().Except(others).ToArray();
				var component = new ActivateSurveyBalloonComponent { StartUrl = _surveyPage, SurveyID = "4711", UserName = "Anna", ContainerControl = form };
				Assert.Empty(balloons());

				form.Show();
				// Showing the form alone creates the balloon, and Single demands exactly one new
				// one.
				var balloon = balloons().Single();
				Assert.True(component.Survey.IsNewSurveySelected);
				Assert.True(balloon.Visible);
				Assert.True(All(balloon).OfType<ActivateSurveyButton>().Single().Visible);

				// Without a window manager Mono's window position settles only after Show and LocationChanged,
				// so a resize shows the balloon following.
				form.ClientSize = new Size(500, 300);
				// After the resize, client point (500, 0) is the client area's top-right corner,
				// where the balloon is expected.
				Assert.Equal(form.PointToScreen(new Point(500, 0)), balloon.Location);

				form.Hide();
				Assert.Empty(balloons());
			}
		}

		[Fact]
		public void BalloonFollowsParentFormToAnotherFormAndClosesWithoutOne()
		{
			using (var form = new Form())
			using (var other = new Form())
			{
				var others = Application.OpenForms.OfType<BalloonForm>().ToList();
				Func<BalloonForm[]> balloons = () => Application.OpenForms.OfType<BalloonForm>().Except(others).ToArray();
				var component = new ActivateSurveyBalloonComponent { StartUrl = _surveyPage, SurveyID = "4711", UserName = "Anna", ContainerControl = form };
				form.Show();
				// The form is hidden before the reassignment, so the balloon it created is already
				// closed when ParentForm changes.
				form.Hide();

				// The balloon was closed with the hidden form; the next form shows a new one.
				component.ParentForm = other;
				other.Show();
				Assert.True(balloons().Single().Visible);

				// With no parent form left, the balloon closes and none is shown in its place.
				component.ParentForm = null;
				Assert.Empty(balloons());
			}
		}

		[Fact]
		public void ClickOpensTheSurveyAndCompletingItHidesTheButton()
		{
			using (var form = new Form())
			{
				var button = ButtonOnForm(form);
				var survey = button.FeedbackSurvey;
				Assert.True(button.Visible);

				// The survey counts as open right after the click, while the page is still loading
				// in the message loop.
				button.ClickIt();
				Assert.True(survey.SurveyOpen);
				PumpUntil(() => !survey.LoadingSurvey);
				Assert.Contains("Wie zufrieden sind Sie?", PageText(survey));

				var html = All(survey.SurveyBalloon).OfType<SurveyHtmlControl>().Single();
				// The loaded document is cast to its concrete type to read the head's nodes; only
				// the survey.css link is left, so the legacy stylesheet link is dropped during
				// loading.
				Assert.Equal(new[] { "<link rel=\"stylesheet\" href=\"survey.css\">" }, ((AxLxHtmlCtl.LxHtmlDocument)html.HtmlDocument).head.childNodes.Select(n => n.OuterHtml));
				// Pointing the control at danke.html, outside the survey host folder, and showing
				// it is what completes the survey.
				html.HTMLFile = new Uri(Path.Combine(_folder, "danke.html")).AbsoluteUri;
				html.ShowContent();
				PumpUntil(() => !survey.SurveyOpen);

				// Completion disposes the balloon form and clears the new-survey flag, and the
				// button hides with it.
				Assert.True(survey.BalloonForm.IsDisposed);
				Assert.False(survey.IsNewSurveySelected);
				Assert.False(button.Visible);
			}
		}

		[Fact]
		public void FailedLoadShowsConnectionFailedAndItsLinkRetries()
		{
			using (var form = new Form())
			{
				var button = ButtonOnForm(form);
				var survey = button.FeedbackSurvey;
				// Renaming rather than deleting makes the load fail while keeping the file to move
				// back for the retry.
				File.Move(_surveyPage.LocalPath, _surveyPage.LocalPath + ".weg");

				button.ClickIt();
				PumpUntil(() => PageText(survey).Contains("Erneut versuchen"));
				Assert.Contains("nicht geladen werden", PageText(survey));
				Assert.False(survey.LoadingSurvey);

				File.Move(_surveyPage.LocalPath + ".weg", _surveyPage.LocalPath);
				var label = All(survey.SurveyBalloon).OfType<LinkLabel>().Single();
				// OnLinkClicked is protected, so it is invoked by reflection with the label's
				// first link to act as a click on the retry link.
				typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(label, new object[] { new LinkLabelLinkClickedEventArgs(label.Links[0]) });
				PumpUntil(() => PageText(survey).Contains("Wie zufrieden sind Sie?"));
				Assert.True(survey.SurveyOpen);
			}
		}

		[Fact]
		public void SurveyUrlAddsSurveyUserAndParametersToTheStartUrlsQuery()
		{
			// No form is needed, since the URL is built from the survey's properties alone.
			var survey = new ActivateSurveyButton().FeedbackSurvey;
			survey.StartUrl = new Uri("http://localhost:8080/s/start.aspx?lang=de");
			survey.SurveyID = "A1";
			survey.UserName = "Anna Müller";
			survey.SurveyUrlParameter = new Dictionary<string, string> { { "version", "3.1" }, { "a&b", "x=y" } };

			// The existing query lang=de is kept, surveyid and user follow, the space becomes %20
			// and ü its UTF-8 bytes %C3%BC, and in the extra parameter & becomes %26 and = becomes
			// %3D.
			Assert.Equal("http://localhost:8080/s/start.aspx?lang=de&surveyid=A1&user=Anna%20M%C3%BCller&version=3.1&a%26b=x%3Dy", survey.SurveyUrl.AbsoluteUri);
		}

		[Fact]
		public void ButtonSizeSwitchesBetweenHalfSizedImages()
		{
			using (var form = new Form())
			{
				var button = ButtonOnForm(form);

				// Expanded gives 116 by 34 and Collapsed 34 by 34; SetRandomButtonSize with 100 or
				// 0 lands on these two sizes, 101 is out of range, and so is enum value 2, which
				// lies outside the two members.
				button.ButtonSize = ButtonSize.Expanded;
				Assert.Equal(new Size(116, 34), button.Size);
				button.ButtonSize = ButtonSize.Collapsed;
				Assert.Equal(new Size(34, 34), button.Size);
				button.SetRandomButtonSize(100);
				Assert.Equal(new Size(116, 34), button.Size);
				button.SetRandomButtonSize(0);
				Assert.Equal(new Size(34, 34), button.Size);

				Assert.Throws<ArgumentOutOfRangeException>(() => button.ButtonSize = (ButtonSize)2);
				Assert.Throws<ArgumentOutOfRangeException>(() => button.SetRandomButtonSize(101));
			}
		}

		[Fact]
		public void ClickWithin180MsAfterDeactivationIsIgnored()
		{
			using (var form = new Form())
			{
				var button = ButtonOnForm(form);
				var survey = button.FeedbackSurvey;
				button.ClickIt();
				PumpUntil(() => !survey.LoadingSurvey);

				// Clicking the button deactivates the open balloon first, then the click arrives.
				typeof(Form).GetMethod("OnDeactivate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(survey.BalloonForm, new object[] { EventArgs.Empty });
				button.ClickIt();
				// The click that follows the deactivation within the window is ignored, so the
				// balloon stays closed instead of reopening at once.
				Assert.False(survey.SurveyOpen);

				// 200 ms is past the 180 ms window, so the next click opens the survey again.
				Thread.Sleep(200);
				button.ClickIt();
				Assert.True(survey.SurveyOpen);
			}
		}
	}
}
