// GS2 SDK の Gs2.Variable (ユーザーごとの変数) の代役. マッチメイキングの結果はサーバーがここに書く.
using System.Collections;
using Gs2.Core.Exception;
using Gs2.Core.Model;
using Gs2.Variable.Control;
using UnityEngine.Events;

namespace Gs2.Variable
{
	public class Gs2VariableClient
	{
		IGs2Credential credential;

		public Gs2VariableClient(IGs2Credential credential)
		{
			this.credential = credential;
		}

		public IEnumerator GetMyVariable(UnityAction<AsyncResult<GetMyVariableResult>> callback, GetMyVariableRequest request)
		{
			return Gs2Server.Call(credential, callback, data =>
			{
				string value;
				if (!data.variables.TryGetValue(data.User(request.accessToken) + "/" + request.variableName, out value))
				{
					throw new NotFoundException("variable not found");
				}
				return new GetMyVariableResult { value = value };
			});
		}
	}
}

namespace Gs2.Variable.Control
{
	public class GetMyVariableRequest : Gs2Request<GetMyVariableRequest>
	{
		internal string variableName;

		public GetMyVariableRequest WithVariableName(string variableName) { this.variableName = variableName; return this; }
	}

	public class GetMyVariableResult
	{
		public string value;
	}
}
