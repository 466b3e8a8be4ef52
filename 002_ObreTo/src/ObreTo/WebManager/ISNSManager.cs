/*
 * What a sign-in manager offers: tokens, the user's data and picture, log-out.
 */
using System.Drawing;

namespace ObreTo.WebManager
{
    internal interface ISNSManager
    {
        bool GetToken();
        void GetUserData();
        Bitmap GetWebImageAsync(string url);
        bool InitUserToken(string cur_url);
        int Logout();
    }
}
