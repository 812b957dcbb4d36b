// GS2 SDK の Gs2.Matchmaking (ルームとパスコードのマッチメイキング) の代役.
// ギャザリングは定員がそろうか早期終了で成立し, サーバーは参加者それぞれの変数
// "gs2-matchmaking-result" に成立したギャザリングを JSON で書いて, ギャザリングを消す.
using System;
using System.Collections;
using System.Collections.Generic;
using Gs2.Core.Exception;
using Gs2.Core.Model;
using Gs2.Matchmaking.Control;
using LitJson;
using UnityEngine.Events;

namespace Gs2.Matchmaking.Model
{
	public class Gathering
	{
		public string gatheringId;
		public string passcode;
	}
}

namespace Gs2.Matchmaking
{
	internal class GatheringData
	{
		public string gatheringId, matchmakingName, passcode, meta;
		public List<string> users = new List<string>();

		public Model.Gathering ToModel()
		{
			return new Model.Gathering { gatheringId = gatheringId, passcode = passcode };
		}
	}

	public class Gs2MatchmakingClient
	{
		const int Capacity = 2;	// ギャザリングの定員 (サーバー側のマッチメイキング設定にあたる)
		const string ResultVariable = "gs2-matchmaking-result";
		IGs2Credential credential;

		public Gs2MatchmakingClient(IGs2Credential credential)
		{
			this.credential = credential;
		}

		static Model.Gathering Create(Gs2Data data, string accessToken, string matchmakingName, bool withPasscode, string meta)
		{
			var userId = data.User(accessToken);
			data.variables.Remove(userId + "/" + ResultVariable);
			var gathering = new GatheringData { gatheringId = Guid.NewGuid().ToString("N"), matchmakingName = matchmakingName, meta = meta };
			gathering.users.Add(userId);
			while (withPasscode && (gathering.passcode == null || data.gatherings.Exists(o => o.passcode == gathering.passcode)))
			{
				gathering.passcode = Random.Shared.Next(10000000, 100000000).ToString();
			}
			data.gatherings.Add(gathering);
			return gathering.ToModel();
		}

		static GatheringData Find(Gs2Data data, string matchmakingName, Predicate<GatheringData> match)
		{
			var gathering = data.gatherings.Find(o => o.matchmakingName == matchmakingName && match(o));
			if (gathering == null)
			{
				throw new NotFoundException("gathering not found");
			}
			return gathering;
		}

		// 自分が参加しているギャザリング
		static GatheringData Joined<T>(Gs2Data data, GatheringRequest<T> request) where T : GatheringRequest<T>
		{
			var userId = data.User(request.accessToken);
			return Find(data, request.matchmakingName, o => o.gatheringId == request.gatheringId && o.users.Contains(userId));
		}

		static Model.Gathering Join(Gs2Data data, string accessToken, GatheringData gathering)
		{
			var userId = data.User(accessToken);
			if (gathering.users.Contains(userId))
			{
				throw new ConflictException("already joined");
			}
			data.variables.Remove(userId + "/" + ResultVariable);
			gathering.users.Add(userId);
			if (gathering.users.Count >= Capacity)
			{
				Complete(data, gathering);
			}
			return gathering.ToModel();
		}

		static object Complete(Gs2Data data, GatheringData gathering)
		{
			var json = JsonMapper.ToJson(gathering.ToModel());
			foreach (var userId in gathering.users)
			{
				data.variables[userId + "/" + ResultVariable] = json;
			}
			data.gatherings.Remove(gathering);
			return null;
		}

		static object Leave<T>(Gs2Data data, GatheringRequest<T> request) where T : GatheringRequest<T>
		{
			var gathering = Joined(data, request);
			gathering.users.Remove(data.User(request.accessToken));
			if (gathering.users.Count == 0)
			{
				data.gatherings.Remove(gathering);
			}
			return null;
		}

		static object Breakup<T>(Gs2Data data, GatheringRequest<T> request) where T : GatheringRequest<T>
		{
			data.gatherings.Remove(Joined(data, request));
			return null;
		}

		public IEnumerator RoomCreateGathering(UnityAction<AsyncResult<RoomCreateGatheringResult>> callback, RoomCreateGatheringRequest request)
		{
			return Gs2Server.Call(credential, callback, data => new RoomCreateGatheringResult { item = Create(data, request.accessToken, request.matchmakingName, false, request.meta) });
		}

