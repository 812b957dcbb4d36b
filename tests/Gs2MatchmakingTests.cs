/*
 * Runs RoomClient and PasscodeClient matchmaking through the full create, list, join and complete
 * cycle. Each player gets a GameSession by way of account creation, authentication and login on
 * one shared Gs2.Client. Every client call returns an IEnumerator, and Run steps it to the end on
 * the test thread. A Handler per player records the callbacks, and the assertions read those
 * records after each Dispatch pass. One Dispatch pass moves a matchmaking only one step, so the
 * tests call it again and again, and OverlappingPasses counts the creates that result when passes
 * overlap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Gs2;
using Gs2.Core.Exception;
using Gs2.Matchmaking;
using Xunit;

// Gs2 のマッチメイキング (RoomClient, PasscodeClient) を Gs2 の代役のサーバーに対して動かす.

public class Gs2MatchmakingTests
{
	/// <summary>
	/// Records what the matchmaking reports: the last created and joined gathering ids, how many
	/// Create callbacks arrived, whether accept was cancelled, and the completed gathering.
	/// UpdateStatus and Failed are ignored.
	/// </summary>
	class Handler : IMatchmakingHandler
	{
		public string created, joined;
		/// <summary>
		/// Counts every Create callback, so a test can tell two real creates apart from one create
		/// reported twice.
		/// </summary>
		public int creates;
		public bool cancelled;
		public Gathering completed;
		public void Create(string id) { created = id; creates++; }
		public void Join(string gatheringId) { joined = gatheringId; }
		public void UpdateStatus(string[] joinedUserIds) { }
		public void Complete(Gathering gathering) { completed = gathering; }
		public void Failed(ErrorReason reason) { }
		public void CancelAccept() { cancelled = true; }
	}

	/// <summary>
	/// The same profile is given to the Gs2.Client and to every matchmaking client the tests build.
	/// </summary>
	readonly Profile profile = new Profile().ClientId("id").ClientSecret("secret");
	readonly Gs2.Client client;

	public Gs2MatchmakingTests()
	{
		// xUnit makes a new instance for each test, so this runs once per test, before the client
		// is created.
		TestGame.NewRun();
		client = new Gs2.Client(profile);
	}

	// コルーチンを入れ子ごと終わりまで進める
	static void Run(IEnumerator routine)
	{
		// When the top routine yields another IEnumerator, that routine is pushed and finished
		// before its parent resumes. Other yielded values are skipped. For example, an outer
		// routine that yields one inner routine, which yields twice, takes five MoveNext calls:
		// two on the outer routine and three on the inner one.
		var stack = new Stack<IEnumerator>();
		stack.Push(routine);
		while (stack.Count > 0)
		{
			// A finished routine is popped and its parent goes on from its next MoveNext, so the
			// end of a nested routine never ends the outer one.
			if (!stack.Peek().MoveNext()) stack.Pop();
			else if (stack.Peek().Current is IEnumerator inner) stack.Push(inner);
		}
	}

	// 別のパスが通信を待っている間に, もう二つのパスが来る
	static void OverlappingPasses(Func<IEnumerator> dispatch)
	{
		// The first pass is moved only to its first yield, a request that is still pending. Two
		// more passes run to the end before that request and then the rest of the first pass
		// finish. The cast throws if that first yield is not an IEnumerator.
		var first = dispatch();
		first.MoveNext();
		Run(dispatch());
		Run(dispatch());
		Run((IEnumerator)first.Current);
		Run(first);
	}

	GameSession Login()
	{
		string userId = null, password = null, token = null;
		GameSession session = null;
		// Account.Create in namespace "game" gives the user id and password, Authentication turns
		// them into a token, and Auth.Login exchanges the token for the session. None of the
		// callbacks checks r.Error before reading r.Result.
		Run(client.Account.Create(r => { userId = r.Result.UserId; password = r.Result.Password; }, "game"));
		Run(client.Account.Authentication(r => token = r.Result, "game", "key", userId, password));
		Run(client.Auth.Login(r => session = r.Result, userId, "key", token));
		return session;
	}

	/// <summary>
	/// The owner's Create only queues the work; the first Dispatch makes the room. The guest lists
	/// up to 10 rooms, joins the owner's room by id, and needs two passes: the first reports the
	/// join and the second the completion. The owner's next pass then completes as well.
	/// </summary>
	[Fact]
	public void RoomFoundInListIsJoinedUntilComplete()
	{
		GameSession owner = Login(), guest = Login();
		Handler ownerHandler = new Handler(), guestHandler = new Handler();
		var ownerConfig = new RoomMatchmakingConfig { matchmakingName = "room", handler = ownerHandler };
		var guestConfig = new RoomMatchmakingConfig { matchmakingName = "room", handler = guestHandler };
		var ownerClient = new RoomClient(profile, client);
		ownerClient.Create(owner, ownerConfig, "meta");
		Run(ownerClient.Dispatch(r => { }, owner));
		Assert.NotNull(ownerHandler.created);
		// Throws because the first matchmaking, already dispatched, is still running.
		Assert.Throws<AlreadyStartMatchmakingException>(() => ownerClient.Create(owner, ownerConfig, "meta"));

		RoomList list = null;
		var guestClient = new RoomClient(profile, client);
		Run(guestClient.List(r => list = r.Result, guest, guestConfig, 10));
		// The predicate must match exactly one room, the one whose Id the owner's Create callback
		// received.
		var room = Assert.Single(list.Rooms, o => o.Id == ownerHandler.created);
		guestClient.Join(guest, guestConfig, room);
		Run(guestClient.Dispatch(r => { }, guest));
		Assert.Equal(ownerHandler.created, guestHandler.joined);
		Run(guestClient.Dispatch(r => { }, guest));
		Run(ownerClient.Dispatch(r => { }, owner));
		Assert.Equal(ownerHandler.created, guestHandler.completed.Id);
		Assert.Equal(ownerHandler.created, ownerHandler.completed.Id);
	}

	[Fact]
	public void RoomSessionKeepsItsCancelItsOwnFlagsAndOnePassAtATime()
	{
		GameSession owner = Login(), guest = Login();
		Handler ownerHandler = new Handler(), guestHandler = new Handler();
		var config = new RoomMatchmakingConfig { matchmakingName = "room", handler = ownerHandler };
		var ownerClient = new RoomClient(profile, client);
		// 作成の返事を待つ間の取り消しは, 部屋ができてから行われる
		ownerClient.Create(owner, config, "meta");
		// Cancel is issued before any pass has run. The first pass creates the room and the second
		// carries out the cancel, so both passes are needed before the flag is set.
		ownerClient.Cancel(owner);
		Run(ownerClient.Dispatch(r => { }, owner));
		Run(ownerClient.Dispatch(r => { }, owner));
		Assert.True(ownerHandler.cancelled);

		ownerClient.Create(owner, config, "meta");
		OverlappingPasses(() => ownerClient.Dispatch(r => { }, owner));
		// The first matchmaking counted one create, so 2 means the three overlapping passes made
		// exactly one more room.
		Assert.Equal(2, ownerHandler.creates);

		// 参加者の問い合わせが NotFound 以外で失敗したら, エラーとして返り, 次のパスも走る
		Gs2Exception error = null;
		// The bad access token with the owner's gs2Token makes the pass fail. The error arrives in
		// the callback and is not thrown.
		Run(ownerClient.Dispatch(r => error = r.Error, new GameSession { accessToken = "expired", gs2Token = owner.gs2Token }));
		Assert.NotNull(error);
		// Complete ends the matchmaking early, using the room the owner already has.
		ownerClient.Complete(owner);
		Run(ownerClient.Dispatch(r => { }, owner));
		Assert.Equal(ownerHandler.created, ownerHandler.completed.Id);

		// 早期終了で終えた後に入った部屋は, 早期終了されずに揃う
		var guestClient = new RoomClient(profile, client);
		guestClient.Create(guest, new RoomMatchmakingConfig { matchmakingName = "room", handler = guestHandler }, "meta");
		Run(guestClient.Dispatch(r => { }, guest));
		RoomList list = null;
		Run(ownerClient.List(r => list = r.Result, owner, config, 10));
		// Assert.Single shows that the list holds only the guest's room and no longer the owner's
		// completed one.
		ownerClient.Join(owner, config, Assert.Single(list.Rooms));
		error = null;
		// The ?? keeps an error from an earlier pass when a later pass reports none, so the null
		// check below covers both passes.
		Run(ownerClient.Dispatch(r => error = r.Error ?? error, owner));
		Run(ownerClient.Dispatch(r => error = r.Error ?? error, owner));
		Assert.Null(error);
		// Completion is with the guest's room, so the early Complete from the previous matchmaking
		// did not carry over.
		Assert.Equal(guestHandler.created, ownerHandler.completed.Id);
	}

	[Fact]
	public void PasscodeJoinNeedsTheCreatorsPasscode()
	{
		GameSession owner = Login(), guest = Login();
		Handler ownerHandler = new Handler(), guestHandler = new Handler();
		var ownerClient = new PasscodeClient(profile, client);
		ownerClient.Create(owner, new PasscodeMatchmakingConfig { matchmakingName = "passcode", handler = ownerHandler });
		OverlappingPasses(() => ownerClient.Dispatch(r => { }, owner));
		// The passcode client makes one gathering from the three overlapping passes.
		Assert.Equal(1, ownerHandler.creates);
		Gs2Exception pollError = null;
		Run(ownerClient.Dispatch(r => pollError = r.Error, new GameSession { accessToken = "expired", gs2Token = owner.gs2Token }));
		Assert.NotNull(pollError);

		var guestConfig = new PasscodeMatchmakingConfig { matchmakingName = "passcode", handler = guestHandler };
		var wrongClient = new PasscodeClient(profile, client);
		Gs2Exception error = null;
		// A passcode other than the one the owner received ends in NotFoundException, delivered
		// through the callback.
		wrongClient.Join(guest, guestConfig, "0");
		Run(wrongClient.Dispatch(r => error = r.Error, guest));
		Assert.IsType<NotFoundException>(error);

		var guestClient = new PasscodeClient(profile, client);
		// The owner's Create callback received the passcode, and the guest joins with it.
		guestClient.Join(guest, guestConfig, ownerHandler.created);
		Run(guestClient.Dispatch(r => { }, guest));
		Run(guestClient.Dispatch(r => { }, guest));
		Run(ownerClient.Dispatch(r => { }, owner));
		Assert.NotNull(guestHandler.joined);
		// The same gathering id reaches the guest's Join and Complete and the owner's Complete.
		Assert.Equal(guestHandler.joined, guestHandler.completed.Id);
		Assert.Equal(guestHandler.joined, ownerHandler.completed.Id);
	}
}
