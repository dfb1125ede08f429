/*
 * Expands a template string by replacing each {name} placeholder with a value looked up from
 * several sources. start_parser walks the text with get_next_param and tries, in turn, the
 * NotifCallback event, the notification's extended info map, NDK product info, a hex-coded config
 * item and a few computed names. It calls replace_param for the first source that succeeds. The
 * parse position lives in two fields shared by get_next_param and replace_param, and start_parser
 * resets them on every call. Placeholders that no source resolves stay in the output unchanged.
 */
using NdkApiLib;
using NdkCoreApiLib;
using PSCCGUIUtilsLib;
using PSUAApiLib;
using System;
using System.Collections.Generic;

namespace BridaRex.Utils
{
    public class ParserParamsUtils
    {
        /// <summary>
        /// A subscriber gets first say on each placeholder; a null or empty out value lets the
        /// built-in sources try instead.
        /// </summary>
        public delegate void NotificationCallback(string param, out string result);
        public event NotificationCallback NotifCallback;

        private string m_source_string = string.Empty;

        private ICCGUIConfig m_cachedNdkConfigurationObj = null;
        private INDKMalwareInfoService m_cachedNdkMalwareInfoServiceObj = null;
        /// <summary>
        /// Start and end index of the placeholder found last; pos_end_param is also where the next
        /// search begins.
        /// </summary>
        private int pos_init_param = 0;
        private int pos_end_param = 0;
        private INDKStringMap mapNotificationData = null;

        public ParserParamsUtils(INDKStringMap extendedInfo = null)
        {

            NDKProxy ndkProxy = NDKProxy.getInstance();
            if (ndkProxy.Initialized)
            {
                // The extended info is kept only when the proxy is initialized, which getInstance
                // has already attempted; otherwise every lookup based on the map is skipped.
                mapNotificationData = extendedInfo;
            }
            // Either object may be null; the lookups that use them check for this and report
            // failure.
            m_cachedNdkConfigurationObj = ndkProxy.getObject("PSCCGUIUtils.Config") as ICCGUIConfig;
            m_cachedNdkMalwareInfoServiceObj = ndkProxy.getObject("Ndk.MalwareInfoService") as INDKMalwareInfoService;
        }

        private int get_item_from_config(int lItem, ref string result)
        {
            int res = -1;
            if (m_cachedNdkConfigurationObj != null)
            {
                string tmpResult = string.Empty;
                // On failure, result keeps its previous value; the return is -1 when there is no
                // config object at all.
                res = COMUtils.CallMethod(() => { tmpResult = Convert.ToString(m_cachedNdkConfigurationObj.GetConfigValue(lItem)); });
                if (COMUtils.SUCCEEDED(res))
                    result = tmpResult;
            }
            return res;
        }

        private int get_value_from_config(string strParam, ref string varResult)
        {
            int res = -1;
            if (strParam.IndexOf("cfgitem:") != -1)
            {
                // The text after the prefix is read as hexadecimal, so "cfgitem:1A" asks for item
                // 26; text that isn't hex throws out of start_parser.
                int lTypeConfigParam = Convert.ToInt32(strParam.Substring("cfgitem:".Length), 16);
                res = get_item_from_config(lTypeConfigParam, ref varResult);
            }
            return res;
        }

        private int get_value_from_extend_data(string strParam, ref string varResult)
        {
            int res = -1;
            if (mapNotificationData != null)
            {
                string tmpResult = string.Empty;
                res = COMUtils.CallMethod(() => { tmpResult = Convert.ToString(mapNotificationData.GetElement(strParam)); });
                if (COMUtils.SUCCEEDED(res))
                {
                    // Only the Path and TargetPath entries go through NtPathNameToDosPathName;
                    // other keys are inserted as stored.
                    if (strParam == "Path" || strParam == "TargetPath")
                    {
                        varResult = FileUtils.NtPathNameToDosPathName(tmpResult);
                    }
                    else
                    {
                        varResult = tmpResult;
                    }

                }
            }
            return res;
        }
        private int get_value_from_special_data(string strParam, ref string varResult)
        {
            int res = -1;
            if (strParam.CompareTo("ExtendPcName") == 0)
            {
                // Needs no notification data, so this name always resolves.
                varResult = System.Environment.MachineName;
                res = 0;
            }
            else if (strParam.CompareTo("ExtendMalwareName") == 0)
            {
                if (mapNotificationData != null)
                {
                    int malwareId = 0;
                    // The detection ID from the notification is put into a one-element NDK list
                    // for GetMalwareInfo, and the Name of the first returned entry becomes the
                    // value.
                    res = COMUtils.CallMethod(() => { malwareId = Convert.ToInt32(mapNotificationData.GetElement("DetectionID")); });
                    if (COMUtils.SUCCEEDED(res))
                    {
                        if (m_cachedNdkMalwareInfoServiceObj != null)
                        {
                            NDKProxy ndkProxy = NDKProxy.getInstance();
                            INDKList ptrList = ndkProxy.getObject("Ndk.List") as INDKList;
                            if (ptrList != null)
                            {

                                COMUtils.CallMethod(() => { ptrList.Add(malwareId); });

                                INDKList ptrListNames = null;
                                COMUtils.CallMethod(() => { ptrListNames = m_cachedNdkMalwareInfoServiceObj.GetMalwareInfo(ptrList); });
                                if (ptrListNames != null)
                                {
                                    int lNum = 0;
                                    COMUtils.CallMethod(() => { lNum = ptrListNames.GetSize(); });
                                    if (lNum > 0)
                                    {
                                        INDKMalwareInfo ptrMalwareInfo = null;
                                        COMUtils.CallMethod(() => { ptrMalwareInfo = ptrListNames.GetAt(0) as INDKMalwareInfo; });
                                        if (ptrMalwareInfo != null)
                                        {
                                            string tmpResult = string.Empty;
                                            res = COMUtils.CallMethod(() => { tmpResult = Convert.ToString(ptrMalwareInfo.GetElement("Name")); });
                                            if (COMUtils.SUCCEEDED(res))
                                            {
                                                varResult = tmpResult;
                                                res = 0;
                                            }

                                        }

                                    }

                                }
                            }

                        }
                    }
                }
            }
            else if (strParam.CompareTo("ExtendUrlMalwareInfo") == 0)
            {

                string varResBaseUrl = string.Empty;
                // The base text comes from product info; with no notification map, the result
                // depends only on that lookup and the ID stays 0.
                res = this.get_value_from_uainfo("URL_REDIRECTOR_CI", ref varResBaseUrl);
                int malwareId = 0;
                if (mapNotificationData != null)
                {
                    res = COMUtils.CallMethod(() => { malwareId = Convert.ToInt32(mapNotificationData.GetElement("DetectionID")); });
                }

                if (COMUtils.SUCCEEDED(res))
                {
                    // For example, a base of "B?" and a detection ID of 42 give "B?IDVIRUS=42".
                    varResult = varResBaseUrl + "IDVIRUS=" + malwareId.ToString();
                }
            }
            return res;
        }

