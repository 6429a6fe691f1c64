/*
 * Defines the numeric keys used to request themed colors, fonts and measures, and the support
 * types that run registered cleanup handlers when the application domain unloads or the process
 * exits. The three enums are grouped by screen area in blocks of thousands, and ManagedUISettings
 * passes their numbers straight to the native settings lookup. ModuleUninitializer is one
 * process-wide stack of handlers guarded by a single lock. AddHandler pushes onto it under that
 * lock, and SingletonDomainUnload walks it under the same lock when either event fires. The two
 * exception types report a failure to load a module, and the second also carries a later exception
 * raised while handling the first.
 */
namespace Tallatix.UI {
using System;
using System.Runtime.CompilerServices;
using System.Diagnostics.CodeAnalysis;
using System.Security;
using System.Runtime.Versioning;

/// <summary>
/// Each member's number, not its name, is what the native side sees, because
/// ManagedUISettings.GetColor casts it directly to eLxColor. Renumbering a member therefore changes
/// which stored color is read. The blocks follow the screen area, for example 1000s for the navbar,
/// 3000s for navigation, 7000s for views and 8000s for sheets.
/// </summary>
public enum LxColor {
  NavbarBackground = 1001,
  NavbarBackgroundGradient = 1002,
  NavbarBackgroundTabulator = 1003,
  NavbarTextTabulator = 1004,
  NavbarTextProgname = 1005,
  NavbarTextContext = 1006,
  ViewBackground = 7001,
  ViewDialogBackground = 7002,
  ViewStaticBackground = 7003,
  ViewSeparatorLineDark = 7004,
  ViewSeparatorLineBright = 7005,
  ViewGripperDark = 7006,
  ViewGripperBright = 7007,
  ViewStartpageGradientTop = 7010,
  ViewStartpageGradientBottom = 7011,
  ViewStartpageTabSelected = 7012,
  ViewStartpageTabNotSelected = 7013,
  SheetRow = 8001,
  SheetAlternateRow = 8002,
  SheetGrid = 8003,
  SheetSum = 8004,
  SheetSelectedRow = 8005,
  RoundCornerBackground = 8006,
  RoundCornerBackgroundGradient = 8007,
  RoundCornerBorder = 8008,
  SheetHeader = 8009,
  SheetBorder = 8010,
  SheetRowText = 8011,
  SheetSelectedRowText = 8012,
  SheetHeaderText = 8013,
  SheetSelectedHeader = 8014,
  SheetInactiveRowText = 8015,
  TabText = 9001,
  TabSelectedText = 9002,
  TabPanelBackground = 9003,
  TabSeparatorLine = 9004,
  TabContent = 9005,
  TabSelectedBackground = 9006,
  TabSelectedBorder = 9007,
  TabMouseOverBorder = 9008,
  TabMouseOverText = 9009,
  TreeBorder = 10001,
  TreeSeparatorLine = 10002,
  TreeSelectedBackground = 10003,
  TreeSelectedText = 10004,
  TreeFocusedBackground = 10005,
  TreeFocusedText = 10006,
  HeaderText = 11001,
  HeaderDropDown = 11002,
  HeaderDropDownMouseOverText = 11003,
  HeaderText2009 = 11004,
  RegisterBackground = 12001,
  RegisterSelectedBackground = 12002,
  RegisterText = 12003,
  RegisterSeparator = 12004,
  RegisterTextMouseOver = 12005,
  DataNavBackground = 13001,
  DataNavText = 13002,
  DataNavDisabled = 13003,
  DataNavMouseOver = 13004,
  TAMWorkTimeColor = 14001,
  TAMCalendarColor = 14002,
  NavigationBackground = 3001,
  NavigationActiveProgramBackground = 3002,
  NavigationProgramBackground = 3003,
  NavigationActiveProgramText = 3004,
  NavigationMouseOverText = 3005,
  NavigationSelectedText = 3006,
  NavigationSelectedBackground = 3007,
  NavigationMouseOverBorder = 3008,
  NavigationItemBackground = 3009,
  NavigationItemText = 3010,
  NavigationDisabledItemText = 3011,
  NavigationBorder = 3012,
  NavigationProgramBorder = 3013,
  NavigationZentrale = 3014,
  NavigationMandantenverwaltung = 3015,
  NavigationBuchhalter = 3016,
  NavigationWaWi = 3017,
  NavigationAnlagenverwaltung = 3018,
  NavigationLohnGehalt = 3019,
  NavigationReisekosten = 3020,
  NavigationFehlzeiten = 3021,
  NavigationSteuer = 3022,
  NavigationCockpit = 3023,
  NavigationLohnauskunft = 3024,
  NavigationKassenbuch = 3025,
  NavigationMouseOverCompanySelect = 3026
}

/// <summary>
/// ViewTitle has the same value, 7002, as ViewNormalLabel, so the two members compare equal and
/// GetFont returns the same font for both. A switch statement cannot list them as separate cases.
/// </summary>
public enum LxFont {
  NavbarProgname = 1001,
  NavbarContext = 1002,
  NavbarContextDetail = 1003,
  NavbarTabulatorLabel = 1004,
  NavbarTabulatorValue = 1005,
  ViewBoldLabel = 7001,
  ViewNormalLabel = 7002,
  ViewTitle = 7002,
  SheetNormal = 8001,
  SheetBold = 8002,
  Tab = 9001,
  TabSelected = 9002,
  Tree = 10001,
  HeaderText = 11001,
  RegisterText = 12001,
  DataNavText = 13001,
  Navigation = 3001,
  NavigationActive = 3002
}

/// <summary>
/// GetMeasure casts these values to eLxMeasure and returns the native integer as it comes back; no
/// unit conversion or scaling is applied on the managed side.
/// </summary>
public enum LxMeasure {
  NavbarHeight = 1001,
  NavbarMarginLeft = 1002,
  NavbarTabulatorHeight = 1003,
  ViewMarginLeft = 7001,
  ViewMarginRight = 7002,
  ViewMarginTop = 7003,
  ViewMarginBottom = 7004,
  ViewTitleHeight = 7005,
  ViewFilterHeight = 7006,
  ViewFilterPaddingBottom = 7007,
  ViewDialogMarginLeft = 7008,
  ViewDialogMarginRight = 7009,
  ViewDialogMarginTop = 7010,
  ViewDialogMarginBottom = 7011,
  ViewSeparatorHeight = 7012,
  ViewControlSpacingX = 7013,
  ViewControlSpacingY = 7014,
  ViewGroupSpacingY = 7015,
  ViewLabelControlSpacingY = 7016,
  ViewDialogWidthMin = 7017,
  DialogStaticTextSpacingY = 7018,
  ViewGripperWidth = 7019,
  ViewGripperHeight = 7020,
  SheetHeaderRowHeight = 8001,
  SheetRowHeight = 8002,
  SheetSumRowHeight = 8003,
  SheetMinHeight = 8004,
  SheetRoundCornerRadius = 8005,
  TabMarginLeft = 9001,
  TabPaddingLeft = 9002,
  TabPaddingRight = 9003,
  TabHeight = 9004,
  TabSeparatorHeight = 9005,
  HeaderHeight = 11001,
  HeaderDialogMarginTop = 11002,
  RegisterHeight = 12001,
  RegisterSpacing = 12002,
  RegisterSpacingDetailed = 12003,
  DataNavHeight = 13001,
  DataNavSpacing = 13002,
  DataNavStepWidth = 13003,
  DataNavRadius = 13004,
  NavigationGroupHeight = 3001,
  NavigationItemHeight = 3002,
  NavigationTriangleOffset = 3003,
  NavigationTextOffset = 3004
}

}; // Tallatix.UI

