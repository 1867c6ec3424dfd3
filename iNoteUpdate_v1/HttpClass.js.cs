/*
 * Sends POST requests to a server through HttpWebRequest: form login and logout, JSON calls,
 * multipart uploads and file downloads, plus two internet connectivity checks. Most request
 * methods attach one static cookie container, so the session cookie stored at login is sent on
 * later calls until a new HttpClass is constructed and replaces that container. The synchronous
 * JSON, login, logout, download and timestamp methods record the last HTTP status in
 * strStatusCode, which callers read through getStatusCode. They log errors and return an empty
 * string or false rather than throw. getAsyncWebResponse and the two GetResponseAsString methods
 * leave the status alone and return null when receiving fails.
 */
using System;
using System.Net;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using log4net;
using System.IO;
using System.Reflection;
using System.Net.Http;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Collections.Specialized;
using System.Web;

namespace iNotePC_v3
{
    /// <summary>
    /// Apart from the static cookies, strStatusCode is the only state kept between calls, so two
    /// calls running at once on one instance overwrite each other's status.
    /// </summary>
    class HttpClass
    {
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Static, so all instances share it; HttpWebRequest stores Set-Cookie values from
        /// responses here automatically for every request that attaches it.
        /// </summary>
        private static CookieContainer cookie;          // Cookie 값들을 저장할수 있고 가져올수 있다.
        /// <summary>
        /// Holds the decimal text of the last HTTP status, such as "200" or "401". It becomes null
        /// when a WebException carries no response, and keeps its old value when a non-web
        /// exception is caught.
        /// </summary>
        private string strStatusCode;
        public HttpClass()
        {
            logger.Debug("============ HttpClass Constructor Started ============");
            // Replacing the shared container here drops the cookies that every existing instance
            // collected, including a login session.
            cookie = new CookieContainer();
        }

        public string getStatusCode()
        {
            // Turns the null left by a failed connection into "", so callers can compare the
            // result without a null check.
            if (string.IsNullOrWhiteSpace(strStatusCode))
                strStatusCode = string.Empty;

            return strStatusCode;
        }

        public string getWebLogin(string url, string id, string pw)
        {
            logger.Debug("================ getWebLogin Started ===================");

            String result = string.Empty;
            HttpWebResponse httpWResponse;
            Stream reqStream = null;
            Stream resStream = null;
            StreamReader reader = null;

            UriBuilder uriBuilder = new UriBuilder(url);
            // ParseQueryString(string.Empty) gives an empty collection whose ToString URL-encodes
            // it. For example, id "a b" and pw "x&y" give "username=a+b&password=x%26y".
            NameValueCollection qs = HttpUtility.ParseQueryString(string.Empty);
            qs["username"] = id;
            qs["password"] = pw;
            byte[] requestBytes = Encoding.UTF8.GetBytes(qs.ToString());

            Uri url1 = uriBuilder.Uri;

            try
            {
                HttpWebRequest httpWRequest = (HttpWebRequest)HttpWebRequest.Create(url1);
                httpWRequest.Method = "POST";
                httpWRequest.ContentType = "application/x-www-form-urlencoded; charset=UTF-8";
                // ContentLength must equal the number of bytes written below; the encoded form is
                // plain ASCII, so this is also its character count.
                httpWRequest.ContentLength = requestBytes.Length;
                // Attaching the shared container lets the session cookie from the login response
                // be kept for the later calls in this class.
                httpWRequest.CookieContainer = cookie;
                httpWRequest.UserAgent = "INOTE";

                reqStream = httpWRequest.GetRequestStream();
                reqStream.Write(requestBytes, 0, requestBytes.Length);
                reqStream.Close();

                // GetResponse throws WebException for error statuses such as 401 or 500, so those
                // go to the catch below; the else branch sees only non-200 statuses that did not
                // throw.
                httpWResponse = (HttpWebResponse)httpWRequest.GetResponse();

                if (httpWResponse.StatusCode == HttpStatusCode.OK)
                {
                    resStream = httpWResponse.GetResponseStream();
                    reader = new StreamReader(resStream, System.Text.Encoding.UTF8);
                    result = reader.ReadToEnd(); // 이것을 호출해야 진짜 데이터를 긁어옴
                    httpWRequest.Abort(); // 반드시 Request Abort 명령을 내려줘야 한다.
                }
                else
                {
                    logger.Error("서버로부터 비정상 메세지 수신 Error Code [" + httpWResponse.StatusCode + "]");
                }
                // A non-200 status that did not throw also returns "", so callers tell an empty
                // body from an odd status only through getStatusCode.
                strStatusCode = ((int)httpWResponse.StatusCode).ToString();
            }
            catch (WebException wex)
            {
                logger.Error("WebLogin WebException wex [" + wex.Message + "]");
                logger.Error("WebLogin WebException wex [" + wex.StackTrace + "]");

                // A protocol error carries the server's reply, so its status is kept. A connection
                // or name-resolution failure has no reply, and the status becomes null, which
                // getStatusCode reports as "".
                if (wex.Response != null)
                {
                    logger.Error("Status Code : " + ((int)((HttpWebResponse)wex.Response).StatusCode).ToString());
                    logger.Error("Status Description : " + ((HttpWebResponse)wex.Response).StatusDescription);
                    strStatusCode = ((int)((HttpWebResponse)wex.Response).StatusCode).ToString();
                    wex.Response.Close();
                }
                else
                {
                    strStatusCode = null;
                }
            }
            catch (Exception ex)
            {
                // Any other exception returns the empty result and leaves strStatusCode as an
                // earlier call set it.
                logger.Error("WebLogin Exception ex [" + ex.Message + "]");
                logger.Error("WebLogin Exception ex [" + ex.StackTrace + "]");
            }
            finally
            {
                // Closing again is harmless for a stream already closed in the try, and covers the
                // case where writing threw halfway.
                if (reqStream != null)
                    reqStream.Close();

                if (reader != null)
                    reader.Close();

                if (resStream != null)
                    resStream.Close();
            }

            logger.Debug("result length ==============> " + result.Length);
            logger.Debug("================ getWebResponse Ended ===================");

            return result;
        }

