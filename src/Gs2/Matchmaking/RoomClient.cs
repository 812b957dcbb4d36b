/*
 * Runs room matchmaking as a polled state machine, and also lists open rooms. Create stores the
 * meta text and Join stores the chosen Room; neither sends anything, and the requests go out when
 * the caller runs the Dispatch coroutine. Each Dispatch pass does the work for the current status.
 * After a successful create or join, it polls the joined users, turns flags set by Cancel,
 * Complete and BreakingUp into server requests, and on completion reads the result variable to
 * build the Gathering. List runs apart from this state, and the terminal events return status to
 * NONE for reuse.
 */
using System;
using System.Collections;
using Gs2.Core.Exception;
using Gs2.Core.Model;
using LitJson;
using Gs2.Variable;
using Gs2.Variable.Control;
using Gs2.Matchmaking.Control;
using Gs2.Util;
using UnityEngine.Events;

namespace Gs2.Matchmaking
{
    /// <summary>
    /// One instance tracks a single room session at a time; List can be called in any status.
    /// </summary>
    public class RoomClient
    {
        private Profile profile;
        private Gs2.Client baseClient;
        /// <summary>
        /// Create and Join accept only NONE, while Cancel, Complete, BreakingUp and Dispatch reject
        /// it.
        /// </summary>
        private RoomStatus status;
        private RoomMatchmakingConfig config;
        /// <summary>
        /// Text given to Create and sent as-is with the create request on the next pass.
        /// </summary>
        private string meta;
        /// <summary>
        /// The room picked by the caller for Join; only its Id is used, in the join request.
        /// </summary>
        private Room gathering;
        /// <summary>
        /// Taken from the create or join reply; all MATCHMAKING-stage requests name the gathering
        /// with it.
        /// </summary>
        private string gatheringId;
        /// <summary>
        /// The member list last reported; it is reset to empty once create or join succeeds, so the
        /// first non-empty poll always raises an update.
        /// </summary>
        private string[] joinedUserIdsCache;
        /// <summary>
        /// On a new instance this holds the default DateTime, so the first Dispatch pass is not
        /// held back; it is reset when create or join succeeds.
        /// </summary>
        private DateTime lastPollingTime;
        /// <summary>
        /// Counts passes whose result variable could not be parsed; the completion step gives up at
        /// 3, and a successful breakup sets it to 3 directly.
        /// </summary>
        private int retryCount;
        /// <summary>
        /// Guard taken under lock(this) so that overlapping Dispatch coroutines do not send
        /// requests at once.
        /// </summary>
        private bool running;
        /// <summary>
        /// Flags set by the public methods and acted on only during MATCHMAKING passes of Dispatch.
        /// </summary>
        private bool cancel;
        private bool earlyComplete;
        private bool breakingUp;

        public RoomClient(Profile profile, Gs2.Client baseClient)
        {
            this.profile = profile;
            this.baseClient = baseClient;
            this.status = RoomStatus.NONE;
        }

        /// <summary>
        /// Only allowed from NONE. The meta string is sent with the create request and is stored by
        /// the server with the room. The cancel flag is reset here, so a cancel made while the
        /// request is pending is kept; the rest of the per-session state is reset once the server
        /// confirms creation.
        /// </summary>
        public void Create(GameSession session, RoomMatchmakingConfig config, string meta)
        {
            if (status != RoomStatus.NONE)
            {
                throw new AlreadyStartMatchmakingException();
            }
            this.config = config;
            this.cancel = false;
            status = RoomStatus.CREATE;
            this.meta = meta;
        }