namespace UnmanagedHelpers
{
    using System;
    using System.Security;
    using System.Threading;
    using System.Runtime.ConstrainedExecution;

    [Serializable]
    class ModuleLoadException : Exception
    {
        public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

        /// <summary>
        /// Serialization constructor, which the runtime calls to rebuild the exception from
        /// SerializationInfo, so it has to keep this signature.
        /// </summary>
        protected ModuleLoadException(System.Runtime.Serialization.SerializationInfo info,System.Runtime.Serialization.StreamingContext context)
            : base(info,context)
        {
        }

        public ModuleLoadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public ModuleLoadException(string message)
            : base(message)
        {
        }
    }

    [Serializable]
    class ModuleLoadExceptionHandlerException : ModuleLoadException
    {
        /// <summary>
        /// ToString fills the placeholders as follows: {0} is the exception type, {1} the message,
        /// {2} the inner (primary) exception text and {3} the nested exception text.
        /// </summary>
        private const string formatString =
            "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";
        private Exception nestedException_;

        protected ModuleLoadExceptionHandlerException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
           : base(info, context)
        {
            // Reads the value back under the same key that GetObjectData writes. If the two key
            // strings differ, GetValue throws during deserialization.
            nestedException_ = (Exception)info.GetValue("NestedException", typeof(Exception));
        }