        public bool getWebLogout(string url)
        {
            logger.Debug("================ getWebLogout Started ===================");

            // Returns true for any response GetResponse accepts, whatever its body. It returns
            // false when building the request fails or the call throws.
            bool result = false;

            HttpWebRequest httpWRequest;
            HttpWebResponse httpWResponse;

            try
            {
                // No body or ContentLength is set, so the POST goes out empty; only the shared
                // cookies tell the server which session to end.
                httpWRequest = (HttpWebRequest)HttpWebRequest.Create(url);
                httpWRequest.Method = "POST";
                httpWRequest.ContentType = "application/x-www-form-urlencoded; charset=UTF-8";
                httpWRequest.CookieContainer = cookie;
                httpWRequest.UserAgent = "INOTE";
            }
            catch (Exception ex)
            {
                logger.Error("WebRequest Exception ex [" + ex.Message + "]");
                logger.Error("WebRequest Exception ex [" + ex.StackTrace + "]");

                // Null marks a failed setup, so the send step below is skipped and false is
                // returned.
                httpWRequest = null;
                result = false;
            }

            if (httpWRequest != null)
            {
                try
                {
                    httpWResponse = (HttpWebResponse)httpWRequest.GetResponse();
                    // The status is read before Close, which disposes the response.
                    strStatusCode = ((int)httpWResponse.StatusCode).ToString();
                    httpWResponse.Close();

                    result = true;
                }
                catch (WebException wex)
                {
                    logger.Error("WebLogout WebException wex [" + wex.Message + "]");
                    logger.Error("WebLogout WebException wex [" + wex.StackTrace + "]");

                    if (wex.Response != null)
                    {
                        strStatusCode = ((int)((HttpWebResponse)wex.Response).StatusCode).ToString();
                        logger.Error("Status Code : " + strStatusCode);
                        logger.Error("Status Description : " + ((HttpWebResponse)wex.Response).StatusDescription);
                    }
                    else
                    {
                        strStatusCode = null;
                    }

                    result = false;
                }
                catch (Exception ex)
                {
                    logger.Error("WebLogout Exception ex [" + ex.Message + "]");
                    logger.Error("WebLogout Exception ex [" + ex.StackTrace + "]");

                    result = false;
                }
            }

            logger.Debug("result ==============> " + result.ToString());
            logger.Debug("================ getWebLogout Ended ===================");

            return result;
        }

