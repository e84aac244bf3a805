// Stand-in for the Internet Explorer browser control (AxSHDocVw.AxWebBrowser), a host that these
// machines lack. It shows nothing: Navigate loads the page through WebRequest, so the proxy setting
// and file: addresses apply, decodes it by the charset that the response names, and Document hands
// its markup on as the mshtml document that Common.Web_html reads.
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace AxSHDocVw
{
    public class AxWebBrowser : Control
    {
        public object Document { get; private set; }

        public void Navigate(string url)
        {
            using (WebResponse response = WebRequest.Create(url).GetResponse())
            {
                string charset = (response as HttpWebResponse)?.CharacterSet;
                Encoding encoding = string.IsNullOrEmpty(charset) ? Encoding.UTF8 : Encoding.GetEncoding(charset);
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), encoding))
                {
                    Document = new Page(reader.ReadToEnd());
                }
            }
        }

        class Page : mshtml.IHTMLDocument3, mshtml.IHTMLElement
        {
            public Page(string markup) { outerHTML = markup; }

            public mshtml.IHTMLElement documentElement { get { return this; } }

            public string outerHTML { get; private set; }
        }
    }
}