        public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException)
            : base(message, innerException)
        {
            NestedException = nestedException;
        }

        public Exception NestedException
        {
            get { return nestedException_; }
            set { nestedException_ = value; }
        }

        public override string ToString()
        {
            // A missing inner or nested exception becomes an empty string, so the output keeps its
            // start and end markers even when that part is absent.
            string innerExceptionString = InnerException != null ? InnerException.ToString() : string.Empty;
            string nestedExceptionString = NestedException != null ? NestedException.ToString() : string.Empty;
            return string.Format(formatString, 
                new object[] {
					this.GetType(), (Message != null ? Message : string.Empty),
					innerExceptionString != null ? innerExceptionString : string.Empty,
					nestedExceptionString != null ? nestedExceptionString : string.Empty});
		}
		[SecurityCritical]
		public override void GetObjectData(
			System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context)
		{
			base.GetObjectData(info, context);
			// Adds the nested exception after the base data so it survives serialization; the
			// protected constructor reads it back.
			info.AddValue("NestedException", NestedException, typeof(Exception));
		}
	}
	/// <summary>
	/// Derives from the non-generic Stack, so handlers are stored as object and enumerated last-in
	/// first-out. The handler added most recently runs first at unload.
	/// </summary>
	class ModuleUninitializer : System.Collections.Stack
	{
		/// <summary>
		/// One lock is shared by AddHandler and SingletonDomainUnload, so a handler cannot be
		/// pushed while the stack is being walked.
		/// </summary>
		private static object @lock;
		internal static ModuleUninitializer _ModuleUninitializer;

		[SecuritySafeCritical]
		internal void AddHandler(EventHandler handler)
		{
			bool lockTaken = false;
			System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
			try {
				System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
				// This overload of Enter sets lockTaken only once the lock is actually held, so
				// the finally block calls Exit only when the lock was acquired.
				Monitor.Enter(@lock, ref lockTaken);
				// Prepares the handler for use inside a constrained execution region before it is
				// stored, so it is ready to run during unload.
				System.Runtime.CompilerServices.RuntimeHelpers.PrepareDelegate(handler);
				this.Push(handler);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(@lock);
				}
			}
        }

		[SecurityCritical]
		static ModuleUninitializer()
		{
			// The lock is created before the instance, so it already exists by the time any code
			// can reach _ModuleUninitializer and call AddHandler.
			@lock = new object();
			_ModuleUninitializer = new ModuleUninitializer();
		}

		[SecuritySafeCritical]
		private ModuleUninitializer()
		{
			// The same delegate is subscribed to both DomainUnload and ProcessExit. Because
			// nothing is ever popped from the stack, every handler runs once per event if both
			// events are raised.
			EventHandler item = new EventHandler(SingletonDomainUnload);
			System.AppDomain.CurrentDomain.DomainUnload += item;
			System.AppDomain.CurrentDomain.ProcessExit += item;
		}

		[SecurityCritical]
		[PrePrepareMethod]
		private void SingletonDomainUnload(object source, EventArgs arguments)
		{
			bool lockTaken = false;
			System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
			try {
				System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
				Monitor.Enter(@lock, ref lockTaken);
				System.Collections.IEnumerator enumerator = this.GetEnumerator();
				try
				{
					// Each handler receives the sender and arguments of the triggering event. An
					// exception from one handler ends the loop, but both finally blocks still
					// clean up the enumerator and release the lock.
					while (enumerator.MoveNext()) {
						((EventHandler)enumerator.Current).Invoke(source, arguments);
					}
				}
				finally
				{
					// Disposes the enumerator only when it implements IDisposable.
					IDisposable disposable = (enumerator as IDisposable);
					if (disposable != null)
					{
					    disposable.Dispose();
					}
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(@lock);
				}
			}
		}
	}
}