        public string getWebRequestJSON(string url, string param, bool bNewCookie = false)
        {
            logger.Debug("================ getWebRequestJSON Started ===================");

            // Returns the reply text, or "" on failure; the status is left in strStatusCode.
            String result = string.Empty;

            HttpWebRequest httpWRequest;
            Stream reqStream = null;
            StreamReader reader = null;

            try
            {
                httpWRequest = (HttpWebRequest)HttpWebRequest.Create(url);
                httpWRequest.Method = "POST";
                httpWRequest.ContentType = "application/json; charset=UTF-8";
                httpWRequest.KeepAlive = true;      // 지속적인 통신을 유지해준다.
                // With bNewCookie the request carries no stored cookies. The response cookies are
                // still merged into the shared container by the Add below, so later calls send the
                // new values in place of same-named old ones.
                if (bNewCookie)
                {
                    httpWRequest.CookieContainer = new CookieContainer();
                }
                else
                {
                    httpWRequest.CookieContainer = cookie;
                }
                httpWRequest.UserAgent = "INOTE";

                // An empty or whitespace param writes nothing and sends an empty body. No
                // ContentLength is set, so the written body is buffered and sized when GetResponse
                // sends it. Closing the writer also closes the request stream, which must happen
                // before GetResponse.
                using (StreamWriter streamWriter = new StreamWriter(httpWRequest.GetRequestStream()))
                {
                    if (!string.IsNullOrWhiteSpace(param))
                    {
                        streamWriter.Write(param);
                        streamWriter.Flush();
                    }

                    streamWriter.Close();
                }


                using (HttpWebResponse httpWResponse = httpWRequest.GetResponse() as HttpWebResponse)
                {
                    if (httpWRequest.HaveResponse == true && httpWResponse != null)
                    {
                        // Add replaces a cookie that has the same name, domain and path, so a
                        // renewed session value overwrites the old one.
                        cookie.Add(httpWResponse.Cookies);

                        using (StreamReader streamReader = new StreamReader(httpWResponse.GetResponseStream()))
                        {
                            result = streamReader.ReadToEnd(); // 이것을 호출해야 진짜 데이터를 긁어옴
                        }

                        httpWRequest.Abort(); // 반드시 Request Abort 명령을 내려줘야 한다.
                    }
                    else
                    {
                        logger.Error("서버로부터 비정상 메세지 수신 Error Code [" + httpWResponse.StatusCode + "]");
                    }
                    // Read inside the using block, before the response is disposed.
                    strStatusCode = ((int)httpWResponse.StatusCode).ToString();
                }
            }
            catch (WebException wex)
            {
                logger.Error("WebResponseJSON WebException wex [" + wex.Message + "]");
                logger.Error("WebResponseJSON WebException wex [" + wex.StackTrace + "]");

                if (wex.Response != null)
                {
                    strStatusCode = ((int)((HttpWebResponse)wex.Response).StatusCode).ToString();
                    logger.Error("Status Code : " + strStatusCode);
                    logger.Error("Status Description : " + ((HttpWebResponse)wex.Response).StatusDescription);
                }
                else
                {
                    strStatusCode = null;
                }
            }
            catch (Exception ex)
            {
                logger.Error("WebResponseJSON Exception ex [" + ex.Message + "]");
                logger.Error("WebResponseJSON Exception ex [" + ex.StackTrace + "]");
            }
            finally
            {
                if (reader != null)
                    reader.Close();

                if (reqStream != null)
                    reqStream.Close();
            }

            logger.Debug("result ==============> " + result);
            logger.Debug("================ getWebRequestJSON Ended ===================");

            return result;
        }

        public string getWebRequest(string url, string param)
        {
            logger.Debug("================ getWebRequest Started ===================");

            String result = string.Empty;
            HttpWebResponse httpWResponse;
            HttpWebRequest httpWRequest;
            Stream reqStream = null, resStream = null;
            StreamReader reader = null;

            // A null param makes GetBytes throw here, outside any try, so the exception reaches
            // the caller before any request exists; an invalid url at Create propagates the same
            // way.
            byte[] requestBytes = Encoding.UTF8.GetBytes(param);
            httpWRequest = (HttpWebRequest)HttpWebRequest.Create(url);
            httpWRequest.Method = "POST";
            httpWRequest.ContentType = "application/json; charset=UTF-8";
            httpWRequest.ContentLength = requestBytes.Length;
            httpWRequest.KeepAlive = true;      // 지속적인 통신을 유지해준다.
            httpWRequest.CookieContainer = cookie;
            httpWRequest.UserAgent = "INOTE";

            // A failure while sending is only logged, and the method still goes on to GetResponse
            // below.
            try
            {
                reqStream = httpWRequest.GetRequestStream();   // 포스트 하기 준비를 함
                reqStream.Write(requestBytes, 0, requestBytes.Length);  // 파라미터에 넘어온 포스트 데이터를 값을 넘겨준다.
                reqStream.Close(); // 반드시 닫기
            }
            catch (Exception e)
            {
                logger.Error("WebRequest Exception e [" + e.Message + "]");
            }
            finally
            {
                if (reqStream != null)
                    reqStream.Close();
            }

            try
            {
                httpWResponse = (HttpWebResponse)httpWRequest.GetResponse(); // request에서 요청한 응답을 받을 공간을 준다.     
                // A non-200 status that did not throw is turned into an exception, which the
                // generic catch handles. The result stays "" and strStatusCode is not set for that
                // status.
                if (httpWResponse.StatusCode == HttpStatusCode.OK)
                {
                    resStream = httpWResponse.GetResponseStream();
                    reader = new StreamReader(resStream, System.Text.Encoding.UTF8);
                    result = reader.ReadToEnd(); // 이것을 호출해야 진짜 데이터를 긁어옴
                }
                else
                {
                    throw new Exception("서버로부터 비정상 메세지 수신 Error Code [" + httpWResponse.StatusCode + "]");
                }
                strStatusCode = ((int)httpWResponse.StatusCode).ToString();
            }
            catch (WebException wex)
            {
                logger.Error("WebResponse WebException wex [" + wex.Message + "]");
                logger.Error("WebResponse WebException wex [" + wex.StackTrace + "]");

                if (wex.Response != null)
                {
                    strStatusCode = ((int)((HttpWebResponse)wex.Response).StatusCode).ToString();
                    logger.Error("Status Code : " + strStatusCode);
                    logger.Error("Status Description : " + ((HttpWebResponse)wex.Response).StatusDescription);
                }
                else
                {
                    strStatusCode = null;
                }
            }
            catch (Exception ex)
            {
                logger.Error("WebResponse Exception ex [" + ex.Message + "]");
            }
            finally
            {
                if (reader != null)
                    reader.Close();

                if (resStream != null)
                    resStream.Close();
            }

            logger.Debug("result ==============> " + result);
            logger.Debug("================ getWebRequest Ended ===================");

            return result;
        }

