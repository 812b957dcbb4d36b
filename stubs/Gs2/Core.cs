// GS2 SDK の Gs2.Core.Model (結果と認証情報) と Gs2.Core.Exception (サーバーのエラー) の代役.
namespace Gs2.Core.Model
{
	public class AsyncResult<T>
	{
		public AsyncResult(T result, Gs2.Core.Exception.Gs2Exception error)
		{
			Result = result;
			Error = error;
		}

		public T Result { get; private set; }
		public Gs2.Core.Exception.Gs2Exception Error { get; private set; }
	}

	public interface IGs2Credential { }

	// クライアントの認証情報 (サーバーは確かめない)
	public class BasicGs2Credential : IGs2Credential
	{
		public BasicGs2Credential(string clientId, string clientSecret) { }
	}

	public class OnetimeTokenGs2Credential : IGs2Credential
	{
		internal string token;

		public OnetimeTokenGs2Credential(string token)
		{
			this.token = token;
		}
	}
}

namespace Gs2.Core.Exception
{
	/// <summary>
	/// Unauthorized and bad-request errors come as this base class, with the kind in the message;
	/// the GS2 SDK has a class for each.
	/// </summary>
	public class Gs2Exception : System.Exception
	{
		public Gs2Exception(string message) : base(message) { }
	}

	// 既にある (同じトランザクション, 使用済みレシート, 参加済み)
	public class ConflictException : Gs2Exception
	{
		public ConflictException(string message) : base(message) { }
	}

	public class NotFoundException : Gs2Exception
	{
		public NotFoundException(string message) : base(message) { }
	}
}

namespace Gs2.Core.Model
{
	// リクエストの共通部分: どのユーザーからか
	public abstract class Gs2Request<T> where T : Gs2Request<T>
	{
		internal string accessToken;

		public T WithAccessToken(string accessToken) { this.accessToken = accessToken; return (T)this; }
	}
}
