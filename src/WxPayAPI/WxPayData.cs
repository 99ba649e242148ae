/*
 * Holds a key-value map for WeChat Pay messages that converts to and from flat XML and JSON and
 * computes the MD5 signature. Keys are kept in ordinal order, so ToXml, ToJson and MakeSign all
 * list fields by the byte order of their names. That is the order the signature string is built
 * in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using Newtonsoft.Json;

namespace WxPayAPI
{
    //微信支付的数据：按字段名排序
    public class WxPayData
    {
        /// <summary>
        /// Ordinal comparison sorts by character code, not by culture rules, so results do not
        /// depend on the server's locale.
        /// </summary>
        SortedDictionary<string, object> m_values = new SortedDictionary<string, object>(StringComparer.Ordinal);

        public void SetValue(string key, object value)
        {
            m_values[key] = value;
        }

        /// <summary>
        /// A missing key gives null rather than throwing.
        /// </summary>
        public object GetValue(string key)
        {
            object value;
            m_values.TryGetValue(key, out value);
            return value;
        }

        public bool IsSet(string key)
        {
            return m_values.ContainsKey(key);
        }

        public string ToXml()
        {
            var xml = new StringBuilder("<xml>");
            foreach (var pair in m_values)
            {
                // Each value is written inside CDATA; a null value becomes an empty element.
                xml.Append("<" + pair.Key + "><![CDATA[" + pair.Value + "]]></" + pair.Key + ">");
            }
            return xml.Append("</xml>").ToString();
        }

        public void FromXml(string xml)
        {
            var doc = new XmlDocument();
            doc.LoadXml(xml);
            foreach (XmlNode node in doc.DocumentElement.ChildNodes)
            {
                // Every child of the root element becomes a string entry, replacing any existing
                // value with the same name.
                SetValue(node.Name, node.InnerText);
            }
        }

        public string ToJson()
        {
            return JsonConvert.SerializeObject(m_values);
        }

        //k=v&…&key=<wxpay_key> 的 MD5
        public string MakeSign()
        {
            // Empty values and the sign field are skipped: fields {a:1, b:"", c:2} give
            // "a=1&c=2&key=<wxpay_key>" before hashing.
            var fields = m_values.Where(pair => pair.Key != "sign" && !string.IsNullOrEmpty(pair.Value?.ToString()))
                .Select(pair => pair.Key + "=" + pair.Value);
            return CFTool.Request.SignUtils.GetMD5(string.Join("&", fields) + "&key=" + System.Configuration.ConfigurationManager.AppSettings["wxpay_key"]);
        }

        public bool CheckSign()
        {
            // Returns false when no sign is present.
            return IsSet("sign") && GetValue("sign").ToString() == MakeSign();
        }
    }
}
