/*
 * Sends HTTP POST requests with HttpWebRequest and returns their results as text, deserialized
 * JSON, a saved file or a success flag. Most methods log failures through log4net and return an
 * empty or null result from their catch blocks. Requests built by the two CreateWebRequest helpers
 * carry a fixed user agent, a 5000 ms timeout and, unless a fresh container is asked for, the one
 * static cookie container. As a result, cookies received from login or a JSON call are sent again
 * on later calls. Methods that get a response record its numeric status as text in a per-instance
 * field, which GetStatusCode reads back, so the status is checked after a call on the same
 * instance. Multipart helpers build form bodies by hand from FormFile entries plus fixed extra
 * fields.
 */
using log4net;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Web;

namespace iNotePC_v3.util
{
    /// <summary>
    /// The only per-instance state is the last status code. The cookie container is static, so
    /// every instance shares it, and each constructor call replaces it for all of them.
    /// </summary>
    public class HttpClass
    {
        /// <summary>
        /// One log4net logger for the class, named after the declaring type.
        /// </summary>
        private static readonly log4net.ILog logger = log4net.LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Shared by all instances and set only in the constructor, so at least one HttpClass must
        /// be constructed before any request helper runs. Requests built with a fresh container do
        /// not send its cookies, but the JSON, download and timestamp methods still add their
        /// response cookies to it.
        /// </summary>
        private static CookieContainer cookie;
        /// <summary>
        /// Decimal text of the last HTTP status seen, such as "200" or "401". GetWebLogin sets it
        /// to null for a WebException without a response, and GetWebRequestJSON clears it to null
        /// before sending. Other methods write it only when a status is known, so a failure can
        /// leave a previous call's value in place.
        /// </summary>
        private string strStatusCode;
        private const string UserAgentName = "INOTE";

        /// <summary>
        /// Milliseconds, applied as HttpWebRequest.Timeout to every request built here;
        /// GetWebLogout lowers its own request to 1000 ms.
        /// </summary>
        public const int HTTP_TIMEOUT = 5000;

        /// <summary>
        /// Creating an instance discards cookies gathered through earlier instances, because the
        /// container is static.
        /// </summary>
        public HttpClass()
        {
            cookie = new CookieContainer();
        }
        /// <summary>
        /// Never returns null: null, empty or whitespace is normalised to string.Empty, so callers
        /// can compare the result with "200" directly.
        /// </summary>
        public string GetStatusCode()
        {
            if (string.IsNullOrWhiteSpace(strStatusCode))
            {
                strStatusCode = string.Empty;
            }
            return strStatusCode;
        }

        /// <summary>
        /// Builds a request for an already-parsed Uri with the shared container; only GetWebLogin
        /// uses it. The cast assumes an http or https address, since other schemes create a
        /// different WebRequest type.
        /// </summary>
        private static HttpWebRequest CreateWebRequest(Uri url)
        {
            HttpWebRequest webRequest = (HttpWebRequest)HttpWebRequest.Create(url);
            webRequest.UserAgent = UserAgentName;
            // The same static container is used for every request from this overload, so cookies
            // set at login are sent on later calls.
            webRequest.CookieContainer = cookie;
            // Covers GetResponse and GetRequestStream; reads from the response stream are governed
            // by ReadWriteTimeout instead.
            webRequest.Timeout = HTTP_TIMEOUT;
            return webRequest;
        }

        /// <summary>
        /// String overload used by most methods. Passing newCookie as true gives the request an
        /// empty container, so it sends no stored cookies.
        /// </summary>
        private static HttpWebRequest CreateWebRequest(string url, bool newCookie = false)
        {
            HttpWebRequest webRequest = (HttpWebRequest)WebRequest.Create(url);
            webRequest.UserAgent = UserAgentName;
            webRequest.CookieContainer = newCookie ? new CookieContainer() : cookie;
            webRequest.Timeout = HTTP_TIMEOUT;
            return webRequest;
        }

