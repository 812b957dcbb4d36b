using System;

// ホスト側: Unity がゲームを起動する手順をここで行う (起動の issue で完成させる).
public static class Program
{
	public static void Main(string[] args)
	{
		Console.WriteLine("host");
	}
}
