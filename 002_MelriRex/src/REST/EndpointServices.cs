/*
 * Holds process-wide flags for REST activity and internet availability, and defines a login
 * request that sends form-encoded credentials. LoginEndpoint stores the id and password, turns on
 * SetCookies and starts the request from its own constructor; SendRequestData writes the request
 * body to the given stream.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Geom;
using Framework;
using System.Windows;

namespace MelriRex.REST
{
    public static class EndpointServices
    {
        public static bool ServiceActive = false;
        public static bool CanceledNoInternet = false;

        public static bool AnyServicesActive()
        {
            return ServiceActive;
        }

        public static bool NoInternet = false;
    }

    public class LoginEndpoint : EndpointBase
    {
        private string _id;
        private string _pw;

        public LoginEndpoint(string id, string pw, System.Threading.SendOrPostCallback consumer, object state)
            : base(new Uri(MelriRexURL, "/api/login"), "POST", "application/x-www-form-urlencoded", consumer, state)
        {
            // The credentials and SetCookies are assigned before DoRequest, so they are already in
            // place when the request starts.
            _id = id;
            _pw = pw;
            SetCookies = true;
            DoRequest();
        }

        protected override void SendRequestData(Stream stream)
        {
            StringBuilder inputData = new StringBuilder();
            if (CadCore.BrandUtils.LoginWithEmail)
                inputData.Append("email=");
            else
                inputData.Append("email=");
            inputData.Append(System.Web.HttpUtility.UrlEncode(_id));
            inputData.Append("&password=" + System.Web.HttpUtility.UrlEncode(_pw));
            Byte[] requestBytes = Encoding.UTF8.GetBytes(inputData.ToString());
            stream.Write(requestBytes, 0, requestBytes.Length);
        }
    }
}
