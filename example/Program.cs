// The library's example, used as its forms used it: searches a category for a keyword and prints
// the notice, the rows of every result page, each listed item's details and the market price.
// Usage: example.exe CATEGORY KEYWORD [LOWEST HIGHEST]
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Windows.Forms;
using kensau;

static class Program
{
    [STAThread]
    static void Main(string[] args)
    {
        Console.WriteLine("Notice:\n" + Getdata.Zalbenex_yori());
        K_Common.kendata ken = Getdata.KenData(args[0]);
        // An unknown category label gives an empty host and category number 0.
        if (ken.S_URL_next == "")
        {
            Console.WriteLine("Unknown category: " + args[0]);
            return;
        }
        // The search takes the keyword percent-encoded as EUC-JP.
        string url = ken.S_URL_next + "/jp/search/auc?p=" + HttpUtility.UrlEncode(args[1], Encoding.GetEncoding("EUC-JP")) + "&auccat=" + ken.S_NO;
        List<string> ids = new List<string>();
        K_Common.Ydata page;
        do
        {
            page = Getdata.GET_kensaku(url);
            Console.WriteLine("Search " + url + "\n" + page.total);
            // Result rows are tab-separated with the item id in field 3; the summary and blank
            // lines have fewer fields.
            foreach (string row in page.total.Split('\n'))
            {
                string[] field = row.Split('\t');
                if (field.Length > 4)
                {
                    ids.Add(field[3]);
                }
            }
            // On the last page url is empty and fl is false, so the loop stops.
            url = page.url;
        } while (page.fl);

        // This uses the same format as the end times, which HI_kankaku turns into whole hours
        // left.
        string now = DateTime.Now.ToString("M月d日 H時m分");
        StringBuilder sellers = new StringBuilder();
        AxSHDocVw.AxWebBrowser browser = new AxSHDocVw.AxWebBrowser();
        foreach (string id in ids)
        {
            browser.Navigate("http://page.auctions.yahoo.co.jp/jp/auction/" + id);
            string html = Common.Web_html(browser);
            // A second argument of 1 also fetches the seller's bad-rating count into waru.
            K_Common.Y_getdata d = Getdata.Y_data(html, 1);
            Console.WriteLine(d.id + d.name + "\n  seller " + d.hito + " (good " + d.yoi + ", bad " + d.waru + ") region " + d.tiki + " " + d.mail + " lng " + d.lng
                + "\n  price " + d.pri + " start " + d.kaisi + " buyout " + d.soku + " hi " + d.hi + " bids " + d.ken + " quantity " + d.kazu
                + "\n  ends" + d.date + ", in " + Getdata.HI_kankaku(d.date, now) + " hours; extension " + d.entyo + " reserve " + d.saira
                + " free shipping " + d.sou + " escrow " + d.esu + " cash on delivery " + d.hiki
                + "\n  shipping " + Common.Ken_soufu(html) + ", payment " + Common.Ken_harai(html));
            sellers.Append(d.hito + "\r\n");
        }

        TextBox min = new TextBox(), max = new TextBox();
        min.Text = args.Length > 3 ? args[2] : "";
        max.Text = args.Length > 3 ? args[3] : "";
        // search takes the highest bound before the lowest.
        K_Common.getdata price = Getdata.search(ken.S_NO.ToString(), args[1], max, min, "1", "", "");
        Console.WriteLine("Market price: status " + price.status + " ctime " + price.ctime + " interval " + price.interval
            + " paging " + price.paging + " hit " + price.hit + "\n" + price.result);

        new Oth().No_sagi(sellers.ToString());
    }
}
