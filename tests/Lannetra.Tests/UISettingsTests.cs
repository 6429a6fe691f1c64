/*
 * Tests read colours and fonts through ManagedUISettings from current-user registry values that
 * RegistryValues sets for the duration of a using block; a null value stands for an absent entry.
 */
using System.Drawing;
using Microsoft.Win32;
using Tallatix.UI;
using Xunit;

namespace Lannetra.Tests
{
	public class UISettingsTests
	{
		private const string Key = @"Software\Tallatix\UI\";

		[Fact]
		public void UISettingsAnswerTheValuesSetAndNothingElse()
		{
			using (new RegistryValues()
				.Set(Registry.CurrentUser, Key + "Color", "8001", 0x00336699)
				.Set(Registry.CurrentUser, Key + "Font", "8001", null))
			{
				var settings = new ManagedUISettings();

				// 0x00336699 splits into red 0x99, green 0x66 and blue 0x33.
				Assert.Equal(Color.FromArgb(0x99, 0x66, 0x33), settings.GetColor(LxColor.SheetRow));   // COLORREF 0x00BBGGRR
				Assert.Null(settings.GetFont(LxFont.SheetNormal));
			}
		}

		[Fact]
		public void ColorWithDefaultGivesTheSetColourElseTheDefaultOpaque()
		{
			using (new RegistryValues()
				.Set(Registry.CurrentUser, Key + "Color", "8001", 0x00010203)
				.Set(Registry.CurrentUser, Key + "Color", "8002", null))
			{
				var settings = new ManagedUISettings();
				var halfTransparent = Color.FromArgb(128, 16, 32, 48);

				Assert.Equal(Color.FromArgb(3, 2, 1), settings.GetColor(LxColor.SheetRow, halfTransparent));
				// Value 8002 is absent, so the default's RGB 16, 32, 48 comes back with full alpha
				// and its alpha of 128 is dropped.
				Assert.Equal(Color.FromArgb(16, 32, 48), settings.GetColor(LxColor.SheetAlternateRow, halfTransparent));
			}
		}
	}
}
