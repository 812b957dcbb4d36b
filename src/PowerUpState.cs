/// <summary>
/// Add は値を積み上げ, Overwrite は発生元ごとの値を置き換える
/// </summary>
public enum PowerUpState
{
	Add,
	Overwrite,
}