        private int get_value_from_uainfo(string strParam, ref string varResult)
        {
            int res = -1;
            NDKProxy ndkProxy = NDKProxy.getInstance();
            IUAInfo ptrUAInfo = ndkProxy.getObject("UA.ProductInfo") as IUAInfo;
            if (ptrUAInfo != null)
            {
                string varData = string.Empty;
                // Three product queries are tried in order (product data, product info, then
                // white-label info), and the first one that succeeds supplies the value; the
                // latter two also receive the name itself as their last argument.
                res = COMUtils.CallMethod(() => { varData = Convert.ToString(ptrUAInfo.GetProductData(strParam)); });
                if (COMUtils.FAILED(res))
                {
                    res = COMUtils.CallMethod(() =>
                                                {
                                                    varData = Convert.ToString(ptrUAInfo.GetProductInfo(strParam, null, null, strParam));
                                                });
                    if (COMUtils.FAILED(res))
                    {
                        res = COMUtils.CallMethod(() => { varData = Convert.ToString(ptrUAInfo.GetWhiteLabelInfo(strParam, null, strParam)); });
                    }
                }
                if (COMUtils.SUCCEEDED(res))
                    varResult = varData;
            }
            return res;
        }

        private string get_next_param()
        {
            //Find the next '{'
            pos_init_param = m_source_string.IndexOf('{', pos_end_param);
            if (pos_init_param != -1)
            {
                //Find the first '}' after pos_init_param
                pos_end_param = m_source_string.IndexOf('}', pos_init_param);
            }
            else
                pos_end_param = -1;
            string strOut = string.Empty;
            // A '{' with no later '}' ends the scan the same way as no brace at all, because the
            // empty string stops start_parser; an empty "{}" does the same. Nested braces aren't
            // matched: "{a{b}" yields "a{b".
            if (pos_end_param != -1)
            {
                strOut = m_source_string.Substring((pos_init_param + 1), (pos_end_param - pos_init_param - 1));
            }
            return strOut;
        }
        private void replace_param(string strValue)
        {
            // String.Replace swaps every occurrence of the exact "{name}" text, so repeated
            // placeholders are all filled in one step.
            m_source_string = m_source_string.Replace(m_source_string.Substring(pos_init_param, (pos_end_param - pos_init_param) + 1), strValue);
            // The next search starts where the inserted value begins, so braces inside a value are
            // parsed as placeholders too. For an unresolved placeholder, pos_end_param still
            // points at its '}', and the search moves on past it.
            pos_end_param = pos_init_param;
        }

        public string start_parser(string source)
        {
            this.m_source_string = source;
            // Resetting both positions lets one instance parse another template. For example, "Hi
            // {ExtendPcName}!" finds '{' at 3 and '}' at 16 and yields the 12-character name
            // starting at index 4.
            pos_init_param = pos_end_param = 0;

            string strParam = this.get_next_param();
            while (!string.IsNullOrEmpty(strParam))
            {
                string strResult = null;
                // lRes starts at -1 and becomes 0 only when the callback supplies a non-empty
                // value. Each later source is tried only while lRes still counts as failed, so the
                // order of the checks below sets their priority.
                int lRes = -1;
                if (this.NotifCallback != null)
                {
                    string notificationResult = null;
                    NotifCallback(strParam, out notificationResult);
                    if (!string.IsNullOrEmpty(notificationResult))
                    {
                        strResult = notificationResult;
                        lRes = 0;
                    }
                }
                if (COMUtils.FAILED(lRes))
                {
                    lRes = get_value_from_extend_data(strParam, ref strResult);
                }
                if (COMUtils.FAILED(lRes))
                {
                    lRes = this.get_value_from_uainfo(strParam, ref strResult);
                }
                if (COMUtils.FAILED(lRes))
                {
                    lRes = get_value_from_config(strParam, ref strResult);
                }
                if (COMUtils.FAILED(lRes))
                {

                    lRes = get_value_from_special_data(strParam, ref strResult);
                }
                if (COMUtils.SUCCEEDED(lRes))
                {
                    this.replace_param(strResult);
                }

                strParam = this.get_next_param();
            }

            return m_source_string;

        }
    }
}
