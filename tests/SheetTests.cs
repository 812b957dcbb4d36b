using System.Collections;
using Xunit;

public class SheetTests
{
	[Fact]
	public void EveryBaseSheetLoadsIntoItsClass()
	{
		UnityEngine.Host.Reset();
		var manager = SpreadsheetDataManager.Instance;
		foreach (var sheet in Const.BaseSheetNameList)
		{
			var type = typeof(SpreadsheetDataManager).Assembly.GetType(sheet.className);
			var list = (IList)typeof(SpreadsheetDataManager).GetMethod("GetBaseDataList").MakeGenericMethod(type).Invoke(manager, new object[] { sheet.name });
			Assert.True(list.Count > 0, sheet.name);
			Assert.IsType(type, list[0]);
		}
	}
}
