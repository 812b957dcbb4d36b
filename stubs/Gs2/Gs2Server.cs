// GS2 のサーバー (Game Server Services) の代役. アカウント, 認証, ウォレット, ギャザリング, 変数を
// データフォルダ (PlayerPrefs のファイルと同じ場所) の Gs2Server.json に置き, 同じプロセス内で処理する.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using Gs2.Core.Exception;
using Gs2.Core.Model;
using UnityEngine.Events;

namespace Gs2
{
	internal class Gs2Data
	{
		public Dictionary<string, string> passwords = new Dictionary<string, string>();	// ゲーム名/ユーザーID → パスワード
		public Dictionary<string, string> authTokens = new Dictionary<string, string>();	// 認証トークン → 鍵名/ユーザーID
		public Dictionary<string, string> accessTokens = new Dictionary<string, string>();	// アクセストークン → ユーザーID
		public List<string> gs2Tokens = new List<string>();
		public Dictionary<string, Money.Model.Wallet> wallets = new Dictionary<string, Money.Model.Wallet>();	// ユーザーID/通貨名/スロット
		public List<string> transactions = new List<string>();	// 通貨名/トランザクションID, 通貨名/使ったレシート
		public List<Matchmaking.GatheringData> gatherings = new List<Matchmaking.GatheringData>();
		public Dictionary<string, string> variables = new Dictionary<string, string>();	// ユーザーID/変数名 → 値

		public string User(string accessToken)
		{
			string userId;
			if (accessToken == null || !accessTokens.TryGetValue(accessToken, out userId))
			{
				throw new Gs2Exception("Unauthorized: invalid access token");
			}
			return userId;
		}
	}

	internal static class Gs2Server
	{
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
		static readonly object gate = new object();

		static string FilePath => Path.Combine(UnityEngine.Host.DataPath, "Gs2Server.json");

		// 1回の通信: 1フレーム待ってから work を行い, 結果かエラーを callback に渡す. エラーのときデータは書き戻さない
		internal static IEnumerator Call<T>(IGs2Credential credential, UnityAction<AsyncResult<T>> callback, Func<Gs2Data, T> work)
		{
			yield return null;
			T result = default(T);
			Gs2Exception error = null;
			try
			{
				lock (gate)
				{
					var path = FilePath;
					var data = File.Exists(path) ? JsonSerializer.Deserialize<Gs2Data>(File.ReadAllText(path), options) : new Gs2Data();
					var token = credential as OnetimeTokenGs2Credential;
					if (token != null && !data.gs2Tokens.Contains(token.token))
					{
						throw new Gs2Exception("Unauthorized: invalid onetime token");
					}
					result = work(data);
					Directory.CreateDirectory(Path.GetDirectoryName(path));
					File.WriteAllText(path, JsonSerializer.Serialize(data, options));
				}
			}
			catch (Gs2Exception e)
			{
				error = e;
			}
			callback(new AsyncResult<T>(result, error));
		}
	}
}