		// パスコードつきでないギャザリングの一覧. ページトークンは次の位置
		public IEnumerator RoomDescribeGathering(UnityAction<AsyncResult<RoomDescribeGatheringResult>> callback, RoomDescribeGatheringRequest request)
		{
			return Gs2Server.Call(credential, callback, data =>
			{
				data.User(request.accessToken);
				var rooms = data.gatherings.FindAll(o => o.matchmakingName == request.matchmakingName && o.passcode == null);
				var start = Math.Min(request.pageToken == null ? 0 : int.Parse(request.pageToken), rooms.Count);
				var count = Math.Max(0, Math.Min(request.limit, rooms.Count - start));
				return new RoomDescribeGatheringResult
				{
					items = rooms.GetRange(start, count).ConvertAll(o => o.ToModel()).ToArray(),
					nextPageToken = start + count < rooms.Count ? (start + count).ToString() : null
				};
			});
		}

		public IEnumerator RoomJoinGathering(UnityAction<AsyncResult<RoomJoinGatheringResult>> callback, RoomJoinGatheringRequest request)
		{
			return Gs2Server.Call(credential, callback, data => new RoomJoinGatheringResult
			{
				item = Join(data, request.accessToken, Find(data, request.matchmakingName, o => o.gatheringId == request.gatheringId && o.passcode == null))
			});
		}

		public IEnumerator RoomDescribeJoinedUser(UnityAction<AsyncResult<RoomDescribeJoinedUserResult>> callback, RoomDescribeJoinedUserRequest request)
		{
			return Gs2Server.Call(credential, callback, data => new RoomDescribeJoinedUserResult { items = Joined(data, request).users.ToArray() });
		}

		public IEnumerator RoomLeaveGathering(UnityAction<AsyncResult<object>> callback, RoomLeaveGatheringRequest request)
		{
			return Gs2Server.Call(credential, callback, data => Leave(data, request));
		}

		public IEnumerator RoomEarlyCompleteGathering(UnityAction<AsyncResult<object>> callback, RoomEarlyCompleteGatheringRequest request)
		{
			return Gs2Server.Call(credential, callback, data => Complete(data, Joined(data, request)));
		}

		public IEnumerator RoomBreakupGathering(UnityAction<AsyncResult<object>> callback, RoomBreakupGatheringRequest request)
		{
			return Gs2Server.Call(credential, callback, data => Breakup(data, request));
		}

		public IEnumerator PasscodeCreateGathering(UnityAction<AsyncResult<PasscodeCreateGatheringResult>> callback, PasscodeCreateGatheringRequest request)
		{
			return Gs2Server.Call(credential, callback, data => new PasscodeCreateGatheringResult { item = Create(data, request.accessToken, request.matchmakingName, true, null) });
		}

		public IEnumerator PasscodeJoinGathering(UnityAction<AsyncResult<PasscodeJoinGatheringResult>> callback, PasscodeJoinGatheringRequest request)
		{
			return Gs2Server.Call(credential, callback, data => new PasscodeJoinGatheringResult
			{
				item = Join(data, request.accessToken, Find(data, request.matchmakingName, o => o.passcode != null && o.passcode == request.passcode))
			});
		}

		public IEnumerator PasscodeDescribeJoinedUser(UnityAction<AsyncResult<PasscodeDescribeJoinedUserResult>> callback, PasscodeDescribeJoinedUserRequest request)
		{
			return Gs2Server.Call(credential, callback, data => new PasscodeDescribeJoinedUserResult { items = Joined(data, request).users.ToArray() });
		}

		public IEnumerator PasscodeLeaveGathering(UnityAction<AsyncResult<object>> callback, PasscodeLeaveGatheringRequest request)
		{
			return Gs2Server.Call(credential, callback, data => Leave(data, request));
		}

		public IEnumerator PasscodeEarlyCompleteGathering(UnityAction<AsyncResult<object>> callback, PasscodeEarlyCompleteGatheringRequest request)
		{
			return Gs2Server.Call(credential, callback, data => Complete(data, Joined(data, request)));
		}

		public IEnumerator PasscodeBreakupGathering(UnityAction<AsyncResult<object>> callback, PasscodeBreakupGatheringRequest request)
		{
			return Gs2Server.Call(credential, callback, data => Breakup(data, request));
		}
	}

	// ここから下はクライアント (RoomClient, PasscodeClient) が使う型
	public enum EventType { CREATE, JOIN, UPDATE_STATUS, COMPLETE, FAILED, CANCEL_ACCEPT }
	public enum ErrorReason { BREAKING_UP }
	public enum RoomStatus { NONE, CREATE, JOIN, MATCHMAKING }
	public enum PasscodeStatus { NONE, CREATE, JOIN, MATCHMAKING }

	public interface IMatchmakingHandler
	{
		void Create(string id);	// ルームはギャザリングID, パスコードはパスコード
		void Join(string gatheringId);
		void UpdateStatus(string[] joinedUserIds);
		void Complete(Gathering gathering);
		void Failed(ErrorReason reason);
		void CancelAccept();
	}

