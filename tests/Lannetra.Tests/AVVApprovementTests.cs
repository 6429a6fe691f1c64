/*
 * Runs the approval component against contract pages served from memory by an HttpListener on a
 * free loopback port. Static setup runs once, in declaration order: a port is picked, the server
 * address is built from it, the pages are defined, then the listener starts. Each test gets its
 * own instance, with a fresh data folder and its own registry overrides, and Dispose undoes both.
 * Tests pass PushUrl names like "v1.html" while the pages are keyed "/v1_UI2.html", because the
 * component rewrites the name that way, as the last test shows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Lannetra.Components.AVVApprovement;
using Lannetra.Components.AVVApprovement.Model;
using Microsoft.Win32;
using Xunit;

namespace Lannetra.Tests
{
	/// <summary>
	/// Service pages served on 127.0.0.1 by the test; the registry value UrlOverride turns the
	/// component's https URL back to http. Approvals go to a temporary data folder, or, without one, to
	/// HKCU (the values set are put back afterwards).
	/// </summary>
	public class AVVApprovementTests : IDisposable
	{
		private const string AvvKey = @"SOFTWARE\Tallatix\AVVApprovement";
		/// <summary>
		/// Static initializers run top to bottom, so Port must stay above Server and Server above
		/// Listener; otherwise Serve would register a prefix built from a null address.
		/// </summary>
		private static readonly int Port = FreePort();
		private static readonly string Server = "http://127.0.0.1:" + Port;
		/// <summary>
		/// The three Bank pages share a past required-from date and differ only in approval id,
		/// which lets the tests rank an approval one or two versions back; the future page counts
		/// as not yet required.
		/// </summary>
		private static readonly Dictionary<string, string> Pages = new Dictionary<string, string>
		{
			["/v1_UI2.html"] = Page("Bank/Version1", "2020-01-01"),
			["/v2_UI2.html"] = Page("Bank/Version2", "2020-01-01"),
			["/v3_UI2.html"] = Page("Bank/Version3", "2020-01-01"),
			["/future_UI2.html"] = Page("Zukunft/Version1", "2099-01-01"),
		};
		private static readonly HttpListener Listener = Serve();

		/// <summary>
		/// xUnit builds a new instance per test, so each test writes approvals into its own folder.
		/// </summary>
		private readonly string dataPath = Path.Combine(Path.GetTempPath(), "Lannetra.Tests.avv-" + Guid.NewGuid());
		/// <summary>
		/// UrlOverride maps the https address the component derives back to this http server, in
		/// the "from&gt;to" form; Set returns the helper so the calls chain.
		/// </summary>
		private readonly RegistryValues registry = new RegistryValues()
			.Set(Registry.CurrentUser, AvvKey, "UrlOverride", "https://127.0.0.1:" + Port + ">" + Server)
			.Set(Registry.CurrentUser, AvvKey, "AvvRequiredFromDateOverride", null);

		public AVVApprovementTests()
		{
			Directory.CreateDirectory(dataPath);
		}

		public void Dispose()
		{
			registry.Dispose();
			Directory.Delete(dataPath, true);
		}

		/// <summary>
		/// LxApprovalId becomes the stored approval's Id, LxDocumentName is resolved against the
		/// server into the contract link, and LxRequiredFromDate decides whether approval is due
		/// yet.
		/// </summary>
		private static string Page(string id, string requiredFrom) =>
			"<html><head><title>AVV " + id + "</title><meta LxApprovalId=\"" + id + "\"><meta LxServiceName=\"Bank\">" +
			"<meta LxDocumentName=\"vertrag.pdf\"><meta LxRequiredFromDate=\"" + requiredFrom + "\"></head><body>Vertrag</body></html>";

		private static int FreePort()
		{
			// Port 0 lets the operating system pick an unused port; the probe is stopped again so
			// HttpListener can bind it.
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		private static HttpListener Serve()
		{
			var listener = new HttpListener();
			listener.Prefixes.Add(Server + "/");
			listener.Start();
			listener.BeginGetContext(Answer, listener);
			return listener;
		}

		private static void Answer(IAsyncResult result)
		{
			var listener = (HttpListener)result.AsyncState;
			var context = listener.EndGetContext(result);
			// The next accept begins before this request is answered, so later requests are still
			// served if writing this response throws.
			listener.BeginGetContext(Answer, listener);
			if (Pages.TryGetValue(context.Request.Url.AbsolutePath, out var page))
			{
				var bytes = Encoding.UTF8.GetBytes(page);
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			}
			else
			{
				// Unknown paths get a 404 page without the contract meta tags, which the
				// error-page test expects to be refused.
				context.Response.StatusCode = 404;
				var bytes = Encoding.UTF8.GetBytes("<html><head><title>Nicht gefunden</title></head><body>404</body></html>");
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			}
			context.Response.Close();
		}

		private AVVApprovement Approvement(string page)
		{
			var avv = new AVVApprovement { DataPath = dataPath, UserName = "Tester" };
			avv.PushUrl(Server + "/" + page);
			return avv;
		}

		[Fact]
		public void StateOfAPageNotYetApprovedIsNotApproved()
		{
			var avv = Approvement("v1.html");

			Assert.Equal(ApprovalStates.NotApproved, avv.GetApprovalState2());
			Assert.False(avv.CheckApproval());
		}

		[Fact]
		public void SetApprovalStoresTheContractAndDeleteApprovalRemovesIt()
		{
			var avv = Approvement("v1.html");

			avv.SetApproval();
			// A fresh instance is asked, so the state must come from storage rather than from the
			// object that approved.
			Assert.Equal(ApprovalStates.Approved, Approvement("v1.html").GetApprovalState2());
			var stored = new ApprovementPersistence(AVVApprovement.GetPersistenceFilePath(dataPath)).GetAllApprovements().Single(a => a.Id == "Bank/Version1");
			Assert.Equal("Tester", stored.ApprovingUser);

			avv.DeleteApproval();
			Assert.Equal(ApprovalStates.NotApproved, Approvement("v1.html").GetApprovalState2());
		}

		[Fact]
		public void ApprovalIsSavedOverABackupLeftFromAnInterruptedSave()
		{
			Approvement("v1.html").SetApproval();
			// An empty backup beside the persistence file is what an interrupted save leaves; the
			// next save must still go through.
			File.WriteAllText(AVVApprovement.GetPersistenceFilePath(dataPath) + ".bak", "");

			Approvement("v2.html").SetApproval();
			Assert.Equal(ApprovalStates.Approved, Approvement("v2.html").GetApprovalState2());
		}

		[Fact]
		public void AnErrorPageOfTheServerIsNoContract()
		{
			Assert.Throws<InvalidOperationException>(() => Approvement("fehlt.html").GetApprovalState2());
		}

		[Fact]
		public void WithoutDataPathApprovalsGoToTheRegistryApartFromTheSettings()
		{
			// No HKLM "Daten" path for the product: the registry storage, as `avv` uses it by default.
			registry.Set(Registry.CurrentUser, AvvKey, "AvvRequiredFromDateOverride", "2020-01-01")
				.Set(Registry.CurrentUser, AvvKey + @"\Approvements", "Bank/Version1", null);
			// With no DataPath, and a product name with no data folder, the registry storage is
			// used; the approval value was registered beforehand so it gets put back.
			var avv = new AVVApprovement { ProductName = "Lannetra.Tests.OhneDaten" };
			avv.PushUrl(Server + "/v1.html");

			avv.SetApproval();
			Assert.Equal(ApprovalStates.Approved, avv.GetApprovalState2());
			var approved = new ApprovementPersistence().GetAllApprovements().Select(a => a.Id).ToList();
			Assert.Contains("Bank/Version1", approved);
			// The override setting lives under the same key and must not be listed as an approval.
			Assert.DoesNotContain("AvvRequiredFromDateOverride", approved);

			avv.DeleteApproval();
			Assert.Equal(ApprovalStates.NotApproved, avv.GetApprovalState2());
		}

		[Fact]
		public void ShowCurrentAvvContractTriesTheContractUrl()
		{
			// Mono's Process.Start can't open a URL, so the code's own warning names the URL it tried.
			string shown = null;
			// ShowCurrentAvvContract blocks in a modal box. A UI timer ticks inside that box's
			// message loop, finds the box by its title, reads its text from the non-public
			// msgbox_text field and closes it so the call returns.
			var timer = new Timer { Interval = 100 };
			timer.Tick += (s, e) =>
			{
				var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Text == "AVV-Vertrag");
				if (box == null)
					return;
				timer.Stop();
				shown = box.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.GetValue(box) as string;
				box.Close();
			};
			timer.Start();

			Approvement("v1.html").ShowCurrentAvvContract();

			Assert.Contains("'" + Server + "/vertrag.pdf'", shown);
		}

		[Fact]
		public void ApprovalOfAnOlderVersionCountsOnlyInTheExtendedState()
		{
			Approvement("v1.html").SetApproval();

			var oneBack = Approvement("v2.html");
			var twoBack = Approvement("v3.html");

			// v2 and v3 are one and two versions above the approved v1. Only GetApprovalState2
			// tells these apart; GetApprovalState reports NotApproved, and CheckApproval already
			// fails one version back.
			Assert.Equal(ApprovalStates.ApprovedOneVersionBack, oneBack.GetApprovalState2());
			Assert.Equal(ApprovalStates.ApprovedMultipleVersionsBack, twoBack.GetApprovalState2());
			Assert.Equal(ApprovalStates.NotApproved, twoBack.GetApprovalState());
			Assert.False(oneBack.CheckApproval());
		}

		[Fact]
		public void ContractRequiredOnlyInTheFutureIsNotRequiredYet()
		{
			var avv = Approvement("future.html");

			Assert.Equal(ApprovalStates.NotRequiredYet, avv.GetApprovalState2());
			Assert.True(avv.CheckApproval());
		}

		/// <summary>
		/// Cases: .html becomes _UI2.html on https; a URL already in that form stays as it is; .htm
		/// is rewritten too and a "from&gt;to" override swaps the prefix; an override holding {0}
		/// receives the whole rewritten URL.
		/// </summary>
		[Theory]
		[InlineData("http://portal.example/avv.html", null, "https://portal.example/avv_UI2.html")]
		[InlineData("https://portal.example/avv_UI2.html", null, "https://portal.example/avv_UI2.html")]
		[InlineData("http://portal.example/avv.htm", "https://portal.example/>https://stage.example/", "https://stage.example/avv_UI2.html")]
		[InlineData("http://portal.example/avv.html", "https://proxy.example/?u={0}", "https://proxy.example/?u=https://portal.example/avv_UI2.html")]
		public void PushUrlRewritesTheServiceUrl(string url, string urlOverride, string expected)
		{
			registry.Set(Registry.CurrentUser, AvvKey, "UrlOverride", urlOverride);
			var avv = new AVVApprovement { DataPath = dataPath };

			avv.PushUrl(url);

			Assert.Equal(expected, avv.Uri.ToString());
		}
	}
}