        /// <summary>
        /// Does not read or change status and has no guard or throttle; it uses the config passed
        /// in rather than the stored one. Start with a null pageToken and pass the returned
        /// nextPageToken to fetch the next page of up to limit rooms.
        /// </summary>
        public IEnumerator List(
            UnityAction<AsyncResult<RoomList>> callback,
            GameSession session,
            RoomMatchmakingConfig config,
            int limit,
            string pageToken = null
        )
        {
            yield return OnetimeTokenRequestHelper<RoomDescribeGatheringResult>.Run(
                session,
                cb =>
                {
                    var client = new Gs2MatchmakingClient(new OnetimeTokenGs2Credential(session.gs2Token));
                    return client.RoomDescribeGathering(
                        cb,
                        new RoomDescribeGatheringRequest()
                            .WithAccessToken(session.accessToken)
                            .WithMatchmakingName(config.matchmakingName)
                            .WithPageToken(pageToken)
                            .WithLimit(limit)
                    );
                },
                r =>
                {
                    // When the call fails, Result is null, so the callback gets a null RoomList
                    // together with the error.
                    callback.Invoke(
                        new AsyncResult<RoomList>(
                            r.Result == null ? null : new RoomList(r.Result.items, r.Result.nextPageToken),
                            r.Error
                        )
                    );
                },
                profile,
                baseClient
            );
        }

        /// <summary>
        /// Only allowed from NONE. The chosen room's Id is sent on the next Dispatch pass. The flags
        /// left from an earlier session are reset here.
        /// </summary>
        public void Join(GameSession session, RoomMatchmakingConfig config, Room gathering)
        {
            if (status != RoomStatus.NONE)
            {
                throw new AlreadyStartMatchmakingException();
            }
            this.config = config;
            this.gathering = gathering;
            this.cancel = false;
            this.earlyComplete = false;
            this.breakingUp = false;
            status = RoomStatus.JOIN;
        }

        /// <summary>
        /// The flag only acts in MATCHMAKING, so a cancel made during CREATE or JOIN leads to a
        /// leave request on the first pass after the create or join succeeds.
        /// </summary>
        public void Cancel(GameSession session)
        {
            if (status == RoomStatus.NONE)
            {
                throw new NotStartMatchmakingException();
            }
            cancel = true;
        }

        /// <summary>
        /// The next MATCHMAKING pass asks the server to complete the room early and, on success,
        /// reads the result in the same pass.
        /// </summary>
        public void Complete(GameSession session)
        {
            if (status == RoomStatus.NONE)
            {
                throw new NotStartMatchmakingException();
            }
            earlyComplete = true;
        }

        /// <summary>
        /// The next MATCHMAKING pass asks the server to break up the room; on success the pass ends
        /// with a BREAKING_UP failure event.
        /// </summary>
        public void BreakingUp(GameSession session)
        {
            if (status == RoomStatus.NONE)
            {
                throw new NotStartMatchmakingException();
            }
            breakingUp = true;
        }

