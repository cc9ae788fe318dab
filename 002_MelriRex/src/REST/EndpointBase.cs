/*
 * Runs one HTTP request per instance and hands the parsed XML reply, or an error, to a consumer
 * through the SynchronizationContext captured at construction. DoRequest queues the work on the
 * thread pool. PUT and POST first write their body through the subclass's SendRequestData, and the
 * response callback trims the body to its XML before parsing it. Failures go through
 * handleWebException, which can retry after a login or route the instance into a shared connection
 * check. That check runs one test request or dialog at a time under a static semaphore, parks
 * other endpoints in a static queue, and on success retries them or offers a server-problem
 * dialog.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Linq;

using CadCore;
using Framework;
using MelriRex.Forms;
using Dispatcher = System.Windows.Threading.Dispatcher;
using System.Web;
using System.Threading;

namespace MelriRex.REST
{
	public abstract class EndpointBase
	{
        private const int _checkConnectionTimerInterval = 30000;

		/// <summary>
		/// Subclasses combine this with paths such as "/api/user"; a relative URI that starts with
		/// '/' replaces any path the base domain carries.
		/// </summary>
		public static Uri MelriRexURL = new Uri(BrandUtils.APIDomain);
        /// <summary>
        /// Count of one, so only one connection check or connection dialog is in flight at a time.
        /// It is taken on one thread and released on another (a test callback or the UI thread), so
        /// a thread-affine lock could not serve here.
        /// </summary>
        private static SemaphoreSlim _checkConnectionSemaphore = new SemaphoreSlim(1);
        /// <summary>
        /// Endpoints waiting for the connection check. The timer adds null entries, which every
        /// loop skips. Each path that ends a check drains the whole queue.
        /// </summary>
        private static ConcurrentQueue<EndpointBase> _checkConnectionQueue = new ConcurrentQueue<EndpointBase>();
        /// <summary>
        /// Created stopped, because the due time is Infinite. InternetConnectionDown starts it and
        /// InternetConnectionUp stops it; each tick runs CheckConnection with a null state.
        /// </summary>
        private static Timer _checkConnectionTimer = new Timer(CheckConnection, null, System.Threading.Timeout.Infinite, _checkConnectionTimerInterval);

		/// <summary>
		/// The consumer is always invoked with Send on this context, so the callback runs on the
		/// constructing thread's context and the worker thread blocks until it returns.
		/// </summary>
		protected SynchronizationContext SyncContext;
		protected HttpWebRequest Request;
		/// <summary>
		/// Per-request copy of the shared CadFramework.Cookies, so adding to it does not touch the
		/// shared set.
		/// </summary>
		protected CookieContainer Cookies = new CookieContainer();
		protected SendOrPostCallback Consumer;
		protected object State;

		private bool _setCookies;
		/// <summary>
		/// When true, a successful response replaces CadFramework.Cookies with that response's
		/// cookies, and later requests copy those.
		/// </summary>
		public bool SetCookies
		{
			get { return _setCookies; }
			set { _setCookies = value; }
		}
		private bool _ignoreErrors;
		/// <summary>
		/// When true, every failure reaches the consumer as a response with no XML and no error,
		/// and no dialog or retry is attempted.
		/// </summary>
		public bool IgnoreErrors
		{
			get { return _ignoreErrors; }
			set { _ignoreErrors = value; }
		}
		/// <summary>
		/// Set when a failure is not a ConnectFailure. If the connection test then succeeds, the
		/// endpoint gets the server-problem dialog instead of a silent retry.
		/// </summary>
		private bool _failedEndpoint;

		/// <summary>
		/// Only prepares the request. Subclass constructors call DoRequest after storing their own
		/// fields, because SendRequestData later reads those fields on a pool thread.
		/// </summary>
		public EndpointBase(Uri endPoint, string method, string contentType, SendOrPostCallback consumer, object state)
		{
			try
			{
				// Cleared again on success and in each failure path that reports to the consumer.
				EndpointServices.ServiceActive = true;
				SyncContext = SynchronizationContext.Current;
				Consumer = consumer;
				State = state;

                if (CadFramework.Cookies != null)
                    foreach (Cookie c in CadFramework.Cookies)
                        Cookies.Add(c);

				// Errors here, such as an unsupported URI scheme, are caught below and reported
				// through the same handlers as network errors.
				Request = (HttpWebRequest)WebRequest.Create(endPoint);
				Request.CookieContainer = Cookies;
				Request.Method = method;
				// Tell the server we will accept a gzipped response. Saves Bandwith.
				Request.AutomaticDecompression = DecompressionMethods.GZip;

				if (!string.IsNullOrEmpty(contentType))
					Request.ContentType = contentType;
			}
			catch (WebException webEx)
			{
				handleWebException(webEx);
			}
			catch (Exception ex)
			{
				handleException(ex);
			}
		}

		protected void DoRequest()
		{
		    // Returns at once; the outcome arrives only through the consumer callback.
		    System.Threading.ThreadPool.QueueUserWorkItem(DoRequestThreaded, this);
		}

        private static void DoRequestThreaded(object state)
        {
            EndpointBase endpoint = (EndpointBase)state;
            try
            {
                // While the connection is considered down, nothing is sent. The endpoint joins the
                // check queue and is re-sent by DoRequest if the test request succeeds. The check
                // blocks on the semaphore, which is acceptable because this runs on a pool thread.
                if (EndpointServices.NoInternet)
                {
                    CheckConnection(endpoint);
                    return;
                }

                // A new attempt is heading to the network, so an earlier "cancel" on the
                // no-internet dialog must not make this request's failures skip the dialog.
                EndpointServices.CanceledNoInternet = false;

                // Only these two methods write a body; DELETE and GET go straight to the response
                // even when a content type is set.
                if (endpoint.Request.Method == "PUT" || endpoint.Request.Method == "POST")
                    endpoint.Request.BeginGetRequestStream(GetRequestStreamCallback, endpoint);
                else
                    endpoint.Request.BeginGetResponse(GetResponseCallback, endpoint);
            }
            catch (WebException webEx)
            {
                endpoint.handleWebException(webEx);
            }
            catch (Exception ex)
            {
                endpoint.handleException(ex);
            }
        }

		/// <summary>
		/// A sent HttpWebRequest cannot be sent again, so a new one is built with the same URI,
		/// method and content type. Cookies are reloaded from CadFramework.Cookies so a login that
		/// just happened is used. No other request settings carry over.
		/// </summary>
		protected void RedoRequest()
		{
			try
			{
                Cookies = new CookieContainer();
		        if (CadFramework.Cookies != null)
		            foreach (Cookie c in CadFramework.Cookies)
		                Cookies.Add(c);

			    Uri uri = Request.RequestUri;
                string method = Request.Method;
                string contentType = Request.ContentType;
                Request = (HttpWebRequest)WebRequest.Create(uri);
			    Request.CookieContainer = Cookies;
                Request.Method = method;
                // Tell the server we will accept a gzipped response. Saves Bandwith.
                Request.AutomaticDecompression = DecompressionMethods.GZip;

                if (!string.IsNullOrEmpty(contentType))
                    Request.ContentType = contentType;

                DoRequest();
			}
			catch (WebException webEx)
			{
				handleWebException(webEx);
			}
			catch (Exception ex)
			{
				handleException(ex);
			}
		}

		protected abstract void SendRequestData(Stream stream);
		
		/// <summary>
		/// The stream is disposed before BeginGetResponse, so SendRequestData must write the whole
		/// body in one call.
		/// </summary>
		private static void GetRequestStreamCallback(IAsyncResult result)
		{
			EndpointBase endpoint = (EndpointBase)result.AsyncState;
			try
			{
				using (Stream stream = endpoint.Request.EndGetRequestStream(result))
				{
					endpoint.SendRequestData(stream);
				}

				endpoint.Request.BeginGetResponse(GetResponseCallback, result.AsyncState);
			}
			catch (WebException webEx)
			{
				endpoint.handleWebException(webEx);
			}
			catch (Exception ex)
			{
				endpoint.handleException(ex);
			}
		}

		private static void GetResponseCallback(IAsyncResult result)
		{
			EndpointBase endpoint = (EndpointBase)result.AsyncState;
			XElement xResponse = null;
			try
			{
				HttpWebResponse httpResponse = (HttpWebResponse)endpoint.Request.EndGetResponse(result);
				string response = "";

				using (Stream stream = httpResponse.GetResponseStream())
				{
					//This is to get the actual xml response from the return string
					using (StreamReader read = new StreamReader(stream))
						response = read.ReadToEnd();
					// Keeps the text from the first '<' to the '>' that closes the last tag. For
					// "ok <a><b/></a> end": i is 3, temp becomes "<a><b/></a> end", j points at
					// "</a>", and the cut yields "<a><b/></a>". If no '>' follows the last '<',
					// the cut is empty and XElement.Parse throws into handleException.
					int i = response.IndexOf('<');
					if (i >= 0)
					{
						string temp = response.Substring(i);
						int j = temp.LastIndexOf('<');
						temp = temp.Substring(0, temp.IndexOf('>', j) + 1);
						xResponse = XElement.Parse(temp);
					}
				}

				// The shared cookies are replaced only after a response was read, so a failed
				// request never clears them.
				if (endpoint._setCookies)
				{
					CadFramework.Cookies = httpResponse.Cookies;
				}

				httpResponse.Close();
				EndpointServices.ServiceActive = false;

				// A body with no '<' leaves xResponse null, and then the consumer is not called at
				// all.
				if (endpoint.Consumer != null && xResponse != null)
                    endpoint.SyncContext.Send(endpoint.Consumer, new EndpointResponse(xResponse, endpoint.State, null));
			}
			catch (WebException webEx)
			{
				endpoint.handleWebException(webEx);
			}
			catch (Exception ex)
			{
				endpoint.handleException(ex);
			}
		}

		/// <summary>
		/// The checks run in priority order: IgnoreErrors, then HTTP status errors, then an earlier
		/// user cancel, then network failures that trigger the connection check.
		/// </summary>
		private void handleWebException(WebException ex)
		{
			if (_ignoreErrors)
			{
				EndpointServices.ServiceActive = false;
				if (Consumer != null)
                    SyncContext.Send(Consumer, new EndpointResponse(null, State, null));
			}
            else if (ex.Status == WebExceptionStatus.ProtocolError)
            {
                HttpWebResponse response = ex.Response as HttpWebResponse;
                // On a 401, a successful login dialog leads to a rebuilt request with fresh
                // cookies, and nothing is reported yet. Any other status error, or a refused
                // login, goes to the consumer with the exception.
                if (response != null && response.StatusCode == HttpStatusCode.Unauthorized && LoginDlg.Login(true))
                {
                    RedoRequest();
                    return;
                }

                if (Consumer != null)
                    SyncContext.Send(Consumer, new EndpointResponse(null, State, ex));
            }
            else if (EndpointServices.CanceledNoInternet)
            {
                if (Consumer != null)
                    SyncContext.Send(Consumer, new EndpointResponse(null, State, new WebException("No Internet Connection")));
            }
			else
			{
				try
				{
					// check if its an internet error.
					if(ex.Status == WebExceptionStatus.ConnectFailure)
					{
						EndpointServices.NoInternet = true;
						InternetConnectionDown();
						// Thrown on purpose so that the catch below runs the same dialog path as
						// other connection losses.
						throw new WebException("No Internet Connection", ex);
					}
					else
					{
						// Other statuses, such as a timeout, may mean the server and not the
						// network is at fault. The check tells the two apart and, if the network
						// is up, shows the server-problem dialog.
						_failedEndpoint = true;
						CheckConnection(this);
					}
				}
				catch(WebException)
				{
					EndpointServices.NoInternet = true;
					// Takes the same semaphore as CheckConnection, so the dialog never overlaps a
					// running check. checkInternetDialog releases it whichever button is chosen.
					_checkConnectionSemaphore.Wait();

					Dispatcher dispatcher = Application.Current.Dispatcher;
					// The dialog needs the UI thread, so it is marshalled there when this runs on
					// a network callback.
					if (dispatcher.CheckAccess())
						checkInternetDialog(this);
					else
						dispatcher.BeginInvoke(new CheckInternetDialogDelegate(checkInternetDialog), this);
				}
                catch (Exception)
                {
                    // Reports the original WebException, not the one caught here.
                    handleException(ex);
                }
			}
		}

        public delegate void CheckInternetDialogDelegate(EndpointBase inst);

        /// <summary>
        /// Carries the endpoint together with the test request, because the callback needs that
        /// request to call EndGetResponse.
        /// </summary>
        private class CheckConnectionData
        {
            public EndpointBase Inst { get; set; }
            public HttpWebRequest Request { get; set; }

            public CheckConnectionData(EndpointBase inst, HttpWebRequest request)
            {
                Inst = inst;
                Request = request;
            }
        }

        /// <summary>
        /// On retry, the semaphore is released and the endpoint re-enters CheckConnection on a pool
        /// thread. On cancel, the connection is marked down with CanceledNoInternet set, and inst
        /// plus every queued endpoint receive a "No Internet Connection" error before the semaphore
        /// is freed. Exceptions are swallowed, so a failure here leaves the semaphore held.
        /// </summary>
        private static void checkInternetDialog(EndpointBase inst)
        {
            try
            {
                InternetConnectionErrorDlg cd = new InternetConnectionErrorDlg();
                cd.Owner = Application.Current.MainWindow as MainWindow;
                if (cd.ShowDialog() ?? false)
                {
                    _checkConnectionSemaphore.Release();
                    ThreadPool.QueueUserWorkItem(CheckConnection, inst);
                }
                else
                {
                    EndpointServices.ServiceActive = false;
                    EndpointServices.CanceledNoInternet = true;
                    EndpointServices.NoInternet = true;
                    InternetConnectionDown();
                    // The do-while handles inst first, even when it is null, and then each
                    // endpoint still queued.
                    do
                    {
                        if(inst != null && inst.Consumer != null)
                            inst.SyncContext.Send(inst.Consumer, new EndpointResponse(null, inst.State, new WebException("No Internet Connection")));
                    } while (_checkConnectionQueue.TryDequeue(out inst));

                    _checkConnectionSemaphore.Release();
                }
            }
            catch { }
        }

        /// <summary>
        /// Shown on the UI thread when the connection test passed but the request had failed. Retry
        /// rebuilds and re-sends the request; otherwise the consumer gets a "Server Offline" error.
        /// The owner is set only while the main window is visible.
        /// </summary>
        private void serverProblemDialog()
        {
            try
            {
                ServerProblemDlg sd = new ServerProblemDlg();
                if (Application.Current.MainWindow.IsVisible)
                    sd.Owner = Application.Current.MainWindow as MainWindow;
                if (sd.ShowDialog() ?? false)
                {
                    RedoRequest();
                }
                else
                {
                    EndpointServices.ServiceActive = false;
                    if (Consumer != null)
                        SyncContext.Send(Consumer, new EndpointResponse(null, State, new WebException("Server Offline")));
                }
            }
            catch { }
        }
        
		/// <summary>
		/// With IgnoreErrors set, the consumer still hears that the request ended, but with a null
		/// error.
		/// </summary>
		private void handleException(Exception ex)
		{
			EndpointServices.ServiceActive = false;
			if (Consumer != null)
			{
				if (_ignoreErrors)
					SyncContext.Send(Consumer, new EndpointResponse(null, State, null));
				else
                    SyncContext.Send(Consumer, new EndpointResponse(null, State, ex));
			}
		}

        /// <summary>
        /// Enqueues before waiting, so an endpoint that arrives during a running check is served
        /// when that check drains the queue. After the wait, the oldest queued entry is taken, not
        /// necessarily this one. An empty queue means a previous holder already served everyone, so
        /// the semaphore is released and nothing is sent.
        /// </summary>
        private static void CheckConnection(object state)
        {
            EndpointBase endpoint = (EndpointBase)state;
            _checkConnectionQueue.Enqueue(endpoint);
            _checkConnectionSemaphore.Wait();

            if (!_checkConnectionQueue.TryDequeue(out endpoint))
            {
                _checkConnectionSemaphore.Release();
                return;
            }

            try
            {
                HttpWebRequest newRequest = (HttpWebRequest)WebRequest.Create(BrandUtils.InternetConnectionTestUrl);
                newRequest.Method = "GET";
                // The semaphore stays held until the callback or the exception path finishes.
                newRequest.BeginGetResponse(CheckConnectionResponseCallback, new CheckConnectionData(endpoint, newRequest));
            }
            catch(Exception)
            {
                HandleCheckConnectionException(endpoint);
            }
        }

        /// <summary>
        /// HttpWebRequest throws for error status codes, so a response returned here means the test
        /// URL answered with success.
        /// </summary>
        private static void CheckConnectionResponseCallback(IAsyncResult result)
        {
            CheckConnectionData data = (CheckConnectionData)result.AsyncState;
            EndpointBase endpoint = data.Inst;
            HttpWebRequest request = data.Request;

            try
            {
                HttpWebResponse httpResponse = (HttpWebResponse)request.EndGetResponse(result);
                httpResponse.Close();

                if (EndpointServices.NoInternet)
                {
                    EndpointServices.NoInternet = false;
                    InternetConnectionUp();
                }

                // The taken endpoint and every queued one are processed. Endpoints that failed for
                // a non-connection reason get the server-problem dialog; the rest are simply
                // re-sent.
                do
                {
                    if (endpoint != null)
                    {
                        if (endpoint._failedEndpoint)
                        {
                            Dispatcher dispatcher = Application.Current.Dispatcher;
                            if (dispatcher.CheckAccess())
                                endpoint.serverProblemDialog();
                            else
                                dispatcher.BeginInvoke(new Action(endpoint.serverProblemDialog));
                        }
                        else
                        {
                            endpoint.DoRequest();
                        }
                    }
                } while (_checkConnectionQueue.TryDequeue(out endpoint));

                _checkConnectionSemaphore.Release();
            }
            catch (Exception)
            {
                HandleCheckConnectionException(endpoint);
            }
        }

        /// <summary>
        /// After a user cancel, all waiting endpoints fail at once and the semaphore is freed.
        /// Otherwise the connection dialog is shown while the semaphore stays held, and the
        /// dialog's buttons release it.
        /// </summary>
        private static void HandleCheckConnectionException(EndpointBase inst)
        {
            if (EndpointServices.CanceledNoInternet)
            {
                EndpointServices.ServiceActive = false;
                do
                {
                    if (inst != null && inst.Consumer != null)
                        inst.SyncContext.Send(inst.Consumer, new EndpointResponse(null, inst.State, new WebException("No Internet Connection")));
                } while (_checkConnectionQueue.TryDequeue(out inst));

                _checkConnectionSemaphore.Release();
                return;
            }

            Dispatcher dispatcher = Application.Current.Dispatcher;
            if (dispatcher.CheckAccess())
                checkInternetDialog(inst);
            else
                dispatcher.BeginInvoke(new CheckInternetDialogDelegate(checkInternetDialog), inst);
        }

        // call these methods to manually notify that you are online or offline
        public static void InternetConnectionUp()
        {
            // Stops the periodic retest, then tells the rest of the application through the
            // mapper.
            _checkConnectionTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
            CadFramework.Mapper.SendMessage("InternetConnectionUp", null);
        }

        private static void InternetConnectionDown()
        {
            // First tick after 30 seconds, then every 30 seconds, until InternetConnectionUp stops
            // it.
            _checkConnectionTimer.Change(_checkConnectionTimerInterval, _checkConnectionTimerInterval);
            CadFramework.Mapper.SendMessage("InternetConnectionDown", null);
        }
	}
}
