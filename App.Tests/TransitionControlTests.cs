/*
 * Checks that CreateFrames, for four effect kinds, returns one more image than the count asked
 * for, running from the first picture to the second. It also paints the control with DrawToBitmap
 * to check that the fill sits inside a border darkened from BorderColor. With transparency on, the
 * fill is blended with white.
 */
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

			// Asking for 8 frames gives 9, and the centre pixel (20, 15) is checked in frames 0
			// and 8.
			Assert.Equal(9, frames.Length);
			Assert.Equal(Color.Red.ToArgb(), ((Bitmap)frames[0]).GetPixel(20, 15).ToArgb());
			Assert.Equal(Color.Blue.ToArgb(), ((Bitmap)frames[8]).GetPixel(20, 15).ToArgb());
		}

		[Theory]
		[InlineData(false, 1.0, 0, 128, 0)]
		[InlineData(true, 0.5, 127, 191, 127)]
		public void PaintsTheFillInsideADarkenedBorder(bool transparent, double opacity, int red, int green, int blue)
		{
			TransitionControl control = new TransitionControl();
			control.Size = new Size(20, 20);
			control.BackColor = Color.White;
			control.FillColor = Color.FromArgb(0, 128, 0);
			control.BorderColor = Color.FromArgb(200, 100, 50);
			control.EnableTransparency = transparent;
			control.Opacity = opacity;
			Bitmap bitmap = new Bitmap(20, 20);

			control.DrawToBitmap(bitmap, new Rectangle(0, 0, 20, 20));

			Color fill = bitmap.GetPixel(10, 10);
			Assert.InRange(fill.R, red - 2, red + 2);
			Assert.InRange(fill.G, green - 2, green + 2);
			Assert.InRange(fill.B, blue - 2, blue + 2);
			if (!transparent)
			{
				// The border colour darkened by 40%: (200, 100, 50) becomes (120, 60, 30).
				foreach (Point edge in new[] { new Point(0, 10), new Point(19, 10), new Point(10, 0), new Point(10, 19) })
				{
					Assert.Equal(Color.FromArgb(120, 60, 30).ToArgb(), bitmap.GetPixel(edge.X, edge.Y).ToArgb());
				}
			}
		}
	}
}
