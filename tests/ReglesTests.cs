using Xunit;

public class ReglesTests
{
    [Fact]
    public void Compile() { Assert.True(true); }
}
