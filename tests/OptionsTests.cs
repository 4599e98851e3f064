using UnityEngine;
using Xunit;

public class OptionsTests : GameTest
{
	[Fact]
	public void savedOptionsComeBackFromAFreshLoad()
	{
		Options.SfxMuted = true;
		Options.SfxVolume = 0.25f;
		Options.SkipIntro = true;
		Options.saveOptionsFile();
		System.Type fresh = freshOptions();
		Assert.True((bool)fresh.GetProperty("SfxMuted").GetValue(null));
		Assert.Equal(0.25f, (float)fresh.GetProperty("SfxVolume").GetValue(null));
		Assert.True((bool)fresh.GetProperty("SkipIntro").GetValue(null));
	}
}
