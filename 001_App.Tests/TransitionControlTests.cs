using System.Drawing;
using App.Media;
using Xunit;

namespace App.Tests
{
	public class TransitionControlTests
	{
		[Theory]
		[InlineData(EffectKind.MoveLeftToRight)]
		[InlineData(EffectKind.CircleReveal)]
		[InlineData(EffectKind.CrossFade)]
		[InlineData(EffectKind.ClockWiseScan)]
		public void CreateFramesGoesFromTheFirstPictureToTheSecond(EffectKind effect)
		{
			Bitmap first = TestHelpers.Solid(Color.Red, 40, 30);
			Bitmap second = TestHelpers.Solid(Color.Blue, 40, 30);
			TransitionControl control = new TransitionControl();
			control.AnimatedImage = second;
			control.FadeImage = first;

			Image[] frames = control.CreateFrames(8, effect, first, second);

			Assert.Equal(9, frames.Length);
			Assert.Equal(Color.Red.ToArgb(), ((Bitmap)frames[0]).GetPixel(20, 15).ToArgb());
			Assert.Equal(Color.Blue.ToArgb(), ((Bitmap)frames[8]).GetPixel(20, 15).ToArgb());
		}
	}
}
