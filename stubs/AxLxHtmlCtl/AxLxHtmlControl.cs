// Stand-in for AxLxHtmlCtl, the ActiveX wrapper of the host program's HTML control (an ActiveX control
// that exists only with the host on Windows; Mono's AxHost cannot be shown). A plain control with the
// members its callers use: it loads HTMLFile (http, https or file URL) or HTMLString, shows the page's
// text with its links, follows a clicked link, and raises the navigation events on the UI thread after
// the load, as the ActiveX control does: BeforeNavigate2 (cancelable), NavigateError on a failed load,
// NavigateComplete2 and DocumentComplete.
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace AxLxHtmlCtl
{
	public class DLxHtmlControlEvents_OnBeforeNavigate2Event
	{
		public object uRL;
		public bool cancel;
		public DLxHtmlControlEvents_OnBeforeNavigate2Event(object uRL, bool cancel) { this.uRL = uRL; this.cancel = cancel; }
	}

	public class DLxHtmlControlEvents_OnNavigateComplete2Event
	{
		public object uRL;
		public DLxHtmlControlEvents_OnNavigateComplete2Event(object uRL) { this.uRL = uRL; }
	}

	public class DLxHtmlControlEvents_OnDocumentCompleteEvent
	{
		public object uRL;
		public DLxHtmlControlEvents_OnDocumentCompleteEvent(object uRL) { this.uRL = uRL; }
	}

	public class DLxHtmlControlEvents_OnNavigateErrorEvent { }

	public delegate void DLxHtmlControlEvents_OnBeforeNavigate2EventHandler(object sender, DLxHtmlControlEvents_OnBeforeNavigate2Event e);
	public delegate void DLxHtmlControlEvents_OnNavigateComplete2EventHandler(object sender, DLxHtmlControlEvents_OnNavigateComplete2Event e);
	public delegate void DLxHtmlControlEvents_OnDocumentCompleteEventHandler(object sender, DLxHtmlControlEvents_OnDocumentCompleteEvent e);
	public delegate void DLxHtmlControlEvents_OnNavigateErrorEventHandler(object sender, DLxHtmlControlEvents_OnNavigateErrorEvent e);

	public class AxLxHtmlControl : Control, ISupportInitialize
	{
		private LinkLabel _view;
		private string _htmlFile;
		private string _htmlString;
		private bool _showString;
		private string _address = "about:blank";
		private int _navigation;

		public AxLxHtmlControl()
		{
			// The page has its own colours, whatever the control sits on.
			BackColor = Color.White;
			ForeColor = SystemColors.ControlText;
			Padding = new Padding(LxHtmlDocument.Margin);
			ShowDocument(new LxHtmlDocument(this, ""));
		}

		public event DLxHtmlControlEvents_OnBeforeNavigate2EventHandler OnBeforeNavigate2;
		public event DLxHtmlControlEvents_OnNavigateComplete2EventHandler OnNavigateComplete2;
		public event DLxHtmlControlEvents_OnDocumentCompleteEventHandler OnDocumentComplete;
		public event DLxHtmlControlEvents_OnNavigateErrorEventHandler OnNavigateError;

		public bool EnableContextMenu { get; set; }

		/// <summary>No scripts run here, so there are no script errors to suppress.</summary>
		public bool SuppressScriptErrors { get; set; }

		public AxHost.State OcxState { get; set; }

		/// <summary>The document shown, as loaded by the last completed navigation.</summary>
		public object HtmlDocument { get; private set; }

		public string HTMLFile
		{
			get { return _htmlFile; }
			set { _htmlFile = value; _showString = false; }
		}

		public string HTMLString
		{
			get { return _htmlString; }
			set { _htmlString = value; _showString = true; }
		}

		/// <summary>Shows whichever of HTMLFile and HTMLString was set last; an HTML string is shown as about:blank.</summary>
		public void ShowContent()
		{
			if (_showString)
			{
				Navigate("about:blank", HTMLString ?? "");
			}
			else
			{
				Navigate(HTMLFile, null);
			}
		}

		private void Navigate(string url, string html)
		{
			var before = new DLxHtmlControlEvents_OnBeforeNavigate2Event(url, false);
			OnBeforeNavigate2?.Invoke(this, before);
			if (before.cancel)
			{
				return;
			}

			int navigation = ++_navigation;
			if (!IsHandleCreated)
			{
				CreateHandle();
			}
			Task.Run(() => html ?? Load(url)).ContinueWith(load =>
			{
				if (!IsDisposed)
				{
					BeginInvoke((Action)(() => Complete(navigation, url, load)));
				}
			});
		}

		private static string Load(string url)
		{
			var uri = new Uri(url);
			if (uri.IsFile)
			{
				return File.ReadAllText(uri.LocalPath);
			}
			using (var client = new WebClient { Encoding = Encoding.UTF8 })
			{
				return client.DownloadString(uri);
			}
		}

		private void Complete(int navigation, string url, Task<string> load)
		{
			// A later navigation or disposing the control drops this one.
			if (navigation != _navigation || IsDisposed)
			{
				return;
			}

			string html;
			if (load.IsFaulted)
			{
				OnNavigateError?.Invoke(this, new DLxHtmlControlEvents_OnNavigateErrorEvent());
				html = WebUtility.HtmlEncode(load.Exception.GetBaseException().Message);
			}
			else
			{
				html = load.Result;
			}

			_address = url;
			ShowDocument(new LxHtmlDocument(this, html));

			OnNavigateComplete2?.Invoke(this, new DLxHtmlControlEvents_OnNavigateComplete2Event(url));
			if (navigation == _navigation && !IsDisposed)
			{
				OnDocumentComplete?.Invoke(this, new DLxHtmlControlEvents_OnDocumentCompleteEvent(url));
			}
		}

		/// <summary>Each page gets a new label: Mono's LinkLabel fails on losing focus after its links were replaced.</summary>
		private void ShowDocument(LxHtmlDocument document)
		{
			HtmlDocument = document;
			var view = new LinkLabel { Dock = DockStyle.Fill, AutoSize = false, Text = document.Text };
			view.Links.Clear();
			foreach (var link in document.Links)
			{
				view.Links.Add(link.Item1, link.Item2, link.Item3);
			}
			view.LinkClicked += (sender, e) => Navigate(new Uri(new Uri(_address), (string)e.Link.LinkData).AbsoluteUri, null);
			Controls.Add(view);
			_view?.Dispose();
			_view = view;
		}

		public void BeginInit() { }

		public void EndInit() { }
	}
}
