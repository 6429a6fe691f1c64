/*
 * Tests call the help layer through its factories and HelpCaller and check two results, the URLs
 * handed to the open action and the telemetry records. The configuration is static, so the
 * constructor sets it again before every test. The URLs are captured in a list, so the checks need
 * no browser. Expected pages are built from BaseUrl plus each page's path within the help folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lannetra.Common.WebHelp;
using Xunit;
using TelemetryClient = Lannetra.Components.Telemetry.Telemetry;

namespace Lannetra.Tests
{
	/// <summary>
	/// Help calls against the help folder WebHelp/ (beside the tests) served as a local file server.
	/// The registry stays out (unit test mode); the product numbers come from ProductInfoParameters, the
	/// smart link's from App.config (context help manager).
	/// </summary>
	public class WebHelpTests
	{
		/// <summary>
		/// A file URI of the folder with no trailing slash, so expected page paths start with "/".
		/// </summary>
		private static readonly string BaseUrl = new Uri(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WebHelp")).AbsoluteUri;
		private readonly List<string> _opened = new List<string>();

		public WebHelpTests()
		{
			StaticConfiguration.IsRunningInUnitTest = true;
			StaticConfiguration.HelpSourceMode = StaticConfiguration.HelpSourceModes.LocalFileServer;
			StaticConfiguration.LocalFileServerUrl = BaseUrl;
			// Zero time between calls keeps repeated calls with the same arguments in consecutive
			// tests from being skipped.
			StaticConfiguration.RepetitiveCallIgnoreTime = TimeSpan.Zero;
			ProductInfoParameters.ProductMatNoOverride = "04711";
			ProductInfoParameters.AppMatNoOverride = "00815";
			// The list's Add method receives each URL in place of opening a browser.
			HelpCaller.Instance.ShowHelpWebPageAction = _opened.Add;
		}

		[Fact]
		public void ProductFactoryShowHelpOpensMappedPageAndRecordsCall()
		{
			var location = new ProductHelpCallerFactory().ShowHelp("/opt/prog/Prog_Main.chm", "100", false);

			Assert.Equal(ProductHelpCallerFactory.HelpTargetLocation.Web, location);
			Assert.Equal(new[] { BaseUrl + "/FolderA/start.htm" }, _opened);
			// The telemetry instance is shared and keeps earlier records, so the last record with
			// this name is taken; its field joins the lowercased chm name without folder, the
			// topic id and the outcome.
			var record = TelemetryClient.GetCurrentInstance().Records.Last(r => r.Name == "Global.WebHelp.Full");
			Assert.Equal("prog_main.chm_100_ok", record.Fields.Single().Name);
		}

		[Fact]
		public void ExtendTopicOpensTheTemplateWithTheSmartLinkOfTheHost()
		{
			// Map.h: IDH_ONLINE 103 Extend Online banking; HelpRedirectionsMap.V2.txt: $Extend Online = "https:\\hilfe.example\{0}.htm?{smartlink}"
			new ProductHelpCallerFactory().ShowHelp("Prog_Main.chm", "103", false);

			// product and application come from the two material-number overrides in the
			// constructor, and the template's backslashes come out as forward slashes.
			Assert.Equal(new[] { "https://hilfe.example/banking.htm?product=04711&version=25.0&application=00815&components=PS04720" }, _opened);
		}

		[Fact]
		public void BareChmNameTakesTheCallersFolderAsHelpPath()
		{
			HelpCaller.Instance.ShowHelp("Prog_Main.chm", "100", false, out _);

			// Calling with a bare chm name sets ApplicationHelpPath as a side effect.
			Assert.Equal(Path.GetDirectoryName(typeof(WebHelpTests).Assembly.Location), StaticConfiguration.ApplicationHelpPath);
		}

		[Fact]
		public void HtmlHelpEmulationOpensTopicAndContents()
		{
			new ProductHelpCallerFactory().HtmlHelpEmulation(IntPtr.Zero, "Prog_Main.chm", 15, 101);
			// The table-of-contents request returns 0 and opens Default.htm, after the topic page
			// opened by the first call.
			int local = new HelpCallerFactory().HtmlHelpEmulation(IntPtr.Zero, "Prog_Main.chm", (int)HelpCaller.FormsHelpNavigator.TableOfContents, 0);

			Assert.Equal(0, local);
			Assert.Equal(new[] { BaseUrl + "/FolderA/konten.htm", BaseUrl + "/FolderA/Default.htm" }, _opened);
		}

		[Fact]
		public void HelpCallerFactoryShowsPageNamedInChmPath()
		{
			var location = new HelpCallerFactory().ShowHelp("Prog_Main.chm::/html/konten.htm", "", false);

			Assert.Equal(HelpCaller.HelpTargetLocation.Web, location);
			Assert.Equal(new[] { BaseUrl + "/FolderA/konten.htm" }, _opened);
		}

		/// <summary>
		/// 0x65 is hex for 101, the same topic the emulation test opens as konten.htm.
		/// </summary>
		[Theory]
		[InlineData("Prog_Main.chm", "0x65", "/FolderA/konten.htm", HelpCaller.HelpTargetLocationType.Regular)]     // hex id
		[InlineData("Prog_Alt.chm", "200", "/FolderA/konten.htm", HelpCaller.HelpTargetLocationType.Regular)]      // redirected
		[InlineData("Tool_V2.chm", "1", "/ToolBasis/tool.htm", HelpCaller.HelpTargetLocationType.Regular)]          // exceptions map: tool_v2 -> tool, @Line -> Basis
		[InlineData("Prog_Main.chm", "102", "/FolderA/start.htm", HelpCaller.HelpTargetLocationType.Fallback)]     // symbol without page
		[InlineData("Tool_V2.chm", "5", null, HelpCaller.HelpTargetLocationType.LastResort)]                       // no fallbacks file
		public void MapperRules(string chm, string target, string page, HelpCaller.HelpTargetLocationType expectedType)
		{
			var location = HelpCaller.Instance.ShowHelp(chm, target, false, out var type);

			Assert.Equal(HelpCaller.HelpTargetLocation.Web, location);
			Assert.Equal(expectedType, type);
			// A null page stands for the last-resort URL, used when neither a page nor a fallback
			// exists.
			Assert.Equal(page == null ? StaticConfiguration.FallbackLastResortUrl : BaseUrl + page, _opened.Single());
		}

		[Fact]
		public void LocalChmModeLeavesHelpToCallerAndRecordsFail()
		{
			// In local chm mode no URL is opened, the call reports Local, and telemetry records
			// the call with the fail outcome.
			StaticConfiguration.HelpSourceMode = StaticConfiguration.HelpSourceModes.LocalChm;

			var location = new ProductHelpCallerFactory().ShowHelp("Prog_Main.chm", "100", false);

			Assert.Equal(ProductHelpCallerFactory.HelpTargetLocation.Local, location);
			Assert.Empty(_opened);
			Assert.Equal("prog_main.chm_100_fail", TelemetryClient.GetCurrentInstance().Records.Last().Fields.Single().Name);
		}
	}
}
