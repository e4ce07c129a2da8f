/*
 * Shows RangeDialog with both boxes filled by WhenDialogOpens. OK must hand back the typed values
 * held to the constructor's bounds, while Cancel leaves both values at 0.
 */
using System.Windows.Forms;
using App.Dialogs;
using Xunit;

namespace App.Tests
{
	public class RangeDialogTests
	{
		[Theory]
		[InlineData(3, 7, 3, 7)]
		[InlineData(99, -5, 10, 0)]
		public void OkHandsBackTheTypedValuesHeldToTheBounds(int first, int second, int expectedFirst, int expectedSecond)
		{
			RangeDialog dialog = new RangeDialog(0, 10);
			TestHelpers.WhenDialogOpens(first, second, true);

			Assert.Equal(DialogResult.OK, dialog.ShowDialog());
			Assert.Equal(expectedFirst, dialog.FirstValue);
			Assert.Equal(expectedSecond, dialog.SecondValue);
		}

		[Fact]
		public void CancelHandsBackNothing()
		{
			RangeDialog dialog = new RangeDialog(4, 10);
			TestHelpers.WhenDialogOpens(5, 6, false);

			Assert.Equal(DialogResult.Cancel, dialog.ShowDialog());
			// The result is 0 even though the dialog's lower bound is 4.
			Assert.Equal(0, dialog.FirstValue);
			Assert.Equal(0, dialog.SecondValue);
		}
	}
}
