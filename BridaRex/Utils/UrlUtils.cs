/*
 * Reads a single name=value parameter from a URL string, and extends WebClient so that it keeps
 * the last response and exposes its HTTP status code.
 */
using System;
using System.Net;

namespace BridaRex.Utils
{
    class UrlUtils
    {
        /// <summary>
        /// Finds the first "name=" by plain substring search and returns the text up to the next
        /// "&amp;" or to the end. For "a?x=1&amp;y=2" and "y", no "&amp;" follows, so the result is
        /// "2". It returns "" when either argument is null or the name is absent.
        /// </summary>
        public static string getUrlParam(string url, string paramName)
        {
            string res = "";

            if (url != null && paramName != null)
            {
                try
                {
                    string p = paramName + "=";

                    int s = url.IndexOf(p);

                    if (s >= 0)
                    {
                        int e = 0;

                        try { e = url.IndexOf("&", s); }
                        catch (Exception) { }

                        int i = s + p.Length;

                        // If e equals i the value is empty, and Substring(i, 0) gives "".
                        if (e >= i)
                        {
                            int l = e - i;

                            res = url.Substring(i, l);
                        }
                        else
                        {
                            res = url.Substring(i);
                        }
                    }
                }
                catch (Exception) { }
            }

            return res;
        }

    }

    /// <summary>
    /// Only the IAsyncResult overload of GetWebResponse is overridden, so m_Resp is set only for
    /// responses obtained through that path.
    /// </summary>
    class WebClientEx : WebClient
    {
        private WebResponse m_Resp;

        protected override WebResponse GetWebResponse(WebRequest Req, IAsyncResult ar)
        {
            return m_Resp = base.GetWebResponse(Req, ar);
        }

        /// <summary>
        /// Returns OK when there is no stored response or the response is not an HttpWebResponse.
        /// </summary>
        public HttpStatusCode StatusCode
        {
            get
            {
                if (m_Resp != null && m_Resp is HttpWebResponse)
                {
                    return (m_Resp as HttpWebResponse).StatusCode;
                }
                /// Always ok
                return HttpStatusCode.OK;
            }
        }

    } /// class WebClientEx
}