        /// <summary>
        /// As an iterator, Dispatch runs its NONE check and throws when the coroutine is first
        /// advanced, not at the call.
        /// </summary>
        public IEnumerator Dispatch(UnityAction<AsyncResult<RoomEvent>> callback, GameSession session)
        {
            if (status == RoomStatus.NONE)
            {
                throw new NotStartMatchmakingException();
            }
            // With doneCheckInterval 2, a pass started 1 second after the previous one does
            // nothing, and one started after 2 seconds continues.
            if ((DateTime.Now - lastPollingTime) < TimeSpan.FromSeconds(config.doneCheckInterval))
            {
                yield break;
            }
            // This is set before the guard is checked, so a pass that is turned away still pushes
            // the next allowed pass back by one interval.
            lastPollingTime = DateTime.Now;
            var entered = false;
            try
            {
                // A coroutine that finds another pass in progress leaves here without sending
                // anything.
                lock (this) {
                    if (running)
                    {
                        yield break;
                    }
                    running = true;
                    entered = true;
                }
                if (status == RoomStatus.CREATE)
                {
                    // If the create fails, status stays CREATE and the same request, with the same
                    // meta, is sent on the next pass.
                    yield return OnetimeTokenRequestHelper<RoomCreateGatheringResult>.Run(
                        session,
                        cb =>
                        {
                            var client = new Gs2MatchmakingClient(new OnetimeTokenGs2Credential(session.gs2Token));
                            return client.RoomCreateGathering(
                                cb,
                                new RoomCreateGatheringRequest()
                                    .WithAccessToken(session.accessToken)
                                    .WithMatchmakingName(config.matchmakingName)
                                    .WithMeta(meta)
                            );
                        },
                        r => {
                            if (r.Error != null)
                            {
                                callback.Invoke(new AsyncResult<RoomEvent>(
                                    null,
                                    r.Error
                                ));
                            }
                            else
                            {
                                // The rest of the per-session state is reset only after the server
                                // confirms the room, so flags and counters left from an earlier
                                // session are cleared at this point.
                                gatheringId = r.Result.item.gatheringId;
                                joinedUserIdsCache = new String[0];
                                lastPollingTime = DateTime.Now;
                                retryCount = 0;
                                earlyComplete = false;
                                breakingUp = false;
                                status = RoomStatus.MATCHMAKING;
                                callback.Invoke(CreateEvent(
                                    r.Result.item.gatheringId
                                ));
                            }
                        },
                        profile,
                        baseClient
                    );
                }
                else if (status == RoomStatus.JOIN)
                {
                    // If the join fails, status stays JOIN and the next pass retries with the same
                    // room Id.
                    yield return OnetimeTokenRequestHelper<RoomJoinGatheringResult>.Run(
                        session,
                        cb =>
                        {
                            var client = new Gs2MatchmakingClient(new OnetimeTokenGs2Credential(session.gs2Token));
                            return client.RoomJoinGathering(
                                cb,
                                new RoomJoinGatheringRequest()
                                    .WithAccessToken(session.accessToken)
                                    .WithMatchmakingName(config.matchmakingName)
                                    .WithGatheringId(gathering.Id)
                            );
                        },
                        r => {
                            if (r.Error != null)
                            {
                                callback.Invoke(new AsyncResult<RoomEvent>(
                                    null,
                                    r.Error
                                ));
                            }
                            else
                            {
                                // The per-session counters and the cache are reset here, on
                                // success; Join itself only cleared the flags.
                                gatheringId = r.Result.item.gatheringId;
                                joinedUserIdsCache = new String[0];
                                lastPollingTime = DateTime.Now;
                                retryCount = 0;
                                status = RoomStatus.MATCHMAKING;
                                callback.Invoke(JoinEvent(
                                    r.Result.item.gatheringId
                                ));
                            }
                        },
                        profile,
                        baseClient
                    );
                }
                else if (status == RoomStatus.MATCHMAKING)
                {
                    // Local to this pass; a not-found poll, a successful early complete or a
                    // successful breakup sets it, and it decides whether the result is read.
                    var matchmakingComplete = false;
                    
                    yield return OnetimeTokenRequestHelper<RoomDescribeJoinedUserResult>.Run(
                        session,
                        cb =>
                        {
                            var client = new Gs2MatchmakingClient(new OnetimeTokenGs2Credential(session.gs2Token));
                            return client.RoomDescribeJoinedUser(
                                cb,
                                new RoomDescribeJoinedUserRequest()
                                    .WithAccessToken(session.accessToken)
                                    .WithMatchmakingName(config.matchmakingName)
                                    .WithGatheringId(gatheringId)
                            );
                        },
                        r =>
                        {
                            if (r.Error != null)
                            {
                                // A not-found reply for the room is treated as matchmaking having
                                // finished.
                                if (r.Error is NotFoundException)
                                {
                                    matchmakingComplete = true;
                                }
                                else
                                {
                                    // Other errors are delivered as an error result.
                                    callback.Invoke(new AsyncResult<RoomEvent>(
                                        null,
                                        r.Error
                                    ));
                                }
                            }
                            else
                            {
                                // Only a length change or a cached id missing from the reply
                                // counts as a change. Example: cache [x,y] with reply [y,x] is
                                // unchanged, while reply [x,y,z] raises an update through the
                                // length check.
                                var beChanged = true;
                                if (joinedUserIdsCache.Length == r.Result.items.Length)
                                {
                                    beChanged = false;
                                    for (var i=0; i<joinedUserIdsCache.Length; i++)
                                    {
                                        if (Array.IndexOf(r.Result.items, joinedUserIdsCache[i]) == -1)
                                        {
                                            beChanged = true;
                                        }
                                    }
                                }

                                if (beChanged)
                                {
                                    // The reply array is stored as the cache, and later polls
                                    // compare against it.
                                    joinedUserIdsCache = r.Result.items;
                                    callback.Invoke(UpdateStatusEvent(joinedUserIdsCache));
                                }
                            }
                        },
                        profile,
                        baseClient
                    );
                    
                    // The steps below always run in this order in one pass: leave, early complete,
                    // breakup, then the completion check.
                    if (cancel)
                    {
                        yield return OnetimeTokenRequestHelper<object>.Run(
                            session,
                            cb =>
                            {
                                var client = new Gs2MatchmakingClient(new OnetimeTokenGs2Credential(session.gs2Token));
                                return client.RoomLeaveGathering(
                                    cb,
                                    new RoomLeaveGatheringRequest()
                                        .WithAccessToken(session.accessToken)
                                        .WithMatchmakingName(config.matchmakingName)
                                        .WithGatheringId(gatheringId)
                                );
                            },
                            r =>
                            {
                                if (r.Error != null)
                                {
                                    callback.Invoke(new AsyncResult<RoomEvent>(
                                        null,
                                        r.Error
                                    ));
                                }
                                else
                                {
                                    // On a leave error status stays MATCHMAKING with cancel still
                                    // set, so the next pass tries the leave again.
                                    status = RoomStatus.NONE;
                                    callback.Invoke(CancelEvent());
                                }
                            },
                            profile,
                            baseClient
                        );
                    }
                    if (earlyComplete)
                    {
                        yield return OnetimeTokenRequestHelper<object>.Run(
                            session,
                            cb =>
                            {
                                var client = new Gs2MatchmakingClient(new OnetimeTokenGs2Credential(session.gs2Token));
                                return client.RoomEarlyCompleteGathering(
                                    cb,
                                    new RoomEarlyCompleteGatheringRequest()
                                        .WithAccessToken(session.accessToken)
                                        .WithMatchmakingName(config.matchmakingName)
                                        .WithGatheringId(gatheringId)
                                );
                            },
                            r =>
                            {
                                if (r.Error != null)
                                {
                                    callback.Invoke(new AsyncResult<RoomEvent>(
                                        null,
                                        r.Error
                                    ));
                                }
                                else
                                {
                                    // This sends the same pass on to the result read below.
                                    matchmakingComplete = true;
                                }
                            },
                            profile,
                            baseClient
                        );
                    }
                    if (breakingUp)
                    {
                        yield return OnetimeTokenRequestHelper<object>.Run(
                            session,
                            cb =>
                            {
                                var client = new Gs2MatchmakingClient(new OnetimeTokenGs2Credential(session.gs2Token));
                                return client.RoomBreakupGathering(
                                    cb,
                                    new RoomBreakupGatheringRequest()
                                        .WithAccessToken(session.accessToken)
                                        .WithMatchmakingName(config.matchmakingName)
                                        .WithGatheringId(gatheringId)
                                );
                            },
                            r =>
                            {
                                if (r.Error != null)
                                {
                                    callback.Invoke(new AsyncResult<RoomEvent>(
                                        null,
                                        r.Error
                                    ));
                                }
                                else
                                {
                                    // Setting 3 makes the completion check report a BREAKING_UP
                                    // failure rather than read the result variable.
                                    retryCount = 3;
                                    matchmakingComplete = true;
                                }
                            },
                            profile,
                            baseClient
                        );
                    }
                    if (matchmakingComplete)
                    {
                        // Example: three earlier passes with unparsable results leave retryCount
                        // at 3, so this pass fails the session and stops; at 2 the read is tried
                        // once more.
                        if (retryCount >= 3)
                        {
                            status = RoomStatus.NONE;
                            callback.Invoke(FailedEvent(ErrorReason.BREAKING_UP));
                            yield break;
                        }
                        // The result is read from the player's own variable and parsed as JSON
                        // into the matchmaking model before it is wrapped.
                        yield return OnetimeTokenRequestHelper<GetMyVariableResult>.Run(
                            session,
                            cb =>
                            {
                                var client = new Gs2VariableClient(new OnetimeTokenGs2Credential(session.gs2Token));
                                return client.GetMyVariable(
                                    cb,
                                    new GetMyVariableRequest()
                                        .WithAccessToken(session.accessToken)
                                        .WithVariableName("gs2-matchmaking-result")
                                );
                            },
                            r =>
                            {
                                // A read error leaves retryCount and status as they are; a later
                                // pass reads again only if completion is detected again.
                                if (r.Error != null)
                                {
                                    callback.Invoke(new AsyncResult<RoomEvent>(
                                        null,
                                        r.Error
                                    ));
                                }
                                else
                                {
                                    try
                                    {
                                        var gathering = JsonMapper.ToObject<Gs2.Matchmaking.Model.Gathering>(r.Result.value);
                                        status = RoomStatus.NONE;
                                        callback.Invoke(CompleteEvent(new Gathering(gathering)));
                                    }
                                    catch (Exception e)
                                    {
                                        // A parse failure is counted and no event is sent, so the
                                        // session stays in MATCHMAKING.
                                        retryCount++;
                                    }
                                }
                            },
                            profile,
                            baseClient
                        );
                    }
                }
            }
            finally
            {
                // Clears the guard only in the pass that set it, including after an early yield
                // break, so later Dispatch calls are not blocked and a rejected pass frees nothing.
                lock (this) {
                    if (entered)
                    {
                        running = false;
                    }
                }
            }
        }

