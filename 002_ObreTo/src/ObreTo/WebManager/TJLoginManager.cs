/*
 * Reads a session id from a URL: InitUserToken parses the sessId query parameter and stores it in
 * the public sessId field. It returns false and leaves the field unchanged when the parameter is
 * missing or empty.
 */
using System.Drawing;
using System.Net.Mail;
using System.Net.Mime;
using System.Web;

namespace ObreTo.WebManager
{
    internal class TJLoginManager : ISNSManager
    {
        public string sessId = string.Empty;

        public bool GetToken()
        {
            throw new NotImplementedException();
        }

        public void GetUserData()
        {
            throw new NotImplementedException();
        }

        public Bitmap GetWebImageAsync(string url)
        {
            throw new NotImplementedException();
        }

        public bool InitUserToken(string cur_url)
        {
            // The Uri constructor throws for a string that is not an absolute URI. For example, a
            // query of "?sessId=abc&x=1" yields "abc".
            Uri uri = new Uri (cur_url);
            string? sessid = HttpUtility.ParseQueryString(uri.Query).Get("sessId");
            if (string.IsNullOrEmpty(sessid))
            {
                return false;
            }

            sessId = sessid;
            return true;
        }

        public int Logout()
        {
            throw new NotImplementedException();
        }
    }
}