	public class RoomMatchmakingConfig
	{
		public string matchmakingName;
		public float doneCheckInterval;
		public IMatchmakingHandler handler;
	}

	public class PasscodeMatchmakingConfig
	{
		public string matchmakingName;
		public float doneCheckInterval;
		public IMatchmakingHandler handler;
	}

	public class RoomEvent
	{
		public EventType Type { get; set; }
		public string GatheringId { get; set; }
		public string[] JoinedUserIds { get; set; }
		public Gathering Gathering { get; set; }
		public ErrorReason Reason { get; set; }
	}

	public class PasscodeEvent : RoomEvent
	{
		public string Passcode { get; set; }
	}

	public class Gathering
	{
		public Gathering(Model.Gathering gathering)
		{
			Id = gathering.gatheringId;
		}

		public string Id { get; private set; }
	}

	public class Room
	{
		internal Room(Model.Gathering gathering)
		{
			Id = gathering.gatheringId;
		}

		public string Id { get; private set; }
	}

	public class RoomList
	{
		public RoomList(Model.Gathering[] items, string nextPageToken)
		{
			Rooms = Array.ConvertAll(items, o => new Room(o));
		}

		public Room[] Rooms { get; private set; }
	}

	public class AlreadyStartMatchmakingException : Exception { }
	public class NotStartMatchmakingException : Exception { }
}

namespace Gs2.Matchmaking.Control
{
	public abstract class MatchmakingRequest<T> : Gs2Request<T> where T : MatchmakingRequest<T>
	{
		internal string matchmakingName;

		public T WithMatchmakingName(string matchmakingName) { this.matchmakingName = matchmakingName; return (T)this; }
	}

	public abstract class GatheringRequest<T> : MatchmakingRequest<T> where T : GatheringRequest<T>
	{
		internal string gatheringId;

		public T WithGatheringId(string gatheringId) { this.gatheringId = gatheringId; return (T)this; }
	}

	public class RoomCreateGatheringRequest : MatchmakingRequest<RoomCreateGatheringRequest>
	{
		internal string meta;

		public RoomCreateGatheringRequest WithMeta(string meta) { this.meta = meta; return this; }
	}

	public class RoomDescribeGatheringRequest : MatchmakingRequest<RoomDescribeGatheringRequest>
	{
		internal string pageToken;
		internal int limit;

		public RoomDescribeGatheringRequest WithPageToken(string pageToken) { this.pageToken = pageToken; return this; }
		public RoomDescribeGatheringRequest WithLimit(int limit) { this.limit = limit; return this; }
	}

	public class PasscodeJoinGatheringRequest : MatchmakingRequest<PasscodeJoinGatheringRequest>
	{
		internal string passcode;

		public PasscodeJoinGatheringRequest WithPasscode(string passcode) { this.passcode = passcode; return this; }
	}

	public class PasscodeCreateGatheringRequest : MatchmakingRequest<PasscodeCreateGatheringRequest> { }
	public class RoomJoinGatheringRequest : GatheringRequest<RoomJoinGatheringRequest> { }
	public class RoomDescribeJoinedUserRequest : GatheringRequest<RoomDescribeJoinedUserRequest> { }
	public class RoomLeaveGatheringRequest : GatheringRequest<RoomLeaveGatheringRequest> { }
	public class RoomEarlyCompleteGatheringRequest : GatheringRequest<RoomEarlyCompleteGatheringRequest> { }
	public class RoomBreakupGatheringRequest : GatheringRequest<RoomBreakupGatheringRequest> { }
	public class PasscodeDescribeJoinedUserRequest : GatheringRequest<PasscodeDescribeJoinedUserRequest> { }
	public class PasscodeLeaveGatheringRequest : GatheringRequest<PasscodeLeaveGatheringRequest> { }
	public class PasscodeEarlyCompleteGatheringRequest : GatheringRequest<PasscodeEarlyCompleteGatheringRequest> { }
	public class PasscodeBreakupGatheringRequest : GatheringRequest<PasscodeBreakupGatheringRequest> { }

	public class RoomCreateGatheringResult { public Model.Gathering item; }
	public class RoomJoinGatheringResult { public Model.Gathering item; }
	public class PasscodeCreateGatheringResult { public Model.Gathering item; }
	public class PasscodeJoinGatheringResult { public Model.Gathering item; }
	public class RoomDescribeJoinedUserResult { public string[] items; }
	public class PasscodeDescribeJoinedUserResult { public string[] items; }

	public class RoomDescribeGatheringResult
	{
		public Model.Gathering[] items;
		public string nextPageToken;
	}
}
