// GS2 SDK (Game Server Services) の Gs2.Client, Profile, GameSession の代役. サーバーは Gs2Server (同じプロセス内).
namespace Gs2
{
	// 同じプロセス内のサーバーはクライアントを確かめない
	public class Profile
	{
		public Profile ClientId(string clientId) { return this; }
		public Profile ClientSecret(string clientSecret) { return this; }
	}

	public class Client
	{
		public Client(Profile profile)
		{
			Account = new global::Gs2.Account.Client();
			Auth = new global::Gs2.Auth.Client();
			Money = new global::Gs2.Money.Client();
		}

		public global::Gs2.Account.Client Account { get; private set; }
		public global::Gs2.Auth.Client Auth { get; private set; }
		public global::Gs2.Money.Client Money { get; private set; }
	}

	// ログインで得るセッション. accessToken はユーザーを, gs2Token はワンタイムトークンの認証情報を表す
	public class GameSession
	{
		public string accessToken;
		public string gs2Token;
	}
}
