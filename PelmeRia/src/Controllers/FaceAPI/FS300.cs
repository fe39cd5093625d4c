using System;

using System.Text;
using System.Net;


using Fentevo.FentevoLib.Logger;


using System.IO;

using System.Collections.Specialized;
using System.Reflection;
using System.Net.Configuration;


namespace PelmeRia.Controllers.FaceAPI
{
    public class FS300
    {


        #region Constants
        /// <summary>
        /// Compared against the X-PSPStatus header; "000" is the only value APICall and Login treat
        /// as success.
        /// </summary>
        public const string ACCU_FACE_RESULT_OK = "000";
        public const string ACCU_FACE_UNKNOWN_ERROR = "EEE";
        public const string ACCU_FACE_ENROLL_MODE_ENROLLING = "ENROLLING";
        public const string ACCU_FACE_ENROLL_MODE_SELECTING = "SELECTING";
        public const string ACCU_FACE_ENROLL_MODE_CANCELING = "CANCELING";
        public const string ACCU_FACE_ENROLL_MODE_TIMEOUT = "TIMEOUT";
        public const string ACCU_FACE_ENROLL_MODE_WRITING = "WRITING";
        public const string ACCU_FACE_ENROLL_MODE_NONE = "NONE";
        public const string ACCU_FACE_USER_LIST_DELIM = "\r\n";
        #endregion

        #region Variables
        private int Id;
        private string DeviceId;


        /// <summary>
        /// One container per FS300 object, attached to every request, so the cookie set by a
        /// successful Login is sent with later APICall requests.
        /// </summary>
        private CookieContainer cookie;

        /// <summary>
        /// Keeps the settings object last passed to Add.
        /// </summary>
        private FentevoData InitSettings;
        private FentevoData Settings;

        private string PSPusername;
        private string PSPpassword;
        private string PSPAddress;
        private string PSPDeviceUrl;
        /// <summary>
        /// Holds the X-PSPMessage header of the most recent response; Add resets it to empty.
        /// </summary>
        private string PSPLastMessage;
        #endregion

        /// <summary>
        /// Created on first use by the second Log overload.
        /// </summary>
        Fentevo.FentevoLib.Logger.IMessageLog logger = null;
        public FS300(int id)
        {
            Id = id;
            // Label used in log lines when no device is given, e.g. id 7 gives "c7".
            DeviceId = "c" + Id;
            
            this.cookie = new CookieContainer();
            // The flag is static, so it applies to every HttpWebRequest in the process, not only
            // this device; the bool result is ignored.
            SetUseUnsafeHeaderParsing(true);

        }

        /// <summary>
        /// Logs with no function name, this object's label and debug level 10.
        /// </summary>
        private void Log(Fentevo.FentevoLib.Logger.Message msgLevel, string msg)
        {
            Log(msgLevel, msg, "", DeviceId, 10, null);
        }
        private void Log(Message msgLevel, string msg, string function, string device, int dbgLevel = 10, System.Exception e = null)
        {
            if (this.logger == null)
                this.logger = MessageLogFactory.GetMessageLogger();

            // Empty or whitespace device falls back to the "c"+Id label; APICall passes the host
            // address instead.
            if (String.IsNullOrWhiteSpace(device))
                device = DeviceId;

            logger.LogMessage(msgLevel, "Device: " + device + " " + msg, "", function, e, dbgLevel);
        }


