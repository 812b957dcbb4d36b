/// <summary>
/// Maps the up-count choice to levels per tap: Ten gives 10, Hundred 100, any other value 1.
/// </summary>
public static class UpCountTypeExtensions
{
	/// <summary>
	/// 1回のタップで上げるレベル数
	/// </summary>
	public static int ToUpCount(this UpCountType upCountType)
	{
		switch (upCountType)
		{
			case UpCountType.Ten:
				return 10;
			case UpCountType.Hundred:
				return 100;
			default:
				return 1;
		}
	}
}
