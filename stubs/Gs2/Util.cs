// GS2 SDK の Gs2.Util (ワンタイムトークンつきリクエストの補助) の代役.
using System.Collections;
using Gs2.Core.Model;
using UnityEngine.Events;

namespace Gs2.Util
{
	public delegate IEnumerator RequestAction<T>(UnityAction<AsyncResult<T>> callback);
	public delegate void ResponseAction<T>(T result);

	public static class OnetimeTokenRequestHelper<T>
	{
		// リクエストを走らせ, 終わったら結果を response に渡す. セッションのトークンは期限切れにならない
		public static IEnumerator Run(GameSession session, RequestAction<T> request, ResponseAction<AsyncResult<T>> response, Profile profile, Client client)
		{
			AsyncResult<T> result = null;
			var e = request(r => result = r);
			while (e.MoveNext())
			{
				yield return e.Current;
			}
			response(result);
		}
	}
}
