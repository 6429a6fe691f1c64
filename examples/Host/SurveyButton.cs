using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Lannetra.Components.NetigateUserVoice;

namespace Host
{
	/// <summary>
	/// survey start-url survey-id user [name=value ...]: a host form with the survey button component on
	/// it; the button shows at the form's top-right while the survey is new.
	/// </summary>
	internal static class SurveyButton
	{
		public static int Run(string[] args)
		{
			if (args.Length < 3)
			{
				Console.Error.WriteLine("Aufruf: Host.exe survey <start-url> <survey-id> <user> [name=value ...]");
				return 2;
			}
			Application.EnableVisualStyles();
			var form = new Form { Text = "Lannetra", ClientSize = new Size(640, 420), StartPosition = FormStartPosition.Manual, Location = new Point(20, 20) };
			var component = new ActivateSurveyBalloonComponent
			{
				StartUrl = new Uri(args[0]),
				SurveyID = args[1],
				UserName = args[2],
				SurveyUrlParameter = args.Skip(3).Select(a => a.Split(new[] { '=' }, 2)).ToDictionary(p => p[0], p => p.Length > 1 ? p[1] : ""),
				ContainerControl = form
			};
			component.Survey.IsNewSurveySelectedChanged += (s, e) => Console.WriteLine("Neue Umfrage ausgewählt: " + component.Survey.IsNewSurveySelected);
			Console.WriteLine("Neue Umfrage ausgewählt: " + component.Survey.IsNewSurveySelected);
			Application.Run(form);
			return 0;
		}
	}
}
