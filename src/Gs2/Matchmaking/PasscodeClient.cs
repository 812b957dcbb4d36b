/*
 * Runs one passcode matchmaking session as a polled state machine. Create and Join only store the
 * config and move status out of NONE, so the caller must then run the Dispatch coroutine again and
 * again, and each run does the work for the current status. Cancel, Complete and BreakingUp only
 * raise flags, and a later MATCHMAKING pass turns them into server requests. In MATCHMAKING a pass
 * polls the joined users, acts on any raised flags, and once the session is complete reads the
 * result variable to build the Gathering. The complete, failed and cancel events all return status
 * to NONE, so the same instance accepts a new Create or Join afterwards.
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
    /// One instance holds the state of a single session at a time, and is reused once status is
    /// back at NONE.
    /// </summary>
    public class PasscodeClient
    {
        private Profile profile;
        private Gs2.Client baseClient;
        /// <summary>
        /// NONE means idle: Create and Join accept only NONE, while Cancel, Complete, BreakingUp
        /// and Dispatch throw NotStartMatchmakingException when they see it.
        /// </summary>
        private PasscodeStatus status;
        private PasscodeMatchmakingConfig config;
        /// <summary>
        /// Set only by Join and sent with the join request; on the create path the server-issued
        /// passcode goes to the caller through CreateEvent and is not stored here.
        /// </summary>
        private string passcode;
        /// <summary>
        /// Set when the create or join request succeeds; every MATCHMAKING-stage request names the
        /// gathering with it.
        /// </summary>
        private string gatheringId;
        /// <summary>
        /// The member list last reported through UpdateStatusEvent; each poll is compared against
        /// it so that an event fires only when membership changes.
        /// </summary>
        private string[] joinedUserIdsCache;
        /// <summary>
        /// Start time of the last pass that got past the interval check; Dispatch uses it to keep
        /// passes at least doneCheckInterval seconds apart.
        /// </summary>
        private DateTime lastPollingTime;
        /// <summary>
        /// Counts passes whose result variable could not be parsed; at 3 the completion step
        /// reports failure instead of reading again, and a successful breakup sets it straight to
        /// 3.
        /// </summary>
        private int retryCount;
        /// <summary>
        /// Guard, read and written under lock(this), that stops two Dispatch coroutines from
        /// running their requests at the same time.
        /// </summary>
        private bool running;
        /// <summary>
        /// These three flags are set by the public methods and only read inside Dispatch; Create
        /// and Join clear them for a new session.
        /// </summary>
        private bool cancel;
        private bool earlyComplete;
        private bool breakingUp;

        public PasscodeClient(Profile profile, Gs2.Client baseClient)
        {
            this.profile = profile;
            this.baseClient = baseClient;
            status = PasscodeStatus.NONE;
        }

        /// <summary>
        /// Sends no request; the create request goes out on a later Dispatch pass. Because
        /// lastPollingTime is set to now here, that first pass only proceeds once doneCheckInterval
        /// seconds have passed.
        /// </summary>
        public void Create(GameSession session, PasscodeMatchmakingConfig config)
        {
            if (status != PasscodeStatus.NONE)
            {
                throw new AlreadyStartMatchmakingException();
            }
            this.config = config;
            this.joinedUserIdsCache = new String[0];
            this.lastPollingTime = DateTime.Now;
            this.retryCount = 0;
            this.cancel = false;
            this.earlyComplete = false;
            this.breakingUp = false;
            status = PasscodeStatus.CREATE;
        }

        /// <summary>
        /// Like Create, but the passcode is kept for the join request that the next eligible
        /// Dispatch pass sends.
        /// </summary>
        public void Join(GameSession session, PasscodeMatchmakingConfig config, string passcode)
        {
            if (status != PasscodeStatus.NONE)
            {
                throw new AlreadyStartMatchmakingException();
            }
            this.config = config;
            this.passcode = passcode;
            this.joinedUserIdsCache = new String[0];
            this.lastPollingTime = DateTime.Now;
            this.retryCount = 0;
            this.cancel = false;
            this.earlyComplete = false;
            this.breakingUp = false;
            status = PasscodeStatus.JOIN;
        }

        /// <summary>
        /// In CREATE or JOIN state the next pass ends the session locally without a request; in
        /// MATCHMAKING it first asks the server to leave the gathering.
        /// </summary>
        public void Cancel(GameSession session)
        {
            if (status == PasscodeStatus.NONE)
            {
                throw new NotStartMatchmakingException();
            }
            cancel = true;
        }

        /// <summary>
        /// The next MATCHMAKING pass asks the server to complete the gathering early and, if that
        /// succeeds, goes on to read the result in the same pass.
        /// </summary>
        public void Complete(GameSession session)
        {
            if (status == PasscodeStatus.NONE)
            {
                throw new NotStartMatchmakingException();
            }
            earlyComplete = true;
        }

        /// <summary>
        /// The next MATCHMAKING pass asks the server to break up the gathering, and if that
        /// succeeds the pass reports Failed with BREAKING_UP.
        /// </summary>
        public void BreakingUp(GameSession session)
        {
            if (status == PasscodeStatus.NONE)
            {
                throw new NotStartMatchmakingException();
            }
            breakingUp = true;
        }

        /// <summary>
        /// Dispatch is an iterator, so the NONE check and its exception run when the coroutine is
        /// first advanced, not when Dispatch is called.
        /// </summary>
        public IEnumerator Dispatch(UnityAction<AsyncResult<PasscodeEvent>> callback, GameSession session)
        {
            if (status == PasscodeStatus.NONE)
            {
                throw new NotStartMatchmakingException();
            }
            // With doneCheckInterval 3, a pass started 1.5 seconds after the last one ends here at
            // once; one started 3 or more seconds later goes on.
            if ((DateTime.Now - lastPollingTime) < TimeSpan.FromSeconds(config.doneCheckInterval))
            {
                yield break;
            }
            // The timestamp is taken before the running guard, so a pass the guard turns away
            // still restarts the interval.
            lastPollingTime = DateTime.Now;
            var entered = false;
            try
            {
                // A second coroutine started while another is still waiting on a request leaves
                // here, so the same stage's request is not sent twice at once.
                lock (this) {
                    if (running)
                    {
                        yield break;
                    }
                    running = true;
                    entered = true;
                }
                if (status == PasscodeStatus.CREATE)
                {
                    // Nothing exists on the server yet, so the session ends locally; CancelEvent
                    // also sets status to NONE and calls the handler.
                    if (cancel)
                    {
                        status = PasscodeStatus.NONE;
                        callback.Invoke(CancelEvent());
                        yield break;
                    }
                    // If the request fails, status stays CREATE and the next pass sends the create
                    // request again.
                    yield return OnetimeTokenRequestHelper<PasscodeCreateGatheringResult>.Run(
                        session,
                        cb =>
                        {
                            var client = new Gs2MatchmakingClient(new OnetimeTokenGs2Credential(session.gs2Token));
                            return client.PasscodeCreateGathering(
                                cb,
                                new PasscodeCreateGatheringRequest()
                                    .WithAccessToken(session.accessToken)
                                    .WithMatchmakingName(config.matchmakingName)
                            );
                        },
                        r => {
                            if (r.Error != null)
                            {
                                callback.Invoke(new AsyncResult<PasscodeEvent>(
                                    null,
                                    r.Error
                                ));
                            }
                            else
                            {
                                // gatheringId is kept for polling, while the passcode from the
                                // reply is handed on through CreateEvent.
                                gatheringId = r.Result.item.gatheringId;
                                status = PasscodeStatus.MATCHMAKING;
                                callback.Invoke(CreateEvent(
                                    r.Result.item.passcode
                                ));
                            }
                        },
                        profile,
                        baseClient
                    );
                }
                else if (status == PasscodeStatus.JOIN)
                {
                    if (cancel)
                    {
                        status = PasscodeStatus.NONE;
                        callback.Invoke(CancelEvent());
                        yield break;
                    }
                    // If the request fails, status stays JOIN and the next pass retries with the
                    // same passcode.
                    yield return OnetimeTokenRequestHelper<PasscodeJoinGatheringResult>.Run(
                        session,
                        cb =>
                        {
                            var client = new Gs2MatchmakingClient(new OnetimeTokenGs2Credential(session.gs2Token));
                            return client.PasscodeJoinGathering(
                                cb,
                                new PasscodeJoinGatheringRequest()
                                    .WithAccessToken(session.accessToken)
                                    .WithMatchmakingName(config.matchmakingName)
                                    .WithPasscode(passcode)
                            );
                        },
                        r => {
                            if (r.Error != null)
                            {
                                callback.Invoke(new AsyncResult<PasscodeEvent>(
                                    null,
                                    r.Error
                                ));
                            }
                            else
                            {
                                gatheringId = r.Result.item.gatheringId;
                                status = PasscodeStatus.MATCHMAKING;
                                callback.Invoke(JoinEvent(
                                    r.Result.item.gatheringId
                                ));
                            }
                        },
                        profile,
                        baseClient
                    );
                }
                else if (status == PasscodeStatus.MATCHMAKING)
                {
                    // Local to this pass: it is set by a not-found poll or by a successful early
                    // complete or breakup, and decides whether the result variable is read below.
                    var matchmakingComplete = false;
                    
                    yield return OnetimeTokenRequestHelper<PasscodeDescribeJoinedUserResult>.Run(
                        session,
                        cb =>
                        {
                            var client = new Gs2MatchmakingClient(new OnetimeTokenGs2Credential(session.gs2Token));
                            return client.PasscodeDescribeJoinedUser(
                                cb,
                                new PasscodeDescribeJoinedUserRequest()
                                    .WithAccessToken(session.accessToken)
                                    .WithMatchmakingName(config.matchmakingName)
                                    .WithGatheringId(gatheringId)
                            );
                        },
                        r =>
                        {
                            if (r.Error != null)
                            {
                                // A not-found reply for the gathering is taken as matchmaking
                                // having finished, and leads to the result read below.
                                if (r.Error is NotFoundException)
                                {
                                    matchmakingComplete = true;
                                }
                                else
                                {
                                    // Any other error is passed to the callback as an error result.
                                    callback.Invoke(new AsyncResult<PasscodeEvent>(
                                        null,
                                        r.Error
                                    ));
                                }
                            }
                            else
                            {
                                // Membership counts as unchanged only if the lengths match and
                                // every cached id appears in the new list, so order does not
                                // matter. Example: cache [a,b] with reply [b,a] gives no event,
                                // while reply [a,c] gives an event because b is missing.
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
                                    // The server's array becomes the new cache, so later polls
                                    // compare against exactly what was reported.
                                    joinedUserIdsCache = r.Result.items;
                                    callback.Invoke(UpdateStatusEvent(joinedUserIdsCache));
                                }
                            }
                        },
                        profile,
                        baseClient
                    );
                    
                    // Within one pass the steps run in a fixed order: leave, early complete,
                    // breakup, then the completion check. The flags are not cleared here, only by
                    // the next Create or Join.
                    if (cancel)
                    {
                        yield return OnetimeTokenRequestHelper<object>.Run(
                            session,
                            cb =>
                            {
                                var client = new Gs2MatchmakingClient(new OnetimeTokenGs2Credential(session.gs2Token));
                                return client.PasscodeLeaveGathering(
                                    cb,
                                    new PasscodeLeaveGatheringRequest()
                                        .WithAccessToken(session.accessToken)
                                        .WithMatchmakingName(config.matchmakingName)
                                        .WithGatheringId(gatheringId)
                                );
                            },
                            r =>
                            {
                                if (r.Error != null)
                                {
                                    callback.Invoke(new AsyncResult<PasscodeEvent>(
                                        null,
                                        r.Error
                                    ));
                                }
                                else
                                {
                                    // If the leave request fails, status stays MATCHMAKING and
                                    // cancel stays set, so the next pass tries to leave again.
                                    status = PasscodeStatus.NONE;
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
                                return client.PasscodeEarlyCompleteGathering(
                                    cb,
                                    new PasscodeEarlyCompleteGatheringRequest()
                                        .WithAccessToken(session.accessToken)
                                        .WithMatchmakingName(config.matchmakingName)
                                        .WithGatheringId(gatheringId)
                                );
                            },
                            r =>
                            {
                                if (r.Error != null)
                                {
                                    callback.Invoke(new AsyncResult<PasscodeEvent>(
                                        null,
                                        r.Error
                                    ));
                                }
                                else
                                {
                                    // This lets the same pass continue to the completion check and
                                    // read the result at once.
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
                                return client.PasscodeBreakupGathering(
                                    cb,
                                    new PasscodeBreakupGatheringRequest()
                                        .WithAccessToken(session.accessToken)
                                        .WithMatchmakingName(config.matchmakingName)
                                        .WithGatheringId(gatheringId)
                                );
                            },
                            r =>
                            {
                                if (r.Error != null)
                                {
                                    callback.Invoke(new AsyncResult<PasscodeEvent>(
                                        null,
                                        r.Error
                                    ));
                                }
                                else
                                {
                                    // Setting 3 makes the completion check below report a
                                    // BREAKING_UP failure instead of reading the result variable.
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
                        // Example: after three passes with unparsable results retryCount is 3, so
                        // the next pass that reaches completion reports failure; after two it is 2
                        // and the read is tried again.
                        if (retryCount >= 3)
                        {
                            status = PasscodeStatus.NONE;
                            callback.Invoke(FailedEvent(ErrorReason.BREAKING_UP));
                        }
                        else
                        {
                            // The outcome is read from the player's own variable and parsed as
                            // JSON into the matchmaking model, then wrapped in a Gathering for the
                            // event.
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
                                    // A read error leaves retryCount and status unchanged; the
                                    // next pass reads again only if matchmakingComplete is set
                                    // again.
                                    if (r.Error != null)
                                    {
                                        callback.Invoke(new AsyncResult<PasscodeEvent>(
                                            null,
                                            r.Error
                                        ));
                                    }
                                    else
                                    {
                                        try
                                        {
                                            var gathering = JsonMapper.ToObject<Gs2.Matchmaking.Model.Gathering>(r.Result.value);
                                            status = PasscodeStatus.NONE;
                                            callback.Invoke(CompleteEvent(new Gathering(gathering)));
                                        }
                                        catch (Exception e)
                                        {
                                            // A parse failure is only counted, and no event is
                                            // sent; status stays MATCHMAKING for the next pass.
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
            }
            finally
            {
                // 印を立てたパスだけが外す (弾かれたパスは外さない)
                lock (this) {
                    if (entered)
                    {
                        running = false;
                    }
                }
            }
        }

        /// <summary>
        /// The event helpers call the config's handler first and then return the result for the
        /// Dispatch callback, so the handler sees each event before the callback does.
        /// </summary>
        private AsyncResult<PasscodeEvent> CreateEvent(string passcode)
        {
            if (config.handler != null)
            {
                config.handler.Create(passcode);
            }
            return new AsyncResult<PasscodeEvent>(
                new PasscodeEvent
                {
                    Type = EventType.CREATE,
                    Passcode = passcode
                },
                null
            );
        }
        
        private AsyncResult<PasscodeEvent> JoinEvent(string gatheringId)
        {
            if (config.handler != null)
            {
                config.handler.Join(gatheringId);
            }
            return new AsyncResult<PasscodeEvent>(
                new PasscodeEvent
                {
                    Type = EventType.JOIN,
                    GatheringId = gatheringId
                },
                null
            );
        }
        
        private AsyncResult<PasscodeEvent> UpdateStatusEvent(string[] joinedUserIds)
        {
            if (config.handler != null)
            {
                config.handler.UpdateStatus(joinedUserIds);
            }
            return new AsyncResult<PasscodeEvent>(
                new PasscodeEvent
                {
                    Type = EventType.UPDATE_STATUS,
                    JoinedUserIds = joinedUserIds
                },
                null
            );
        }
        
        /// <summary>
        /// Sets status to NONE, so the instance accepts a new session whichever code path reported
        /// completion.
        /// </summary>
        private AsyncResult<PasscodeEvent> CompleteEvent(Gathering gathering)
        {
            if (config.handler != null)
            {
                config.handler.Complete(gathering);
            }
            status = PasscodeStatus.NONE;
            return new AsyncResult<PasscodeEvent>(
                new PasscodeEvent
                {
                    Type = EventType.COMPLETE,
                    Gathering = gathering
                },
                null
            );
        }
        
        /// <summary>
        /// The failure path ends the session as well: status goes to NONE after the handler has
        /// been told the reason.
        /// </summary>
        private AsyncResult<PasscodeEvent> FailedEvent(ErrorReason reason)
        {
            if (config.handler != null)
            {
                config.handler.Failed(reason);
            }
            status = PasscodeStatus.NONE;
            return new AsyncResult<PasscodeEvent>(
                new PasscodeEvent
                {
                    Type = EventType.FAILED,
                    Reason = reason
                },
                null
            );
        }
        
        /// <summary>
        /// Used for a local cancel during CREATE or JOIN and for a successful leave during
        /// MATCHMAKING; both end with status NONE.
        /// </summary>
        private AsyncResult<PasscodeEvent> CancelEvent()
        {
            if (config.handler != null)
            {
                config.handler.CancelAccept();
            }
            status = PasscodeStatus.NONE;
            return new AsyncResult<PasscodeEvent>(
                new PasscodeEvent
                {
                    Type = EventType.CANCEL_ACCEPT
                },
                null
            );
        }
    }
}