        /// <summary>
        /// Posts the credentials as a URL-encoded form body and returns the response text only for
        /// status 200, otherwise an empty string; the status is recorded for GetStatusCode.
        /// </summary>
        public string GetWebLogin(string url, string id, string pw)
        {
            string webResponse = string.Empty;

            HttpWebRequest reqWithCookies;
            HttpWebResponse resWithCookies;

            Stream respStream = null;
            StreamReader reader = null;

            UriBuilder builder = new UriBuilder(url);
            // Clearing the query strips any query string from the address, so the credentials
            // travel only in the body.
            builder.Query = string.Empty;
            // ParseQueryString on an empty string yields a collection whose ToString URL-encodes
            // keys and values. For example, id "a b" and pw "x&y" give
            // username=a+b&password=x%26y.
            NameValueCollection query = HttpUtility.ParseQueryString(string.Empty);
            query["username"] = id;
            query["password"] = pw;
            // ContentLength below is set from the byte count of this UTF-8 body, not from the
            // string length.
            byte[] formBytes = Encoding.UTF8.GetBytes(query.ToString());
            Uri uri = builder.Uri;

            try
            {
                reqWithCookies = CreateWebRequest(uri);
                reqWithCookies.Method = "POST";
                reqWithCookies.ContentType = "application/x-www-form-urlencoded; charset=UTF-8";
                reqWithCookies.ContentLength = formBytes.Length;

                // The body has to be written and the stream closed before GetResponse is called.
                using (Stream reqStream = reqWithCookies.GetRequestStream())
                {
                    reqStream.Write(formBytes, 0, formBytes.Length);
                }

                // Error statuses such as 401 or 500 do not reach the next line: HttpWebRequest
                // throws a WebException for them, which the catch below handles.
                resWithCookies = (HttpWebResponse)reqWithCookies.GetResponse();
                // A non-throwing status other than 200, such as 204, is only logged and leaves the
                // result empty.
                if (resWithCookies.StatusCode == HttpStatusCode.OK)
                {
                    respStream = resWithCookies.GetResponseStream();
                    // Decoded as UTF-8 regardless of any charset in the response headers.
                    reader = new StreamReader(respStream, Encoding.UTF8);
                    webResponse = reader.ReadToEnd();

                    reqWithCookies.Abort();
                }
                else
                {
                    logger.Error("서버로부터 비정상 메세지 수신 Error Code [" + resWithCookies.StatusCode.ToString() + "]");
                }
                // Recorded for 200 and for other non-throwing statuses alike.
                strStatusCode = ((int)resWithCookies.StatusCode).ToString();
            }
            catch (WebException wex)
            {
                logger.Error("WebLogin failed", wex);
                // A WebException with a response is a protocol error. Its code is logged and
                // stored, and the response is closed to release the connection.
                if (wex.Response != null)
                {
                    logger.Error("Status Code : " + ((int)((HttpWebResponse)wex.Response).StatusCode).ToString());
                    logger.Error("Status Description : " + ((HttpWebResponse)wex.Response).StatusDescription);
                    strStatusCode = ((int)((HttpWebResponse)wex.Response).StatusCode).ToString();
                    wex.Response.Close();
                }
                else
                {
                    // No response, as with a timeout or a failed connection, stores null, which
                    // GetStatusCode reports as an empty string.
                    strStatusCode = null;
                }

            }
            catch (Exception ex)
            {
                // Other failures are only logged; the status field keeps whatever value it had
                // before.
                logger.Error("WebLogin Exception", ex);
            }
            finally
            {
                // The reader and stream are opened only on the 200 path, so they are closed here
                // to release them on every exit.
                if (reader != null)
                {
                    reader.Close();
                }
                if (respStream != null)
                {
                    respStream.Close();
                }
            }

            return webResponse;
        }