        public async Task<string> getAsyncWebResponse(string url, string param)
        {
            logger.Debug("================ getAsyncWebResponse Started ===================");

            Stream reqStream = null;
            Stream resStream = null;
            StreamReader reader = null;

            Encoding enc = Encoding.UTF8;
            // Because the method is async, a null param here faults the returned task rather than
            // throwing at the call.
            byte[] requestBytes = enc.GetBytes(param);
            HttpWebRequest HttpWRequest = (HttpWebRequest)HttpWebRequest.Create(url);
            HttpWRequest.Method = "POST";
            // Unlike the other JSON calls, the content type has no charset parameter, though the
            // body is still UTF-8 bytes.
            HttpWRequest.ContentType = "application/json";
            HttpWRequest.ContentLength = requestBytes.Length;
            HttpWRequest.KeepAlive = true;      // 지속적인 통신을 유지해준다.
            HttpWRequest.CookieContainer = cookie;
            HttpWRequest.UserAgent = "INOTE";

            try
            {
                // Failures while sending are rethrown to the awaiting caller, unlike the
                // synchronous methods, which only log them.
                reqStream = await HttpWRequest.GetRequestStreamAsync();
                await reqStream.WriteAsync(requestBytes, 0, requestBytes.Length);
                // Flushing before Close makes sure all bytes reach the request before the response
                // is requested.
                await reqStream.FlushAsync();
                reqStream.Close();
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (reqStream != null)
                    reqStream.Close();
            }

            String result;
            try
            {
                // Error statuses make GetResponseAsync throw, and the catch turns that into null.
                // Callers must test for null, not "", and strStatusCode is not touched.
                WebResponse response = await HttpWRequest.GetResponseAsync();
                HttpWebResponse webResponse = (HttpWebResponse)response;
                resStream = webResponse.GetResponseStream();
                reader = new StreamReader(resStream, System.Text.Encoding.UTF8);
                result = await reader.ReadToEndAsync();
            }
            catch (Exception ex)
            {
                logger.Error("getAsyncWebResponse failed ex [" + ex.Message + "]");
                return null;
            }
            finally
            {
                if (reader != null)
                    reader.Close();

                if (resStream != null)
                    resStream.Close();
            }

            logger.Debug("result ==============> " + result);
            logger.Debug("================ getAsyncWebResponse Ended ===================");

            return result;
        }


        public async Task<string> GetResponseAsStringAsync(HttpWebRequest webRequest, string post = null)
        {
            // The request comes from the caller, so its url, cookies and other settings stay as
            // given. With post null, nothing is written and the request keeps its own method, GET
            // by default.
            if (post != null)
            {
                Encoding enc = Encoding.UTF8;
                byte[] postBytes = enc.GetBytes(post);
                webRequest.Method = "POST";
                webRequest.ContentType = "application/x-www-form-urlencoded";
                // ContentLength matches the UTF-8 byte count, so the request stream expects
                // exactly the bytes written below.
                webRequest.ContentLength = postBytes.Length;
                webRequest.UserAgent = "INOTE";

                // Sending happens outside the try, so a send failure reaches the caller. Failures
                // while receiving, including error statuses, return null instead.
                using (Stream postStream = await webRequest.GetRequestStreamAsync())
                {
                    await postStream.WriteAsync(postBytes, 0, postBytes.Length);
                    await postStream.FlushAsync();
                }
            }

            try
            {
                WebResponse response = await webRequest.GetResponseAsync();
                // The nested usings dispose the reader, the stream and the response in reverse
                // order, even when reading throws.
                using (HttpWebResponse webResponse = (HttpWebResponse)response)
                using (Stream respStream = webResponse.GetResponseStream())
                using (StreamReader reader = new StreamReader(respStream, System.Text.Encoding.UTF8))
                {
                    return await reader.ReadToEndAsync();
                }
            }
            catch (Exception ex)
            {
                logger.Error("GetResponseAsStringAsync failed ex [" + ex.Message + "]");
                return null;
            }
        }

