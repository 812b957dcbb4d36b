using UnityEngine;
using Xunit;

public class LanguageTests
{
	public LanguageTests()
	{
		TestGame.NewRun();
	}

	[Fact]
	public void SavedLanguageGivesItsTexts()
	{
		DataManager.Save(Const.LanguageDataTypeTag, (int)LanguageDataType.EN);
		var manager = LanguageManager.Instance;
		manager.UpdateLang();
		Assert.Equal("Close", manager.GetWordUI(6002));
		Assert.Equal("Aldafen", manager.getWord(2));
		Assert.Equal("1h2m", manager.ToLocalizedTimeString(3725f, true, true, true, true, false));

		DataManager.Save(Const.LanguageDataTypeTag, (int)LanguageDataType.JP);
		manager.UpdateLang();
		Assert.Equal("閉じる", manager.GetWordUI(6002));
		Assert.Equal("English", manager.ToLanguageName(LanguageDataType.EN));
	}

	[Fact]
	public void WithoutSavedLanguageTheDevicesIsUsed()
	{
		var manager = LanguageManager.Instance;
		manager.UpdateLang();
		var expected = Application.systemLanguage == SystemLanguage.Japanese ? LanguageDataType.JP : LanguageDataType.EN;
		Assert.Equal(expected, manager.GetDeviceLanguageDataType());
		Assert.Equal(expected == LanguageDataType.JP ? "閉じる" : "Close", manager.GetWordUI(6002));
	}
}
