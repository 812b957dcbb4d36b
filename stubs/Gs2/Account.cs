// GS2 SDK の Gs2.Account (アカウント作成と認証) と Gs2.Auth (ログイン) の代役.
using System;
using System.Collections;
using Gs2.Core.Exception;
using Gs2.Core.Model;
using UnityEngine.Events;

namespace Gs2.Account
{
	public class AccountCreateResult
	{
		public string UserId;
		public string Password;
	}

	public class Client
	{
		// 匿名アカウントを作る. ユーザーIDとパスワードはサーバーが決める
		public IEnumerator Create(UnityAction<AsyncResult<AccountCreateResult>> callback, string gameName)
		{
			return Gs2Server.Call(null, callback, data =>
			{
				var account = new AccountCreateResult { UserId = Guid.NewGuid().ToString("N"), Password = Guid.NewGuid().ToString("N") };
				data.passwords[gameName + "/" + account.UserId] = account.Password;
				return account;
			});
		}

		// パスワードを確かめ, ログインに使う認証トークンを返す
		public IEnumerator Authentication(UnityAction<AsyncResult<string>> callback, string gameName, string keyName, string userId, string password)
		{
			return Gs2Server.Call(null, callback, data =>
			{
				string stored;
				if (!data.passwords.TryGetValue(gameName + "/" + userId, out stored))
				{
					throw new NotFoundException("account not found");
				}
				if (stored != password)
				{
					throw new Gs2Exception("Unauthorized: wrong password");
				}
				var token = Guid.NewGuid().ToString("N");
				data.authTokens[token] = keyName + "/" + userId;
				return token;
			});
		}
	}
}

namespace Gs2.Auth
{
	public class Client
	{
		public IEnumerator Login(UnityAction<AsyncResult<GameSession>> callback, string userId, string keyName, string authenticationToken)
		{
			return Gs2Server.Call(null, callback, data =>
			{
				string owner;
				if (authenticationToken == null || !data.authTokens.TryGetValue(authenticationToken, out owner) || owner != keyName + "/" + userId)
				{
					throw new Gs2Exception("Unauthorized: invalid authentication token");
				}
				// The tokens made here never expire, whereas GS2 access tokens carry an expiry
				// time.
				var session = new GameSession { accessToken = Guid.NewGuid().ToString("N"), gs2Token = Guid.NewGuid().ToString("N") };
				data.accessTokens[session.accessToken] = userId;
				data.gs2Tokens.Add(session.gs2Token);
				return session;
			});
		}
	}
}