        public string GetResponseAsString(HttpWebRequest webRequest, string post = null)
        {
            // Works like GetResponseAsStringAsync, but synchronously: send errors reach the
            // caller, and receive errors return null.
            if (post != null)
            {
                byte[] postBytes = Encoding.UTF8.GetBytes(post);
                webRequest.Method = "POST";
                webRequest.ContentType = "application/x-www-form-urlencoded";
                webRequest.ContentLength = postBytes.Length;
                webRequest.UserAgent = "INOTE";
                using (Stream postStream = webRequest.GetRequestStream())
                {
                    postStream.Write(postBytes, 0, postBytes.Length);
                    postStream.Close();
                }
            }

            try
            {
                using (HttpWebResponse httpWResponse = webRequest.GetResponse() as HttpWebResponse)
                using (Stream respStream = httpWResponse.GetResponseStream())
                using (StreamReader reader = new StreamReader(respStream, System.Text.Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                logger.Error("GetResponseAsString failed ex [" + ex.Message + "]");
                return null;
            }
        }

        // 인터넷 네트워크 연결 여부
        public bool IsConnectedToInternet()
        {
            // Reports only whether some network interface is up, not whether any remote host can
            // be reached.
            return NetworkInterface.GetIsNetworkAvailable();
        }

        // 인터넷 연결 여부
        public bool IsInternetConnected()
        {
            try
            {
                // Passes only when both probes match: the downloaded text must equal the expected
                // string exactly, and the first address resolved for the host must equal the fixed
                // address. Any exception, such as a timeout or no network, gives false.
                WebClient webClient = new WebClient();
                if (webClient.DownloadString("http://www.msftncsi.com/ncsi.txt") != "Microsoft NCSI")
                    return false;

                var ipHost = Dns.GetHostEntry("dns.msftncsi.com");
                if (ipHost.AddressList.Count() < 0 || ipHost.AddressList[0].ToString() != "131.107.255.255")
                    return false;
            }
            catch (Exception ex)
            {
                logger.Debug("IsInternetConnected failed!! Exception msg [" + ex.Message + "]");
                return false;
            }

            return true;
        }

        // 서버에 파일 업로드
        public string getWebRequestUpload(string fileId, string modifyFlag, string url, Dictionary<string, object> parameters)
        {
            // 인코딩 시 1바이트로 인코딩 하기 위한 인코딩 설정
            string formDataBoundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");
            // The boundary is 27 dashes plus the current tick count in hex; a tick count of 255
            // would give "---------------------------ff". Each separator starts with CRLF, so it
            // also ends the content of the part written before it.
            byte[] boundaryBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + formDataBoundary + "\r\n");

            try
            {
                #region class ver2.0
                //웹요청
                HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(url);
                // The boundary named in this header must match the separators written into the
                // body, or the server cannot split the parts.
                webrequest.ContentType = "multipart/form-data; boundary=" + formDataBoundary;
                webrequest.Method = "POST";
                webrequest.KeepAlive = true;      // 지속적인 통신을 유지해준다.
                webrequest.CookieContainer = cookie;
                webrequest.UserAgent = "INOTE";
                // If the server asks for integrated authentication, the request answers with the
                // credentials of the current Windows account, in addition to the shared cookies.
                webrequest.Credentials = System.Net.CredentialCache.DefaultCredentials;

                // With null or empty parameters, no body is written at all, not even the id and
                // modifyFlag fields.
                if (parameters != null && parameters.Count > 0)
                {
                    using (Stream stream = webrequest.GetRequestStream())
                    {
                        //일반데이터 PArameter입력
                        foreach (KeyValuePair<string, object> param in parameters)
                        {
                            // Each entry adds a separator, its own part, a separator, an id part,
                            // a separator and a modifyFlag part. So id and modifyFlag repeat once
                            // per entry, and two entries give two copies of each.
                            stream.Write(boundaryBytes, 0, boundaryBytes.Length);

                            // A value that is not a FormFile becomes a text field by string
                            // concatenation, so a number shows as its ToString form and a null
                            // value as an empty field.
                            if (param.Value is FormFile)
                            {
                                //파일이면:
                                FormFile fileToUpload = param.Value as FormFile;
                                string header = "Content-Disposition: form-data; name=\"" + param.Key + "\"; filename=\"" + fileToUpload.Name + "\"\r\n" +
                                    "Content-Type: " + fileToUpload.ContentType + "\r\n\r\n";

                                byte[] headerBytes = System.Text.Encoding.UTF8.GetBytes(header);
                                stream.Write(headerBytes, 0, headerBytes.Length);

                                // The buffer is sized from the file at FilePath even when Stream
                                // is set. FilePath must name an existing file in both cases, or
                                // FileInfo.Length throws and the upload returns "".
                                byte[] buffer = new byte[new FileInfo(fileToUpload.FilePath).Length];
                                int byteRead = 0;
                                if (fileToUpload.Stream == null)
                                {
                                    //파일경로인경우
                                    using (FileStream fs = System.IO.File.OpenRead(fileToUpload.FilePath))
                                    {
                                        while ((byteRead = fs.Read(buffer, 0, buffer.Length)) != 0)
                                        {
                                            stream.Write(buffer, 0, byteRead);
                                        }
                                        fs.Close();
                                    }
                                }
                                else
                                {
                                    // A supplied Stream is read from its current position to its
                                    // end and is not closed here, so the caller still owns it.
                                    while ((byteRead = fileToUpload.Stream.Read(buffer, 0, buffer.Length)) != 0)
                                    {
                                        stream.Write(buffer, 0, byteRead);
                                    }
                                }
                            }
                            else
                            {
                                //문자열 데이터라면
                                string postData = "Content-Disposition: form-data; name=\"" + param.Key + "\"\r\n\r\n" + param.Value;
                                byte[] paramBytes = System.Text.Encoding.UTF8.GetBytes(postData);
                                stream.Write(paramBytes, 0, paramBytes.Length);
                            }

                            //전송프로토콜 경계 
                            stream.Write(boundaryBytes, 0, boundaryBytes.Length);

                            //조회번호
                            string fileIdData = "Content-Disposition: form-data; name=\"id\"\r\n\r\n" + fileId;
                            byte[] fileIdBytes = System.Text.Encoding.UTF8.GetBytes(fileIdData);
                            stream.Write(fileIdBytes, 0, fileIdBytes.Length);

                            //전송프로토콜 경계 
                            stream.Write(boundaryBytes, 0, boundaryBytes.Length);

                            //수정복원플래그
                            string modifyFlagData = "Content-Disposition: form-data; name=\"modifyFlag\"\r\n\r\n" + modifyFlag;
                            byte[] modifyFlagBytes = System.Text.Encoding.UTF8.GetBytes(modifyFlagData);
                            stream.Write(modifyFlagBytes, 0, modifyFlagBytes.Length);
                        }
                        //트레일러 - 폼전송이 끝났음을 알리는 끝 프로토콜  포스트바운더리 작성
                        byte[] endBoundaryBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + formDataBoundary + "--\r\n");
                        // The closing separator ends with two extra dashes, which marks the end of
                        // the multipart body.
                        stream.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);
                        stream.Close();
                    }
                }
                // The reply body is returned whatever it contains. Error statuses throw and come
                // back as "", and this method does not set strStatusCode.
                using (WebResponse resp = webrequest.GetResponse())
                {
                    Stream resStream = resp.GetResponseStream();
                    using (StreamReader reader = new StreamReader(resStream))
                    {
                        return reader.ReadToEnd();
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                // Every failure, from a missing file to a refused connection, returns the same "",
                // so callers cannot tell the causes apart.
                logger.Error("Exception msg => " + ex.Message);
                logger.Error("Exception => " + ex.StackTrace);
                return "";
            }
        }

        // 파일 다운로드
        public string getWebRequestDownload(string url, string param, string filePath)
        {
            logger.Debug("================ getWebRequestDownload Started ===================");

            // Returns "success" after saving a download to filePath, the reply text for any other
            // content type, or "" on failure.
            String result = string.Empty;

            try
            {
                HttpWebRequest httpWRequest = (HttpWebRequest)HttpWebRequest.Create(url);
                httpWRequest.Method = "POST";
                // The request body is JSON, written through a StreamWriter with the same
                // empty-param rule as getWebRequestJSON.
                httpWRequest.ContentType = "application/json; charset=UTF-8";
                httpWRequest.KeepAlive = true;      // 지속적인 통신을 유지해준다.
                httpWRequest.CookieContainer = cookie;
                httpWRequest.UserAgent = "INOTE";

                using (StreamWriter streamWriter = new StreamWriter(httpWRequest.GetRequestStream()))
                {
                    if (!string.IsNullOrWhiteSpace(param))
                    {
                        streamWriter.Write(param);
                        streamWriter.Flush();
                    }

                    streamWriter.Close();
                }


                using (HttpWebResponse httpWResponse = httpWRequest.GetResponse() as HttpWebResponse)
                {
                    if (httpWRequest.HaveResponse == true && httpWResponse != null)
                    {
                        cookie.Add(httpWResponse.Cookies);

                        // The content type must equal "application/download" exactly, with
                        // matching case. A value with a charset suffix takes the text branch, and
                        // nothing is written to filePath.
                        if (httpWResponse.ContentType.Equals("application/download"))
                        {
                            // The buffer size is ContentLength when the server sends one, else
                            // 4096 for an unknown length of -1. For example, a 10000-byte file
                            // gets a 10000-byte buffer, while a chunked reply gets 4096.
                            byte[] buf = new byte[httpWResponse.ContentLength > 0 ? httpWResponse.ContentLength : 4096];
                            int offset = 0, len;

                            using (Stream stream = httpWResponse.GetResponseStream())
                            using (FileStream fileStream = new FileStream(filePath, FileMode.Create))
                            {
                                // The loop runs until Read returns 0; that last pass writes zero
                                // bytes, which leaves the file unchanged.
                                do
                                {
                                    len = stream.Read(buf, offset, buf.Length);
                                    fileStream.Write(buf, 0, len);
                                } while (len > 0);
                            }

                            result = "success";
                        }
                        else
                        {
                            using (StreamReader streamReader = new StreamReader(httpWResponse.GetResponseStream()))
                            {
                                result = streamReader.ReadToEnd(); // 이것을 호출해야 진짜 데이터를 긁어옴
                            }
                            httpWRequest.Abort(); // 반드시 Request Abort 명령을 내려줘야 한다.
                        }
                    }
                    else
                    {
                        logger.Error("서버로부터 비정상 메세지 수신 Error Code [" + httpWResponse.StatusCode + "]");
                    }
                    // Set inside the using block for both the download and the text branch, before
                    // the response is disposed.
                    strStatusCode = ((int)httpWResponse.StatusCode).ToString();
                }
            }
            catch (WebException wex)
            {
                logger.Error("getWebRequestDownload WebException wex [" + wex.Message + "]");
                logger.Error("getWebRequestDownload WebException wex [" + wex.StackTrace + "]");

                // As in the other methods, a reply-less failure stores null, so getStatusCode
                // reports "".
                if (wex.Response != null)
                {
                    strStatusCode = ((int)((HttpWebResponse)wex.Response).StatusCode).ToString();
                    logger.Error("Status Code : " + strStatusCode);
                    logger.Error("Status Description : " + ((HttpWebResponse)wex.Response).StatusDescription);
                }
                else
                {
                    strStatusCode = null;
                }
            }
            catch (Exception ex)
            {
                logger.Error("getWebRequestDownload Exception ex [" + ex.Message + "]");
                logger.Error("getWebRequestDownload Exception ex [" + ex.StackTrace + "]");
            }


            logger.Debug("result ==============> " + result);
            logger.Debug("================ getWebRequestDownload Ended ===================");

            return result;
        }

        public string getWebRequestTimestamp(string fileId, string licensekey, string macaddress, string filePath, string url, Dictionary<string, object> parameters)
        {
            // Builds the same multipart body as getWebRequestUpload, then handles the reply like
            // getWebRequestDownload: an "application/download" reply is saved to filePath and
            // gives "success", and any other reply returns its text.
            string result = string.Empty;
            // 인코딩 시 1바이트로 인코딩 하기 위한 인코딩 설정
            string formDataBoundary = "---------------------------" + DateTime.Now.Ticks.ToString("x");        //직접 바운더리 설정
            byte[] boundaryBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + formDataBoundary + "\r\n");   //해당 프로토콜 구분
            try
            {       //웹요청
                HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(url);
                webrequest.ContentType = "multipart/form-data; boundary=" + formDataBoundary;   // 스트림을 여러개 이어서 보낸다.
                webrequest.Method = "POST";
                webrequest.KeepAlive = true;      // 지속적인 통신을 유지해준다.
                webrequest.CookieContainer = cookie;
                webrequest.UserAgent = "INOTE";
                webrequest.Credentials = System.Net.CredentialCache.DefaultCredentials;

                // With no parameters, the body is empty and none of the id, licenseKey or mac
                // fields are sent.
                if (parameters != null && parameters.Count > 0)
                {
                    using (Stream stream = webrequest.GetRequestStream())   // 포스트 하기 준비를 함
                    {
                        //일반데이터 

                        foreach (KeyValuePair<string, object> param in parameters)
                        {
                            // Each entry adds a separator and its own part, then id, licenseKey
                            // and mac parts, each after a separator, so those three fields repeat
                            // once per entry.
                            stream.Write(boundaryBytes, 0, boundaryBytes.Length);

                            if (param.Value is FormFile)
                            {
                                //파일이면:
                                FormFile fileToUpload = param.Value as FormFile;
                                string header = "Content-Disposition: form-data; name=\"" + param.Key + "\"; filename=\"" + fileToUpload.Name + "\"\r\n" +
                                    "Content-Type: " + fileToUpload.ContentType + "\r\n\r\n";

                                byte[] headerBytes = System.Text.Encoding.UTF8.GetBytes(header);
                                stream.Write(headerBytes, 0, headerBytes.Length);


                                // As in the upload, the buffer is sized from the file at FilePath,
                                // so that file must exist even when Stream is set.
                                byte[] buffer = new byte[new FileInfo(fileToUpload.FilePath).Length];

                                int byteRead;

                                if (fileToUpload.Stream == null)
                                {
                                    //파일경로인경우
                                    using (FileStream fs = System.IO.File.OpenRead(fileToUpload.FilePath))
                                    {
                                        while ((byteRead = fs.Read(buffer, 0, buffer.Length)) != 0)
                                        {
                                            stream.Write(buffer, 0, byteRead);
                                        }
                                        fs.Close();
                                    }
                                }
                                else
                                {
                                    while ((byteRead = fileToUpload.Stream.Read(buffer, 0, buffer.Length)) != 0)
                                    {
                                        stream.Write(buffer, 0, byteRead);
                                    }
                                }
                            }
                            else
                            {
                                //문자열 데이터
                                string postData = "Content-Disposition: form-data; name=\"" + param.Key + "\"\r\n\r\n" + param.Value;
                                byte[] paramBytes = System.Text.Encoding.UTF8.GetBytes(postData);
                                stream.Write(paramBytes, 0, paramBytes.Length);
                            }

                            //전송프로토콜 경계 
                            stream.Write(boundaryBytes, 0, boundaryBytes.Length);


                            //조회번호
                            string fileIdData = "Content-Disposition: form-data; name=\"id\"\r\n\r\n" + fileId;
                            byte[] fileIdBytes = System.Text.Encoding.UTF8.GetBytes(fileIdData);
                            stream.Write(fileIdBytes, 0, fileIdBytes.Length);

                            //전송프로토콜 경계
                            stream.Write(boundaryBytes, 0, boundaryBytes.Length);


                            //인증키
                            string fileLicensekeyData = "Content-Disposition: form-data; name=\"licenseKey\"\r\n\r\n" + licensekey;
                            byte[] fileLicensekeyBytes = System.Text.Encoding.UTF8.GetBytes(fileLicensekeyData);
                            stream.Write(fileLicensekeyBytes, 0, fileLicensekeyBytes.Length);


                            //전송프로토콜 경계 
                            stream.Write(boundaryBytes, 0, boundaryBytes.Length);


                            //맥주소
                            string fileMacAddressData = "Content-Disposition: form-data; name=\"mac\"\r\n\r\n" + macaddress;
                            byte[] fileMacAddressBytes = System.Text.Encoding.UTF8.GetBytes(fileMacAddressData);
                            stream.Write(fileMacAddressBytes, 0, fileMacAddressBytes.Length);
                        }
                        //트레일러 - 폼전송이 끝났음을 알리는 끝 프로토콜  포스트바운더리 작성

                        byte[] endBoundaryBytes = System.Text.Encoding.ASCII.GetBytes("\r\n--" + formDataBoundary + "--\r\n");
                        stream.Write(endBoundaryBytes, 0, endBoundaryBytes.Length);
                        stream.Close();
                    }
                }

                using (HttpWebResponse httpWResponse = webrequest.GetResponse() as HttpWebResponse)
                {
                    if (webrequest.HaveResponse == true && httpWResponse != null)
                    {
                        // Response cookies join the shared container, so later requests send them
                        // too.
                        cookie.Add(httpWResponse.Cookies);

                        if (httpWResponse.ContentType.Equals("application/download"))
                        {
                            // The buffer is ContentLength bytes when the length is known, else
                            // 4096.
                            byte[] buf = new byte[httpWResponse.ContentLength > 0 ? httpWResponse.ContentLength : 4096];
                            int offset = 0, len;

                            using (Stream stream = httpWResponse.GetResponseStream())
                            using (FileStream fileStream = new FileStream(filePath, FileMode.Create))
                            {
                                do
                                {
                                    len = stream.Read(buf, offset, buf.Length);
                                    fileStream.Write(buf, 0, len);
                                } while (len > 0);
                            }

                            result = "success";
                        }
                        else
                        {
                            using (StreamReader reader = new StreamReader(httpWResponse.GetResponseStream()))
                            {
                                result = reader.ReadToEnd();
                            }
                            webrequest.Abort(); // 반드시 Request Abort 명령을 내려줘야 한다.
                        }
                    }
                    else
                    {
                        logger.Error("서버로부터 비정상 메세지 수신 Error Code [" + httpWResponse.StatusCode + "]");
                    }
                    // Recorded for any reply that did not throw, whichever branch handled it.
                    strStatusCode = ((int)httpWResponse.StatusCode).ToString();
                }
            }
            catch (WebException wex)
            {
                logger.Error("getWebRequestTimestamp WebException wex [" + wex.Message + "]");
                logger.Error("getWebRequestTimestamp WebException wex [" + wex.StackTrace + "]");

                if (wex.Response != null)
                {
                    strStatusCode = ((int)((HttpWebResponse)wex.Response).StatusCode).ToString();
                    logger.Error("Status Code : " + strStatusCode);
                    logger.Error("Status Description : " + ((HttpWebResponse)wex.Response).StatusDescription);
                }
                else
                {
                    strStatusCode = null;
                }
            }
            catch (Exception ex)
            {
                logger.Error("getWebRequestTimestamp Exception ex [" + ex.Message + "]");
                logger.Error("getWebRequestTimestamp Exception ex [" + ex.StackTrace + "]");
            }

            // Any exception leaves result as "". Only the WebException path records a status for
            // getStatusCode.
            return result;
        }
    }

    /*파일 핸들러 클래스*/
    public class FormFile
    {
        /// <summary>
        /// 폼 데이터명 (Parameter name in HTMLFormPost)
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Content type of file (Ex:Image File:image/gif,Text File:text/plain)
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// File phsical path
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// 파일 스트림
        /// </summary>
        public Stream Stream { get; set; }
    }
}
