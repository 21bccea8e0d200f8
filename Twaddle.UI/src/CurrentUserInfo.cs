/*
 * Holds the signed-in account's profile in static fields, filled by verifying the OAuth token and
 * secret stored in AppSettings. ReloadInfo verifies synchronously. ReloadInfoAsync queues the
 * check on the command queue, and its callbacks pause and retry after a failure or exception until
 * the attempt limit, then report through the caller's success or failure handler. A successful
 * check also puts the user into the shared user cache. Info copies the current fields and
 * credentials into an IUserInfo snapshot.
 */
using System;
using Twaddle.Interface;
using Twaddle.Interface.Twitter;
using Twaddle.UI.MiniDI;
using Twaddle.UI.Utilities;

namespace Twaddle.UI
{
    static class CurrentUserInfo
    {
        #region Variable Declarations

        public delegate void ReloadInfoSuccessHandler(IUser user);
        public delegate void ReloadInfoFailureHandler();

        #endregion

        #region Constants and Readonly Declarations

        /// <summary>
        /// Refresh gives up once Attempt reaches this value, so an info with Attempt 1 gets at most
        /// two queued verifications.
        /// </summary>
        private const int kMaxAttempts = 3;
        /// <summary>
        /// Milliseconds to sleep before each retry.
        /// </summary>
        private const int kFailSnoozeInterval = 3000;

        #endregion

        #region Class Methods

        /// <summary>
        /// Overloads without a handler substitute no-op handlers, so the callbacks can always
        /// invoke both without null checks.
        /// </summary>
        public static void ReloadInfoAsync()
        {
            ReloadInfoAsync(NopSuccessHandler, NopFailureHandler);
        }

        public static void ReloadInfoAsync(ReloadInfoSuccessHandler success)
        {
            ReloadInfoAsync(success, NopFailureHandler);
        }

        public static void ReloadInfoAsync(ReloadInfoFailureHandler failure)
        {
            ReloadInfoAsync(NopSuccessHandler, failure);
        }

        public static void ReloadInfoAsync(
            ReloadInfoSuccessHandler success,
            ReloadInfoFailureHandler failure)
        {
            Refresh(new PeriodicUpdater.UpdateInfo(1, success, failure));
        }

        /// <summary>
        /// Verifies on the calling thread and blocks until done. On failure the fields keep their
        /// previous values and nothing is reported. Unlike Refresh, it does not check for empty
        /// credentials first.
        /// </summary>
        public static void ReloadInfo()
        {
            string authToken   = AppSettings.Get<string>("AuthToken");
            string authSecret  = AppSettings.Get<string>("AuthSecret");
            IUser user = null;

            VerifyCredentials command =
                new VerifyCredentials(MiniDI.Container.Resolver, authToken, authSecret);

            if (command.Perform(out user))
            {
                PopulateFields(user);
            }
        }

        /// <summary>
        /// Later reloads change the static fields but not an IUserInfo already returned.
        /// </summary>
        public static IUserInfo Info()
        {
            return new UserInfo(
                AppSettings.Get<string>("AuthToken"),
                AppSettings.Get<string>("AuthSecret"),
                Id,
                ScreenName,
                Name,
                User);
        }

        #endregion

        #region Private

