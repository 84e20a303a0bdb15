using Vellara.MarkBlockServices;
using Xunit;

namespace Vellara.Tests.Services
{
	public class MarkTypeTests
	{
		// The palette previews every mark type it offers through MarkBlock.GetText, and the mark blocks write their
		// text with it: the plain bar (Classic, the Classic mode's fixed preview) with the diameter sign and "/", HA and
		// DX (the HA/DX mode's list) by name with " e=".
		[Theory]
		[InlineData(MarkType.Classic, "2x3 %%c12/150")]
		[InlineData(MarkType.HA, "2x3 HA12 e=150")]
		[InlineData(MarkType.DX, "2x3 DX12 e=150")]
		public void EachMarkTypeThePaletteOffersHasItsMarkText(MarkType markType, string text)
		{
			Assert.Equal(text, MarkBlock.GetText(markType, 2, 3, 12, 150));
		}
	}
}
