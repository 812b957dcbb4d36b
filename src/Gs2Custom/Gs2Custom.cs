/*
 * Extends the GS2 client with a Money client whose calls build their own money requests and adapt
 * the results. Each method runs through OnetimeTokenRequestHelper with the caller's session and
 * two actions. The request action creates a Gs2MoneyClient and sends one request, and the response
 * action wraps the raw result as an AsyncResult of Gs2.Money.Wallet. The methods return
 * IEnumerator and have to be run as coroutines.
 */
using System.Collections;
using UnityEngine.Events;
using Gs2;
using Gs2.Util;
using Gs2.Core.Model;

namespace Gs2Custom
{
    public class Client : Gs2.Client
    {
        Gs2.Profile profile;
        private Money.Client customMoney;

        public Client (Gs2.Profile profile) : base(profile)
        {
            this.profile = profile;
        }

        public Money.Client CustomMoney {
            get
            {
                // Built once on first use, passing the same profile and this client, which
                // OnetimeTokenRequestHelper.Run later receives as profile and base client.
                return customMoney ?? (customMoney = new Money.Client (this.profile, this));
            }
        }
    }
}

namespace Gs2Custom.Money
{
    public class Client
    {
        Gs2.Profile profile;
        Gs2.Client baseClient;
        public Client (Gs2.Profile profile, Gs2.Client baseClient)
        {
            this.profile = profile;
            this.baseClient = baseClient;
        }
        /// <summary>
        /// Charges count units of the named money in the given slot and sends price and
        /// transactionId with the request.
        /// </summary>
        public IEnumerator ChargeWallet(
            UnityAction<AsyncResult<Gs2.Money.Wallet>> callback,
            GameSession session,
            string money,
            int slot,
            int count,
            double price,
            string transactionId, 
            string clientId,
            string clientSecret
        ) {
            yield return OnetimeTokenRequestHelper<Gs2.Money.Control.ChargeWalletResult>.Run(
                session,
                new RequestAction<Gs2.Money.Control.ChargeWalletResult>(
                    cb =>
                    {
                        // Unlike consume and verify, this request authenticates with the client id
                        // and secret passed in rather than the session's one-time token. It still
                        // sends the session access token.
                        var client = new Gs2.Money.Gs2MoneyClient(
                            new BasicGs2Credential(
                                clientId,
                                clientSecret
                            )
                        );
                        return client.ChargeWallet(
                            cb,
                            new Gs2.Money.Control.ChargeWalletRequest()
                                .WithAccessToken(session.accessToken)
                                .WithMoneyName(money)
                                .WithSlot(slot)
                                .WithCount(count)
                                .WithPrice(price)
                                .WithTransactionId(transactionId)
                        );
                    }
                ),
                new ResponseAction<AsyncResult<Gs2.Money.Control.ChargeWalletResult>>(r =>
                    {
                        // A null result becomes a null wallet, and any error is passed on
                        // unchanged, so the callback has to check Error before using Result.
                        callback.Invoke(
                            new AsyncResult<Gs2.Money.Wallet>(
                                r.Result == null ? null : new Gs2.Money.Wallet(r.Result.item),
                                r.Error
                            )
                        );
                    }
                ),
                this.profile,
                this.baseClient
            );
        }
        /// <summary>
        /// Consumes count units from the named money and slot; use and paidOnly are forwarded to
        /// the request exactly as given.
        /// </summary>
        public IEnumerator ConsumeWallet(
            UnityAction<AsyncResult<Gs2.Money.Wallet>> callback,
            GameSession session,
            string money,
            int slot,
            int count,
            int use,
            bool paidOnly
        ) {
            yield return OnetimeTokenRequestHelper<Gs2.Money.Control.ConsumeWalletResult>.Run(
                session,
                new RequestAction<Gs2.Money.Control.ConsumeWalletResult>(
                    cb =>
                    {
                        // Authenticates with the one-time token held in the session.
                        var client = new Gs2.Money.Gs2MoneyClient(
                            new OnetimeTokenGs2Credential(session.gs2Token)
                        );
                        return client.ConsumeWallet(
                            cb,
                            new Gs2.Money.Control.ConsumeWalletRequest()
                                .WithAccessToken(session.accessToken)
                                .WithMoneyName(money)
                                .WithSlot(slot)
                                .WithCount(count)
                                .WithUse(use)
                                .WithPaidOnly(paidOnly)
                        );
                    }
                ),
                new ResponseAction<AsyncResult<Gs2.Money.Control.ConsumeWalletResult>>(r =>
                    {
                        callback.Invoke(
                            new AsyncResult<Gs2.Money.Wallet>(
                                r.Result == null ? null : new Gs2.Money.Wallet(r.Result.item),
                                r.Error
                            )
                        );
                    }
                ),
                this.profile,
                this.baseClient
            );
        }
        /// <summary>
        /// Sends a store receipt for verification against the named money and slot. On success the
        /// callback gets the resulting wallet.
        /// </summary>
        public IEnumerator ReceiptCheck(
            UnityAction<AsyncResult<Gs2.Money.Wallet>> callback,
            GameSession session,
            string money,
            int slot,
            string receipt
        ) {
            // The callback shape is the same as for charge and consume, so callers can handle all
            // three alike.
            yield return OnetimeTokenRequestHelper<Gs2.Money.Control.VerifyResult>.Run(
                session,
                new RequestAction<Gs2.Money.Control.VerifyResult>(
                    cb =>
                    {
                        var client = new Gs2.Money.Gs2MoneyClient(
                            new OnetimeTokenGs2Credential(session.gs2Token)
                        );
                        return client.Verify(
                            cb,
                            new Gs2.Money.Control.VerifyRequest()
                                .WithAccessToken(session.accessToken)
                                .WithMoneyName(money)
                                .WithSlot(slot)
                                .WithReceipt(receipt)
                        );
                    }
                ),
                new ResponseAction<AsyncResult<Gs2.Money.Control.VerifyResult>>(r =>
                    {
                        callback.Invoke(
                            new AsyncResult<Gs2.Money.Wallet>(
                                r.Result == null ? null : new Gs2.Money.Wallet(r.Result.item),
                                r.Error
                            )
                        );
                    }
                ),
                this.profile,
                this.baseClient
            );
        }
    }
}