        /// <summary>
        /// Re-entered from the failure and exception callbacks with the same info, whose Attempt
        /// they have already raised by one.
        /// </summary>
        private static void Refresh(PeriodicUpdater.UpdateInfo info)
        {
            if (info.Attempt < kMaxAttempts)
            {
                string authToken  = AppSettings.Get<string>("AuthToken");
                string authSecret = AppSettings.Get<string>("AuthSecret");

                // With no stored credentials, the request is signalled and reported as failed, so
                // a caller waiting on the handlers is released.
                if (!String.IsNullOrEmpty(authToken) &&
                    !String.IsNullOrEmpty(authSecret))
                {
                    VerifyCredentials command =
                        new VerifyCredentials(MiniDI.Container.Resolver, authToken, authSecret);

                    ICommandQueue queue = MiniDI.Container.Resolver.Resolve<ICommandQueue>();
                    // The info travels as the command's state and comes back as the data argument
                    // of whichever callback the queue invokes.
                    queue.Queue(
                        new PowerCommand<IUser>(command, true, true),
                        info, //state
                        VerifyUserSuccess,
                        VerifyUserFailure,
                        VerifyUserException);
                }
                else
                {
                    // just signal that we're done and return the NULLs
                    info.Signal();
                    info.Failure();
                }
            }
            else
            {
                // bail.
                info.Signal();
                // Reached when Attempt is 3 or more, for example after two failed tries that
                // started from Attempt 1.
                info.Failure();
            }
        }

        /// <summary>
        /// Expects a non-null user. The cache entry is keyed by user.Id, the same value stored in
        /// Id.
        /// </summary>
        private static void PopulateFields(IUser user)
        {
            // fill our fields in
            Id = user.Id;
            Name = user.Name;
            ScreenName = user.ScreenName;
            User = user;

            Container.Resolver.Resolve<ICache<long, IUser>>().Insert(user.Id, user);
        }

        private static void NopSuccessHandler(IUser user)
        {
        }

        private static void NopFailureHandler()
        {
        }

        #endregion

        /// <summary>
        /// -1 and empty strings remain until a verification succeeds, and nothing resets them
        /// afterwards.
        /// </summary>
        public static long Id = -1;
        public static string Name = String.Empty;
        public static string ScreenName = String.Empty;
        public static IUser User = null;

        #region Command Callbacks

        /// <summary>
        /// Fields are populated before data.Success runs, so the success handler can read the new
        /// values.
        /// </summary>
        private static void VerifyUserSuccess(
            ICommand<IUser> command, PeriodicUpdater.UpdateInfo data, IUser result)
        {
            // signal that we're good, populate our fields and return our user
            data.Signal();
            PopulateFields(result);
            data.Success(result);
        }

        private static void VerifyUserFailure(ICommand<IUser> command, PeriodicUpdater.UpdateInfo data)
        {
            // try again up to 3 times or until success
            data.Attempt = data.Attempt + 1;
            // Blocks the thread running this callback for three seconds before the retry.
            System.Threading.Thread.Sleep(kFailSnoozeInterval);
            Refresh(data);
        }

        private static void VerifyUserException(
            ICommand<IUser> command, PeriodicUpdater.UpdateInfo data, Exception ex)
        {
            // Logs the exception, then retries exactly as for a plain failure.
            Container.Resolver.Resolve<ILogger>().WriteException(ex, "Exception attempting to verify user credentials");
            
            // try again up to 3 times or until success
            data.Attempt = data.Attempt + 1;
            System.Threading.Thread.Sleep(kFailSnoozeInterval);
            Refresh(data);
        }

        #endregion

        #region Nested Classes

        /// <summary>
        /// Fixed copy of the values passed in; nothing updates it afterwards.
        /// </summary>
        public class UserInfo 
            : IUserInfo
        {
            private string           fToken;
            private string           fSecret;
            private long             fId;
            private string           fScreenName;
            private string           fName;
            private IUser            fUser;

            public UserInfo(
                string token,
                string secret,
                long id,
                string screenName,
                string name,
                IUser user)
            {
                fToken = token;
                fSecret = secret;
                fId = id;
                fScreenName = screenName;
                fName = name;
                fUser = user;
            }

            #region IUserInfo Members

            public string OAuthToken
            {
                get { return fToken; }
            }

            public string OAuthSecret
            {
                get { return fSecret; }
            }

            public long Id
            {
                get { return fId; }
            }

            public string ScreenName
            {
                get { return fScreenName; }
            }

            public string Name
            {
                get { return fName; }
            }

            public IUser User
            {
                get { return fUser; }
            }

            #endregion
        }

        #endregion
    }
}