        /// <summary>
        /// Each event helper calls the config's handler before returning the result for the
        /// Dispatch callback, so the handler runs first.
        /// </summary>
        private AsyncResult<RoomEvent> CreateEvent(string gatheringId)
        {
            if (config.handler != null)
            {
                config.handler.Create(gatheringId);
            }
            return new AsyncResult<RoomEvent>(
                new RoomEvent
                {
                    Type = EventType.CREATE,
                    GatheringId = gatheringId
                },
                null
            );
        }
        
        private AsyncResult<RoomEvent> JoinEvent(string gatheringId)
        {
            if (config.handler != null)
            {
                config.handler.Join(gatheringId);
            }
            return new AsyncResult<RoomEvent>(
                new RoomEvent
                {
                    Type = EventType.JOIN,
                    GatheringId = gatheringId
                },
                null
            );
        }
        
        private AsyncResult<RoomEvent> UpdateStatusEvent(string[] joinedUserIds)
        {
            if (config.handler != null)
            {
                config.handler.UpdateStatus(joinedUserIds);
            }
            return new AsyncResult<RoomEvent>(
                new RoomEvent
                {
                    Type = EventType.UPDATE_STATUS,
                    JoinedUserIds = joinedUserIds
                },
                null
            );
        }
        
        /// <summary>
        /// Sets status to NONE, so a new Create or Join is accepted after completion.
        /// </summary>
        private AsyncResult<RoomEvent> CompleteEvent(Gathering gathering)
        {
            if (config.handler != null)
            {
                config.handler.Complete(gathering);
            }
            status = RoomStatus.NONE;
            return new AsyncResult<RoomEvent>(
                new RoomEvent
                {
                    Type = EventType.COMPLETE,
                    Gathering = gathering
                },
                null
            );
        }
        
        /// <summary>
        /// Ends the session with status NONE after passing the reason to the handler.
        /// </summary>
        private AsyncResult<RoomEvent> FailedEvent(ErrorReason reason)
        {
            if (config.handler != null)
            {
                config.handler.Failed(reason);
            }
            status = RoomStatus.NONE;
            return new AsyncResult<RoomEvent>(
                new RoomEvent
                {
                    Type = EventType.FAILED,
                    Reason = reason
                },
                null
            );
        }
        
        /// <summary>
        /// Reached only through a successful leave request, which ends the session with status
        /// NONE.
        /// </summary>
        private AsyncResult<RoomEvent> CancelEvent()
        {
            if (config.handler != null)
            {
                config.handler.CancelAccept();
            }
            status = RoomStatus.NONE;
            return new AsyncResult<RoomEvent>(
                new RoomEvent
                {
                    Type = EventType.CANCEL_ACCEPT
                },
                null
            );
        }
    }
}