        /// <summary>
        /// Sends an empty POST to the logout address with the stored cookies. It returns true
        /// whenever any non-throwing response comes back, whatever its status, and false on errors.
        /// </summary>
        public bool GetWebLogout(string url)
        {
            bool result = false;
            HttpWebRequest reqWithCookies;
            HttpWebResponse resWithCookies;

            try
            {
                reqWithCookies = CreateWebRequest(url, false);
                reqWithCookies.Method = "POST";
                reqWithCookies.ContentType = "application/x-www-form-urlencoded; charset=UTF-8";
                // A shorter 1000 ms timeout replaces the 5000 ms default for this call only.
                reqWithCookies.Timeout = 1000;
            }
            catch (Exception ex)
            {
                logger.Error("WEB-Logout request error", ex);
                // Setting null skips the response step below, so a failure while building the
                // request ends in false without sending anything.
                reqWithCookies = null;
                result = false;
            }

            if (reqWithCookies != null)
            {
                try
                {
                    resWithCookies = (HttpWebResponse)reqWithCookies.GetResponse();
                    strStatusCode = ((int)resWithCookies.StatusCode).ToString();
                    resWithCookies.Close();
                    result = true;
                }
                catch (WebException wex)
                {
                    logger.Error("WebLogout response error", wex);
                    // 500 is the fallback recorded when the failure has no response, such as a
                    // timeout; a protocol error overwrites it with the real code.
                    strStatusCode = "500";
                    if (wex != null && wex.Response != null)
                        strStatusCode = Convert.ToString((int)((HttpWebResponse)wex.Response).StatusCode);
                    result = false;
                }
                catch (Exception ex)
                {
                    logger.Error("WebLogout response Exception", ex);
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Request Json From Server
        /// </summary>
        public T RequestJson<T>(string url, string postParam, bool bNewCookie) where T : data.ServerResponseBase
        {
            // Posts postParam as a JSON body and deserializes whatever text came back into T with
            // Json.NET. When parsing fails, the result stays default(T), which is null because T
            // is a class derived from data.ServerResponseBase.
            string webResponse = string.Empty;
            try
            {
                // When bNewCookie is true, the request sends no stored cookies, yet response
                // cookies are still merged into the shared container below.
                HttpWebRequest reqWithCookies = CreateWebRequest(url, bNewCookie);
                reqWithCookies.Method = "POST";
                reqWithCookies.ContentType = "application/json; charset=UTF-8";
                // Keep-alive lets later requests to the same host reuse the connection.
                reqWithCookies.KeepAlive = true;

                using (StreamWriter swJSONPrepare = new StreamWriter(reqWithCookies.GetRequestStream()))
                {
                    // A blank postParam sends an empty body; the request stream is still opened
                    // and closed so the POST can proceed.
                    if (!string.IsNullOrWhiteSpace(postParam))
                    {
                        swJSONPrepare.Write(postParam);
                        swJSONPrepare.Flush();
                    }
                    swJSONPrepare.Close();
                }

                using (HttpWebResponse webRes = reqWithCookies.GetResponse() as HttpWebResponse)
                {
                    // HaveResponse confirms that a response arrived before its cookies and body
                    // are used.
                    if (reqWithCookies.HaveResponse && webRes != null)
                    {
                        // Merges the response cookies so that later calls through the shared
                        // container send them.
                        cookie.Add(webRes.Cookies);
                        using (StreamReader sr = new StreamReader(webRes.GetResponseStream()))
                        {
                            webResponse = sr.ReadToEnd();
                        }
                        reqWithCookies.Abort();
                    }
                    else
                    {
                        logger.Error("서버로부터 비정상 메세지 수신 Error Code [" + webRes.StatusCode.ToString() + "]");
                    }
                    // Recorded after the branch, so a status is stored even when the body was not
                    // read.
                    strStatusCode = ((int)webRes.StatusCode).ToString();
                }
            }
            catch (WebException wex)
            {
                logger.Error("WebResponseJSON WebException. requestUrl = " + url, wex);

                if (wex.Response != null)
                {
                    // Protocol errors keep their code; failures without a response leave the field
                    // unchanged.
                    strStatusCode = ((int)((HttpWebResponse)wex.Response).StatusCode).ToString();
                }
            }
            catch (Exception ex)
            {
                logger.Error("WebResponseJSON Exception ", ex);
            }

            var returnData = default(T);

            try
            {
                // Also runs after a transport failure, when webResponse is still an empty string.
                returnData = JsonConvert.DeserializeObject<T>(webResponse);
            }
            catch (Exception je)
            {
                // The raw text is logged so a malformed reply can be inspected; returnData stays
                // default(T).
                logger.Error($"error while converting json[{webResponse}]", je);
            }

            return returnData;
        }

        /// <summary>
        /// Same exchange as RequestJson, but it returns the raw response text, which is empty after
        /// any failure.
        /// </summary>
        public string GetWebRequestJSON(string url, string param, bool bNewCookie = false)
        {
            string responseString = string.Empty;
            try
            {
                // Cleared first so that a failure without a response leaves null, which
                // GetStatusCode reports as empty, instead of a previous call's code.
                strStatusCode = null;

                HttpWebRequest webRequest = CreateWebRequest(url, bNewCookie);
                webRequest.Method = "POST";
                webRequest.ContentType = "application/json; charset=UTF-8";
                webRequest.KeepAlive = true;

                using (StreamWriter swJSONPrepare = new StreamWriter(webRequest.GetRequestStream()))
                {
                    if (!string.IsNullOrWhiteSpace(param))
                    {
                        swJSONPrepare.Write(param);
                        swJSONPrepare.Flush();
                    }
                    swJSONPrepare.Close();
                }

                using (HttpWebResponse webRes = webRequest.GetResponse() as HttpWebResponse)
                {
                    if (webRequest.HaveResponse && webRes != null)
                    {
                        cookie.Add(webRes.Cookies);
                        using (StreamReader reader = new StreamReader(webRes.GetResponseStream()))
                        {
                            responseString = reader.ReadToEnd();
                        }

                        webRequest.Abort();
                    }
                    else
                    {
                        logger.Error("서버로부터 비정상 메세지 수신 Error Code [" + webRes.StatusCode.ToString() + "]");
                    }
                    strStatusCode = ((int)webRes.StatusCode).ToString();
                }
            }
            catch (WebException wex)
            {
                logger.Error("WebResponseJSON WebException. requestUrl = " + url, wex);
                if (wex.Response != null)
                {
                    strStatusCode = ((int)((HttpWebResponse)wex.Response).StatusCode).ToString();
                }
            }
            catch (Exception ex)
            {
                logger.Error("WebResponseJSON Exception ", ex);
            }
            return responseString;
        }

        /// <summary>
        /// Posts param as a UTF-8 JSON body with an explicit ContentLength and returns the text
        /// only for status 200. param must not be null, because the bytes are computed before any
        /// try block.
        /// </summary>
        public string GetWebRequest(string url, string param)
        {
            string responseString = string.Empty;

            HttpWebRequest request;
            HttpWebResponse response;

            Stream postStream = null;
            Stream respPostStream = null;
            StreamReader reader = null;

            byte[] data = Encoding.UTF8.GetBytes(param);

            request = CreateWebRequest(url, false);
            request.Method = "POST";
            request.ContentType = "application/json; charset=UTF-8";
            // Must equal the number of bytes written to the request stream below.
            request.ContentLength = data.Length;
            request.KeepAlive = true;
            try
            {
                postStream = request.GetRequestStream();
                postStream.Write(data, 0, data.Length);
                postStream.Close();
            }
            catch (Exception ex)
            {
                // A send failure is only logged; the method still calls GetResponse, whose own
                // catch blocks handle the outcome.
                logger.Error("WebRequest Exception e [" + ex.Message + "]");
            }
            finally
            {
                if (postStream != null)
                    postStream.Close();
            }

            try
            {
                response = (HttpWebResponse)request.GetResponse();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    respPostStream = response.GetResponseStream();
                    reader = new StreamReader(respPostStream, Encoding.UTF8);
                    responseString = reader.ReadToEnd();
                }
                else
                {
                    // A non-throwing status other than 200, such as 204, is turned into an
                    // exception and caught by the general handler below, so the status field is
                    // not updated in that case.
                    throw new Exception("서버로부터 비정상 메세지 수신 Error Code [" + response.StatusCode.ToString() + "]");
                }
                // Reached only for 200, since every other status has already thrown.
                strStatusCode = ((int)response.StatusCode).ToString();
            }
            catch (WebException wex)
            {
                logger.Error("WebResponse WebException wex [" + wex.Message + "]");
                logger.Error("WebResponse WebException wex [" + wex.StackTrace + "]");

                if (wex.Response != null)
                {
                    // HTTP error responses land here; their code is stored and logged together
                    // with the description.
                    strStatusCode = ((int)((HttpWebResponse)wex.Response).StatusCode).ToString();
                    logger.Error("Status Code : " + strStatusCode);
                    logger.Error("Status Description : " + ((HttpWebResponse)wex.Response).StatusDescription);
                }
            }
            catch (Exception ex)
            {
                logger.Error("WebResponse Exception ex [" + ex.Message + "]");
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (respPostStream != null)
                {
                    respPostStream.Close();
                }
            }
            return responseString;
        }

        /// <summary>
        /// Asynchronous JSON POST. Failures while sending the body propagate to the awaiting
        /// caller, while failures getting or reading the response are logged and give null. It does
        /// not record a status code for GetStatusCode.
        /// </summary>
        public async Task<string> GetAsyncWebResponse(string url, string param)
        {
            string responseString = null;
            Stream reqPostStream = null;
            Stream respPostStream = null;
            StreamReader reader = null;
            HttpWebResponse webResponse;

            Encoding encoding = Encoding.UTF8;
            // param must not be null, because GetBytes runs before the try block.
            byte[] data = encoding.GetBytes(param);

            HttpWebRequest webRequest = CreateWebRequest(url, false);
            webRequest.Method = "POST";
            // No charset is declared here, although the body is encoded as UTF-8.
            webRequest.ContentType = "application/json";
            webRequest.ContentLength = data.Length;
            webRequest.KeepAlive = true;
            try
            {
                reqPostStream = await webRequest.GetRequestStreamAsync();
                await reqPostStream.WriteAsync(data, 0, data.Length);
                await reqPostStream.FlushAsync();
                reqPostStream.Close();
            }
            catch (Exception ex)
            {
                // Rethrown so the caller sees send errors; the finally block still closes the
                // request stream first.
                throw ex;
            }
            finally
            {
                if (reqPostStream != null)
                {
                    reqPostStream.Close();
                }
            }

            try
            {
                webResponse = (HttpWebResponse)await webRequest.GetResponseAsync();
                respPostStream = webResponse.GetResponseStream();
                reader = new StreamReader(respPostStream, Encoding.UTF8);
                responseString = await reader.ReadToEndAsync();
            }
            catch (Exception e)
            {
                logger.Error("GetAsyncWebResponse failed ", e);
                // Null, not an empty string, is what callers of this method receive on failure.
                return null;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (respPostStream != null)
                {
                    respPostStream.Close();
                }
            }

            return responseString;
        }

        /// <summary>
        /// Sends a request the caller built. With post text it becomes a form-encoded POST carrying
        /// the fixed user agent; with post null it is sent as already configured, which is a GET by
        /// default. Returns the body, or null when getting or reading the response fails.
        /// </summary>
        public async Task<string> GetResponseAsStringAsync(HttpWebRequest webRequest, string post = null)
        {
            if (post != null)
            {
                Encoding encoding = Encoding.UTF8;
                byte[] postBytes = encoding.GetBytes(post);
                webRequest.Method = "POST";
                webRequest.ContentType = "application/x-www-form-urlencoded";
                webRequest.ContentLength = postBytes.Length;
                webRequest.UserAgent = UserAgentName;
                System.IO.Stream postStream;
                // Writing the body sits outside the try block, so failures here reach the caller
                // instead of returning null.
                using (postStream = await webRequest.GetRequestStreamAsync())
                {
                    await postStream.WriteAsync(postBytes, 0, postBytes.Length);
                    await postStream.FlushAsync();
                }
            }

            try
            {
                // The nested usings close the response, stream and reader on every path, including
                // the early return.
                using (HttpWebResponse response = (HttpWebResponse)await webRequest.GetResponseAsync())
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                        {
                            return await reader.ReadToEndAsync();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("GetResponseAsStringAsync failed ex [" + ex.Message + "]");
                return null;
            }
        }

        /// <summary>
        /// Blocking counterpart of GetResponseAsStringAsync with the same rules: a form POST only
        /// when post is non-null, the body text or null on a response failure, and write errors
        /// propagating to the caller.
        /// </summary>
        public string GetResponseAsString(HttpWebRequest webRequest, string post = null)
        {
            if (post != null)
            {
                byte[] postBytes = Encoding.UTF8.GetBytes(post);
                webRequest.Method = "POST";
                webRequest.ContentType = "application/x-www-form-urlencoded";
                webRequest.ContentLength = postBytes.Length;
                webRequest.UserAgent = UserAgentName;
                Stream postStream = webRequest.GetRequestStream();
                postStream.Write(postBytes, 0, postBytes.Length);
                postStream.Close();
            }

            try
            {
                using (HttpWebResponse response = (HttpWebResponse)webRequest.GetResponse())
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                        {
                            return reader.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error("GetResponseAsString failed ex [" + ex.Message + "]");
                return null;
            }
        }

        /// <summary>
        /// Reports only whether the operating system marks some non-loopback interface as up. No
        /// traffic is sent, so it can be true while no remote host is reachable.
        /// </summary>
        public bool IsConnectedToInternet()
        {
            return (NetworkInterface.GetIsNetworkAvailable());
        }

        /// <summary>
        /// Active probe that downloads a fixed text and resolves a fixed host name. It reports true
        /// only when both match their expected values; any exception, such as having no network or
        /// a DNS failure, gives false.
        /// </summary>
        public bool IsInternetConnected()
        {
            try
            {
                WebClient client = new WebClient();
                // The downloaded body must equal the expected text exactly; any other reply, such
                // as an intercepting proxy's page, returns false.
                if (client.DownloadString("http://www.msftncsi.com/ncsi.txt") != "Microsoft NCSI")
                    return false;

                // A failure to resolve throws and is treated as not connected; otherwise the first
                // resolved address must equal the expected one as text.
                var dns = System.Net.Dns.GetHostEntry("dns.msftncsi.com");

                if (dns.AddressList.Count() < 0 ||
                    dns.AddressList[0].ToString() != "131.107.255.255")
                    return false;
            }
            catch (Exception e)
            {
                logger.Error("IsInternetConnected failed!!", e);
                return false;
            }
            return true;
        }

        //upload with filename
        public string GetWebRequestUpload(string fileId, string modifyFlag, string url, Dictionary<string, FormFile> parameters)
        {
            // Posts each dictionary entry as a multipart part, then adds id and modifyFlag parts
            // after every entry, so with two files they appear twice. Returns the response text,
            // or an empty string on any error. The boundary is a run of dashes followed by the
            // current tick count in hex.
            string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
            // Delimiter bytes are CRLF, two dashes, the boundary and CRLF; each part's headers
            // follow the delimiter directly.
            byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");
            try
            {
                HttpWebRequest wr = CreateWebRequest(url, false);
                wr.ContentType = "multipart/form-data; boundary=" + boundary;
                wr.Method = "POST";
                wr.KeepAlive = true;
                // Supplies the current user's credentials if the server asks for authentication.
                wr.Credentials = System.Net.CredentialCache.DefaultCredentials;
                // With no entries, nothing is written and the POST goes out with an empty body, so
                // the id and modifyFlag fields are not sent either.
                if (parameters != null && parameters.Count > 0)
                {
                    using (Stream rs = wr.GetRequestStream())
                    {
                        //쓰기
                        foreach (KeyValuePair<string, FormFile> keyvalue in parameters)
                        {

                            rs.Write(boundarybytes, 0, boundarybytes.Length);
                            // A non-null value is treated as a file part; a null value falls to
                            // the else branch and becomes a field with an empty value.
                            if (keyvalue.Value != null)
                            {
                                FormFile formFile = keyvalue.Value as FormFile;
                                // The part name is the dictionary key and the filename is the
                                // FormFile Name. The blank line ends the headers, and the raw file
                                // bytes follow.
                                string formitem = "Content-Disposition: form-data; name=\"" + keyvalue.Key + "\"; filename=\"" + formFile.Name + "\"\r\nContent-Type: " + formFile.ContentType + "\r\n\r\n";
                                byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                                rs.Write(formitembytes, 0, formitembytes.Length);

                                int bytesRead = 0;
                                // The buffer length is the size of the file at FilePath, so
                                // FilePath must name an existing file even when Stream is
                                // supplied. Otherwise FileInfo.Length throws and the upload
                                // returns an empty string.
                                byte[] buffer2 = new byte[new FileInfo(formFile.FilePath).Length];
                                // Without a Stream the file is read from disk. With one, it is
                                // read from its current position to the end and left open for the
                                // caller.
                                if (formFile.Stream == null)
                                {
                                    //파일쓰기
                                    using (FileStream fileStream = File.OpenRead(formFile.FilePath))
                                    {
                                        // Because the buffer is as large as the file, this loop
                                        // usually finishes after a single Read.
                                        while ((bytesRead = fileStream.Read(buffer2, 0, buffer2.Length)) != 0)
                                        {
                                            rs.Write(buffer2, 0, bytesRead);
                                        }
                                        fileStream.Close();
                                    }
                                }
                                else
                                {
                                    //파일쓰기
                                    while ((bytesRead = formFile.Stream.Read(buffer2, 0, buffer2.Length)) != 0)
                                    {
                                        rs.Write(buffer2, 0, bytesRead);
                                    }
                                }
                            }
                            else
                            {
                                // Plain field: the key becomes the name, and the value text
                                // follows the blank line.
                                string formitem = "Content-Disposition: form-data; name=\"" + keyvalue.Key + "\"\r\n\r\n" + keyvalue.Value?.ToString();
                                byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                                rs.Write(formitembytes, 0, formitembytes.Length);
                            }

                            // These fixed fields are written inside the loop, after every entry.
                            rs.Write(boundarybytes, 0, boundarybytes.Length);
                            string fileIdStr = "Content-Disposition: form-data; name=\"id\"\r\n\r\n" + fileId;
                            byte[] fileIdBytes = System.Text.Encoding.UTF8.GetBytes(fileIdStr);
                            rs.Write(fileIdBytes, 0, fileIdBytes.Length);
                            rs.Write(boundarybytes, 0, boundarybytes.Length);
                            string modifyFlagStr = "Content-Disposition: form-data; name=\"modifyFlag\"\r\n\r\n" + modifyFlag;
                            byte[] modifyFlagBytes = System.Text.Encoding.UTF8.GetBytes(modifyFlagStr);
                            rs.Write(modifyFlagBytes, 0, modifyFlagBytes.Length);

                        }
                        // The closing delimiter, with two trailing dashes, ends the multipart
                        // body.
                        byte[] trailer = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
                        rs.Write(trailer, 0, trailer.Length);
                        rs.Close();
                    }

                }


                using (WebResponse response = wr.GetResponse())
                {
                    using (Stream stream2 = response.GetResponseStream())
                    {
                        using (StreamReader reader2 = new StreamReader(stream2))
                        {
                            return reader2.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error("error while uploading ", e);
                // Any failure, including an HTTP error status, returns an empty string and records
                // no status.
                return "";
            }
        }

        //download with filename
        public string GetWebRequestDownload(string url, string param, string filePath)
        {
            // Posts param as JSON. When the response content type contains application/download,
            // the body is written to filePath and "success" is returned; otherwise the response
            // text is returned. After a failure the result is an empty string.
            string webResponse = string.Empty;
            try
            {
                HttpWebRequest webRequest = CreateWebRequest(url, false);
                webRequest.Method = "POST";
                webRequest.ContentType = "application/json; charset=UTF-8";
                webRequest.KeepAlive = true;
                // Repeats what CreateWebRequest has already set, so the shared container is used.
                webRequest.CookieContainer = cookie;
                webRequest.UserAgent = UserAgentName;

                using (StreamWriter swJSONPrepare = new StreamWriter(webRequest.GetRequestStream()))
                {
                    if (!string.IsNullOrWhiteSpace(param))
                    {
                        swJSONPrepare.Write(param);
                        swJSONPrepare.Flush();
                    }
                    swJSONPrepare.Close();
                }

                using (HttpWebResponse webRes = webRequest.GetResponse() as HttpWebResponse)
                {
                    if (webRequest.HaveResponse && webRes != null)
                    {
                        cookie.Add(webRes.Cookies);

                        // A substring test, so a value such as "application/download;
                        // charset=utf-8" is also saved as a file.
                        if (webRes.ContentType.Contains("application/download"))
                        {
                            // The buffer is sized from the declared Content-Length when it is
                            // positive. The loop ends when Read returns 0, and each pass writes only
                            // the bytes actually read.
                            byte[] buffer = new byte[webRes.ContentLength > 0 ? webRes.ContentLength : 4096];
                            int bytesRead = 0;
                            int recieved = 0;
                            using (Stream stream = webRes.GetResponseStream())
                            {
                                // FileMode.Create truncates any existing file at filePath before
                                // writing.
                                using (FileStream fs = new FileStream(filePath, FileMode.Create))
                                {
                                    do
                                    {
                                        bytesRead = stream.Read(buffer, 0, buffer.Length);
                                        fs.Write(buffer, 0, bytesRead);
                                        recieved += bytesRead;
                                    } while (bytesRead > 0);
                                }
                            }
                            webResponse = "success";
                        }
                        else
                        {
                            using (StreamReader sr = new StreamReader(webRes.GetResponseStream()))
                            {
                                webResponse = sr.ReadToEnd();
                            }
                            webRequest.Abort();
                        }
                    }
                    else
                    {
                        logger.Error("서버로부터 비정상 메세지 수신 Error Code [" + webRes.StatusCode.ToString() + "]");
                    }
                    // Recorded whichever branch ran, including after a file has been saved.
                    strStatusCode = ((int)webRes.StatusCode).ToString();
                }
            }
            catch (WebException wex)
            {
                logger.Error("GetWebRequestDownload error", wex);
                if (wex.Response != null)
                    strStatusCode = ((int)((HttpWebResponse)wex.Response).StatusCode).ToString();
            }
            catch (Exception ex)
            {
                logger.Error("GetWebRequestDownload Exception", ex);
            }
            return webResponse;
        }

        //timestamp with filepath
        public string GetWebRequestTimestamp(string fileId, string licensekey, string macaddress, string filePath, string url, Dictionary<string, object> parameters)
        {
            // Works like the upload method, but values may be any object. FormFile values become
            // file parts, other values their ToString text, and id, licenseKey and mac parts
            // follow every entry. The reply is saved to filePath only when its content type equals
            // application/download exactly; otherwise its text is returned, and errors give an
            // empty string.
            string webResponse = string.Empty;
            string boundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
            byte[] boundarybytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "\r\n");
            try
            {
                HttpWebRequest wr = CreateWebRequest(url, false);
                wr.ContentType = "multipart/form-data; boundary=" + boundary;
                wr.Method = "POST";
                wr.KeepAlive = true;
                wr.CookieContainer = cookie;
                wr.UserAgent = UserAgentName;
                wr.Credentials = System.Net.CredentialCache.DefaultCredentials;
                if (parameters != null && parameters.Count > 0)
                {
                    using (Stream rs = wr.GetRequestStream())
                    {
                        //쓰기
                        foreach (KeyValuePair<string, object> keyvalue in parameters)
                        {
                            rs.Write(boundarybytes, 0, boundarybytes.Length);
                            // The type test decides between a file part and a plain field; null
                            // values fail it and become empty fields.
                            if (keyvalue.Value is FormFile)
                            {
                                FormFile formFile = keyvalue.Value as FormFile;
                                string formitem = "Content-Disposition: form-data; name=\"" + keyvalue.Key + "\"; filename=\"" + formFile.Name + "\"\r\nContent-Type: " + formFile.ContentType + "\r\n\r\n";
                                byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                                rs.Write(formitembytes, 0, formitembytes.Length);

                                int bytesRead = 0;
                                // Sized from the file at FilePath, which must exist even when
                                // Stream is set.
                                byte[] buffer2 = new byte[new FileInfo(formFile.FilePath).Length];
                                if (formFile.Stream == null)
                                {
                                    //파일쓰기
                                    using (FileStream fileStream = File.OpenRead(formFile.FilePath))
                                    {
                                        while ((bytesRead = fileStream.Read(buffer2, 0, buffer2.Length)) != 0)
                                        {
                                            rs.Write(buffer2, 0, bytesRead);
                                        }
                                        fileStream.Close();
                                    }
                                }
                                else
                                {
                                    //파일쓰기
                                    while ((bytesRead = formFile.Stream.Read(buffer2, 0, buffer2.Length)) != 0)
                                    {
                                        rs.Write(buffer2, 0, bytesRead);
                                    }
                                }
                            }
                            else
                            {
                                string formitem = "Content-Disposition: form-data; name=\"" + keyvalue.Key + "\"\r\n\r\n" + keyvalue.Value?.ToString();
                                byte[] formitembytes = System.Text.Encoding.UTF8.GetBytes(formitem);
                                rs.Write(formitembytes, 0, formitembytes.Length);
                            }

                            // Written after each entry, so with several entries these three fields
                            // repeat.
                            rs.Write(boundarybytes, 0, boundarybytes.Length);
                            string data1 = "Content-Disposition: form-data; name=\"" + "id" + "\"\r\n\r\n" + fileId;
                            byte[] data1Bytes = System.Text.Encoding.UTF8.GetBytes(data1);
                            rs.Write(data1Bytes, 0, data1Bytes.Length);
                            rs.Write(boundarybytes, 0, boundarybytes.Length);
                            string data2 = "Content-Disposition: form-data; name=\"" + "licenseKey" + "\"\r\n\r\n" + licensekey;
                            byte[] data2Bytes = System.Text.Encoding.UTF8.GetBytes(data2);
                            rs.Write(data2Bytes, 0, data2Bytes.Length);
                            rs.Write(boundarybytes, 0, boundarybytes.Length);
                            string data3 = "Content-Disposition: form-data; name=\"" + "mac" + "\"\r\n\r\n" + macaddress;
                            byte[] data3Bytes = System.Text.Encoding.UTF8.GetBytes(data3);
                            rs.Write(data3Bytes, 0, data3Bytes.Length);

                        }
                        byte[] trailer = System.Text.Encoding.ASCII.GetBytes("\r\n--" + boundary + "--\r\n");
                        rs.Write(trailer, 0, trailer.Length);
                        rs.Close();
                    }

                }

                using (HttpWebResponse webRes = wr.GetResponse() as HttpWebResponse)
                {
                    if (wr.HaveResponse && webRes != null)
                    {
                        cookie.Add(webRes.Cookies);

                        // An exact comparison, unlike the substring test in GetWebRequestDownload,
                        // so a content type carrying parameters takes the text branch.
                        if (webRes.ContentType.Equals("application/download"))
                        {
                            // Content-Length 10000 gives one 10000-byte buffer, while -1 for an
                            // unknown length gives 4096 bytes; each pass writes only what Read
                            // returned.
                            byte[] buffer = new byte[webRes.ContentLength > 0 ? webRes.ContentLength : 4096];
                            int bytesRead = 0;
                            using (Stream stream = webRes.GetResponseStream())
                            {
                                using (FileStream fs = new FileStream(filePath, FileMode.Create))
                                {
                                    do
                                    {
                                        bytesRead = stream.Read(buffer, 0, buffer.Length);
                                        fs.Write(buffer, 0, bytesRead);
                                    } while (bytesRead > 0);
                                }
                            }
                            // Callers can compare the result with this marker to know that the
                            // file was written.
                            webResponse = "success";
                        }
                        else
                        {
                            using (StreamReader sr = new StreamReader(webRes.GetResponseStream()))
                            {
                                webResponse = sr.ReadToEnd();
                            }
                            wr.Abort();
                        }
                    }
                    else
                    {
                        logger.Error("서버로부터 비정상 메세지 수신 Error Code [" + webRes.StatusCode.ToString() + "]");
                    }
                    strStatusCode = ((int)webRes.StatusCode).ToString();
                }

            }
            catch (WebException wex)
            {
                logger.Error("GetWebRequestTimestamp error ", wex);
                if (wex.Response != null)
                    strStatusCode = ((int)((HttpWebResponse)wex.Response).StatusCode).ToString();
            }
            catch (Exception ex)
            {
                logger.Error("GetWebRequestTimestamp Exception ", ex);
            }
            return webResponse;
        }
    }

    //formdata
    public class FormFile
    {
        /// <summary>
        /// Placed in the part's filename attribute.
        /// </summary>
        public string Name { set; get; }
        /// <summary>
        /// Sent as the part's Content-Type header.
        /// </summary>
        public string ContentType { set; get; }
        /// <summary>
        /// Always needed: it sizes the copy buffer, and the file is read from disk when Stream is
        /// null.
        /// </summary>
        public string FilePath { set; get; }

        /// <summary>
        /// Optional source, read from its current position; HttpClass reads it but never closes it.
        /// </summary>
        public Stream Stream { set; get; }
    }

}