        public void Add(FentevoData settings)
        {
            InitSettings = settings;

            PSPusername = settings.Get("Username");
            PSPpassword = settings.Get("Password");
            PSPAddress = settings.Get("ControllerHost");
            PSPDeviceUrl = "http://" + PSPAddress.Trim() + "/pspapi/";
            PSPLastMessage = String.Empty;
        }


        
        /// <summary>
        /// Reads the stream as UTF-8 line by line and returns the text after Header in the first
        /// line containing it, or empty if none; lines are consumed up to the match. Header
        /// "X-PSPStatus: " and line "X-PSPStatus: 000" give "000".
        /// </summary>
        private string CheckPSPResponseHeaders(string Header, Stream data)
        {
            Encoding enc =  System.Text.Encoding.GetEncoding("utf-8");

            StreamReader sr = new StreamReader(data, enc);

            string line = String.Empty;
            while (!sr.EndOfStream)
            {
                line = sr.ReadLine();

                if (line.IndexOf(Header) >= 0)
                {
                    int index = line.IndexOf(Header);
                    return line.Substring(index + Header.Length);
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Returns null when the header is absent.
        /// </summary>
        private string CheckPSPResponseHeaders(WebHeaderCollection Headers, string HeaderName)
        {
            return Headers[HeaderName];
        }

       
        //Vse klici gredo preko funkcije APICall kjer se nastavi avtentifikacijski cookie,
        //in poklice funkcijo ter rezultat vrne nazaj.
        private string APICall(string PSPApi, string PSPAction = "", System.Collections.Specialized.NameValueCollection PSPparameters = null)
        {


            
            HttpWebRequest accessPSP;


            string PostData;

            string PSPurl;

            // Overwritten by the X-PSPStatus value once a response arrives.
            string ResCode = ACCU_FACE_UNKNOWN_ERROR;


            PostData = String.Empty;

            //Action
            //Vsi klici za katere je potrebna posebna akcija morajo imeti
            //Action
            if (PSPAction != String.Empty)
            {
               PostData = PostData + "Action=" + PSPAction;
            }
            //Add attributes
            if (PSPparameters != null)
            {

                // The delimiter starts empty only when no action was added, so the body never
                // begins with "&"; action "Get" with Id=5 gives "Action=Get&Id=5".
                string delimiter = PostData == String.Empty ? String.Empty : "&";
                foreach(string Attribute in PSPparameters.Keys)
                {
                    // Values are percent-escaped and null values become empty; keys and the action
                    // are inserted unescaped.
                    PostData = PostData + delimiter + Attribute + "=" + Uri.EscapeDataString(PSPparameters.Get(Attribute) ?? String.Empty);
                    delimiter = "&";
                }
            }
            //Nastavimo celotni url PSP opreme in ji posljemo post request.
            PSPurl = PSPDeviceUrl + PSPApi.Trim();
            accessPSP = (HttpWebRequest) WebRequest.Create(PSPurl);
 
            // Sends the body at once instead of waiting for a 100 Continue reply; the setting is
            // on the ServicePoint shared by requests to this host.
            accessPSP.ServicePoint.Expect100Continue = false;
            accessPSP.CookieContainer = cookie;
            // Stays empty when there is no body, so a bodiless POST carries no form content type.
            accessPSP.ContentType = String.Empty;
            accessPSP.Method = "POST";


            if (PostData != string.Empty) 
            {
                // Escaped values are pure ASCII; non-ASCII characters in keys or the action would
                // be encoded as '?'.
                ASCIIEncoding encoding = new ASCIIEncoding();
                byte[] Data = encoding.GetBytes(PostData);
                accessPSP.ContentLength = Data.Length;
                accessPSP.ContentType = "application/x-www-form-urlencoded";
                Stream outputStream = accessPSP.GetRequestStream();
                outputStream.Write(Data, 0, Data.Length);
                outputStream.Close();
            }

            // Poberemo odgovor in preberemo njegove sporocilne glave. (headers)
            WebResponse resp = accessPSP.GetResponse();
            Stream respStream = resp.GetResponseStream();
           
            // A missing header yields null, which differs from "000" and is logged and returned as
            // failure. HTTP error statuses make GetResponse throw a WebException, so they never
            // reach this check.
            ResCode = resp.Headers["X-PSPStatus"];
            PSPLastMessage = resp.Headers["X-PSPMessage"];
            if (ResCode != ACCU_FACE_RESULT_OK) //If not Result = OK
            {
               Log(Fentevo.FentevoLib.Logger.Message.MSG_ERROR_UNEXPECTED, "FS-300 API Error: " + ResCode, "APICall", this.PSPAddress, 10, null);
               Log(Fentevo.FentevoLib.Logger.Message.MSG_ERROR_UNEXPECTED, "FS-300 API Error message: " + PSPLastMessage, "APICall", this.PSPAddress, 10, null);
               Log(Fentevo.FentevoLib.Logger.Message.MSG_ERROR_UNEXPECTED, "FS-300 API: " + PSPApi + " Action: " + PSPAction, "APICall", this.PSPAddress, 10, null);
            }

            // Closing the response releases the connection for reuse by the next call.
            resp.Close();


            return ResCode;

        }


        /// <summary>
        /// Login to PSP device to acquire authentification cookie.
        /// Must be performed to acquire session then other API can be aceessed.
        /// This function must be called sucsessfuly before next call of other API function.
        /// </summary>
        /// <returns>True if cookie is acquired, false otherwise</returns>
        public bool Login()
        {
            string PSPResult;
            System.Collections.Specialized.NameValueCollection PSPParameters = new System.Collections.Specialized.NameValueCollection();

            PSPParameters["AUTH_Username"] = PSPusername;
            PSPParameters["AUTH_Password"] = PSPpassword;
            PSPParameters["AUTH_Encrypt"] = "PLAIN";

            // No action is sent, so the body holds only the three AUTH_ fields; any session cookie
            // the device sets is stored in the shared container.
            PSPResult = APICall("authentication.psp", String.Empty, PSPParameters);

            if (PSPResult == ACCU_FACE_RESULT_OK)
            {
                return true;
            }

            else
            {
                return false;
            }
        }


        /// <summary>
        /// Uses reflection to set the private property of the framework that is responsable for parsing like Set-Cookie
        /// Next time when we use WebRequest or WebResponse we will get all response headers.
        /// </summary>
        private static bool SetUseUnsafeHeaderParsing(bool b)
        {
            // Looks up the System.Net.Configuration assembly through SettingsSection, gets the
            // internal SettingsSectionInternal type, reads its static Section property for the
            // live instance, then sets its private useUnsafeHeaderParsing field; each step returns
            // false if the member is not found in the running framework.
            Assembly assembly = Assembly.GetAssembly(typeof(SettingsSection));
            if (assembly == null) return false;
            Type settingsSectionType = assembly.GetType("System.Net.Configuration.SettingsSectionInternal");
            if (settingsSectionType == null) return false;
            object SettingsSectionInternal = settingsSectionType.InvokeMember("Section",
                                                                              BindingFlags.Static |
                                                                              BindingFlags.NonPublic | BindingFlags.GetProperty,
                                                                              null,
                                                                              null, new object[] { });
            if (SettingsSectionInternal == null) return false;

            FieldInfo useUnsafeHeaderParsing = settingsSectionType.GetField("useUnsafeHeaderParsing",
                                                                            BindingFlags.NonPublic | BindingFlags.Instance);
            if (useUnsafeHeaderParsing == null) return false;
            useUnsafeHeaderParsing.SetValue(SettingsSectionInternal, b);
            return true;
        }

    }
} // End namespace
