/*
 * Checks that Control.Animate rejects a negative time with an error naming AnimationTime and runs
 * with zero.
 */
using System;
using System.Windows.Forms;
using Lannetra.Components.AnimateControl;
using Xunit;

namespace Lannetra.Tests
{
	public class AnimateControlTests
	{
		[Fact]
		public void AnimateRefusesANegativeTimeAndTakesZero()
		{
			using (var control = new Control())
			{
				var e = Assert.Throws<ArgumentOutOfRangeException>(() => control.Animate(-1, AnimateControl.AnimationType.FadeIn));
				Assert.Equal("AnimationTime", e.ParamName);
				control.Animate(0, AnimateControl.AnimationType.FadeIn);
			}
		}
	}
}
