/*
 * Checks that DefinedVars gives two bytes per character for "AB", reads them back, and rejects
 * three bytes.
 */
using System;
using Xunit;

public class DefinedVarsTests
{
	[Fact]
	public void BytesRoundTripAsUtf16()
	{
		byte[] bytes = DefinedVars.GetBytes("AB");
		Assert.Equal(4, bytes.Length);
		Assert.Equal("AB", DefinedVars.GetString(bytes));
		Assert.ThrowsAny<ArgumentException>(() => DefinedVars.GetString(new byte[3]));
	}
}
