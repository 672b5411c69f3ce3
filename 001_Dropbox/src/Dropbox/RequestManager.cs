/*
 * Runs a Dropbox request with bounded retries and exponential backoff. Once the retries are used
 * up, it asks the user whether to keep trying. Failing threads coordinate through static state:
 * the first thread to reach the dialog becomes the master and shows it under a lock. Other threads
 * queue on that lock and then reuse the master's answer stored in _shouldRetry. The master gives
 * up its role when one of its requests succeeds, and Reset clears both fields.
 */
using System;
using System.Threading;
using ObsaDex.WPF;
using Dropbox;

namespace Dropbox
{
    static class RequestManager
    {
        /// <summary>
        /// The number of attempts per round; the last attempt skips the sleep and goes to the
        /// dialog.
        /// </summary>
        const int MaxRetries = 5;

	    static bool _shouldRetry;

	    /// <summary>
	    /// -1 means no thread currently owns the error dialog.
	    /// </summary>
	    static int _masterThreadId = -1;
        static readonly object ThreadLock = new object();

        public static void Reset()
        {
            _masterThreadId = -1;
            _shouldRetry = false;
        }

        /// <summary>
        /// Returns true as soon as the request runs without throwing. Returns false when the user
        /// declines to retry or no window is open to ask. A DropboxRestException other than the
        /// "Invalid JSON string" response is rethrown to the caller.
        /// </summary>
        public static bool DoRequest(Action request)
        {
            for (int i = 0; i < MaxRetries; ++i)
            {
                bool isLastRetry = (i == (MaxRetries - 1));
                try
                {
                    request();
	                if (_masterThreadId == Thread.CurrentThread.ManagedThreadId)
					{
						_masterThreadId = -1;
					}
	                return true;
                }
                catch (DropNet.Exceptions.DropboxRestException e)
                {
	                if (e.Response.ErrorMessage == "Invalid JSON string")
		                {
			                if (!isLastRetry)
				                {
					                // The backoff doubles with each attempt, plus up to one second
					                // of jitter: i = 0 waits 1000 to 2000 ms, and i = 3 waits 8000
					                // to 9000 ms.
					                Thread.Sleep((1 << i) * 1000 + new Random().Next(1001));
				                }
		                }
	                else
			                {
				                throw;
			                }
                }
				catch (System.Net.WebException) // timeout or something = need to try again
				{
                    if(!isLastRetry)
                    {
                        Thread.Sleep((1 << i) * 1000 + new Random().Next(1001));
                    }
                }
                catch (Exception)
                {

                    // Any other exception skips the remaining attempts and goes straight to the
                    // dialog.
                    isLastRetry = true;
                }

                // if we got here, we have a failure
                if (isLastRetry)
                {
                    ShowOrWaitForErrorMessageBox();
                    if (_shouldRetry)
                    {
                        // The loop's ++i runs next, so a retry resumes at i = 0 and allows
                        // MaxRetries more attempts.
                        i = -1; // reset loop counter
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            return false;
        }

        private static void ShowOrWaitForErrorMessageBox()
        {
            lock (ThreadLock)
            {
                // A thread other than the master skips the dialog and leaves _shouldRetry holding
                // the master's last answer.
                if (_masterThreadId == -1 || _masterThreadId == Thread.CurrentThread.ManagedThreadId)
                {
                    _masterThreadId = Thread.CurrentThread.ManagedThreadId;
                    if (CDropbox.HasOpenWindow())
                    {
                        // Invoke runs the dialog on the UI thread and blocks this thread until the
                        // user answers. Only a Button2 result counts as a retry.
                        CDropbox.UIThreadDispatcher.Invoke(new Action(() =>
                        {
	                        _shouldRetry = ErrorMessageBox.ShowMessageBox(Properties.Resources.ErrorFormTitleCommunicating,
	                                                                      Properties.Resources.ErrorDropboxCommunicatingHeader,
	                                                                      Properties.Resources.ErrorDropboxCommunicatingBody,
	                                                                      Properties.Resources.ButtonTextRetry) == ReturnType.Button2;
                        })); 
                    }
                    else
                    {
                        // With no open window there is nobody to ask, so the request is abandoned.
                        _shouldRetry = false;
                    }
	                if (!_shouldRetry)
	                {
		                CDropbox.CloseAllWindows();
	                }
                }
            }
        }
    }
}
