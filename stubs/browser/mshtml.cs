// Stand-in for the mshtml interop types that Common.Web_html reads: the loaded page's root element
// and its markup. AxSHDocVw.AxWebBrowser hands them on.
namespace mshtml
{
    public interface IHTMLDocument3
    {
        IHTMLElement documentElement { get; }
    }

    public interface IHTMLElement
    {
        string outerHTML { get; }
    }
}
