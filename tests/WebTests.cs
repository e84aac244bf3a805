/*
 * Checks the calls that fetch pages over HTTP: the search result pages and their paging, the
 * time-left format, bad ratings, the market-price search, and the notice. Requests use
 * WebRequest's default proxy. Through swaps that proxy for a port on this machine and restores it
 * afterwards, so a test can make a request fail or reach a second local server. Failures are
 * expected to give empty results, and the market-price search also shows a dialog, which
 * LibraryTests.Answer reports.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Xunit;
using kensau;

// Through the stand-in server that the README's test command starts and names in http_proxy.
public class WebTests
{
    /// <summary>
    /// First result page of a keyword search in category 23336; later pages add &amp;b= with the
    /// number of the first item.
    /// </summary>
    static readonly string Computers = "http://search3.auctions.yahoo.co.jp/jp/search/auc?p=%A5%D1%A5%BD%A5%B3%A5%F3&auccat=23336";

    /// <summary>Runs call with the proxy pointed at proxy, a port on this machine.</summary>
    static void Through(int proxy, Action call)
    {
        IWebProxy before = WebRequest.DefaultWebProxy;
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + proxy);
        try { call(); }
        finally { WebRequest.DefaultWebProxy = before; }
    }

    [Fact]
    public void GET_kensaku_lists_every_item_of_each_page()
    {
        K_Common.Ydata first = Getdata.GET_kensaku(Computers);
        Assert.StartsWith("2ページ中1ページ目を表示（合計：3点）\n\n", first.total);
        string[] rows = first.total.Split('\n');
        // The header line, a blank line, two item rows and the empty piece after the final newline
        // make five.
        Assert.Equal(5, rows.Length);
        // Row fields: bids, price with its comma and 円 removed and a trailing space, time left,
        // item id, title, a field that is 1 or empty, and an empty trailing field.
        Assert.Matches("^0\t1500 \t[0-9]+日00時間00分\tb1000002\tノートパソコン用 ACアダプタ\t\t$", rows[2]);
        Assert.Matches("^3\t12000 \t[0-9]+日00時間00分\tb1000001\tノートパソコン 15インチ\t1\t$", rows[3]);
        Assert.True(first.fl);
        // Page one lists two items, so the next page starts at item 3. The last page gives fl
        // false and an empty url, which ends the example's loop.
        Assert.Equal(Computers + "&b=3", first.url);

        K_Common.Ydata last = Getdata.GET_kensaku(first.url);
        Assert.Contains("\tb1000003\tデスクトップパソコン 本体\t1\t\n", last.total);
        Assert.False(last.fl);
        Assert.Equal("", last.url);
    }

    [Fact]
    public void GET_kensaku_pads_the_time_left()
    {
        string file = Path.GetTempFileName();
        // Time left always comes out as d日HH時間MM分: hours alone fill minutes with 00, and minutes
        // alone, with or without font tags, fill hours with 00.
        string[][] cases = { new[] { "nowrap>5時間", "0日05時間00分" }, new[] { "nowrap>12時間", "0日12時間00分" },
            new[] { "nowrap><FONT COLOR=RED><B>3分", "0日00時間03分" }, new[] { "nowrap><FONT COLOR=RED>45分", "0日00時間45分" } };
        foreach (string[] c in cases)
        {
            // Written in EUC-JP, the encoding the example also uses for search keywords.
            File.WriteAllText(file, "<tr BGCOLOR=\"#ffffff\"><td><a href=\"x/b1\">本</a></td><td nowrap>1,000 円</td><td " + c[0]
                + "</td></tr><tr BGCOLOR=\"#cccccc\"></tr>", Encoding.GetEncoding("EUC-JP"));
            Assert.Equal("\n\n0\t1000 \t" + c[1] + "\tb1\t本\t\t\n", Getdata.GET_kensaku(new Uri(file).AbsoluteUri).total);
        }
        // A row with no title link.
        File.WriteAllText(file, "<tr BGCOLOR=\"#ffffff\"><td>本</td><td nowrap>1,000 円</td><td nowrap>5時間</td></tr><tr BGCOLOR=\"#cccccc\"></tr>", Encoding.GetEncoding("EUC-JP"));
        // Without a title link, both the id and the title are empty, but the row keeps its seven
        // tab-separated fields.
        Assert.Equal("\n\n0\t1000 \t0日05時間00分\t\t\t\t\n", Getdata.GET_kensaku(new Uri(file).AbsoluteUri).total);
        File.Delete(file);
    }

    [Fact]
    public void Y_data_fetches_the_bad_ratings_of_an_item_page()
    {
        AxSHDocVw.AxWebBrowser browser = new AxSHDocVw.AxWebBrowser();
        browser.Navigate("http://page.auctions.yahoo.co.jp/jp/auction/b2000003");
        K_Common.Y_getdata d = Getdata.Y_data(Common.Web_html(browser), 1);
        Assert.Equal("  文庫本 推理小説 5冊", d.name);
        Assert.Equal(3, d.waru);
        Assert.Equal(4.5, d.hi);
        Assert.Equal("冊子小包", Common.Ken_soufu(Common.Web_html(browser)));
    }

    [Fact]
    public void GET_warui_reads_the_count_or_empty()
    {
        Assert.Equal("3", Getdata.GET_warui("http://rating.auctions.yahoo.co.jp/jp/show/rating?userID=tanaka01"));
        // A page without the rating count gives an empty string rather than an error.
        Assert.Equal("", Getdata.GET_warui(new Uri(Path.Combine(LibraryTests.Here, "item.htm")).AbsoluteUri));
    }

    [Fact]
    public void Search_reads_the_market_price_and_waits_its_interval()
    {
        // The bounds are passed as TextBoxes, with max before min in the argument list.
        TextBox max = new TextBox { Text = "20000" }, min = new TextBox { Text = "5000" };
        DateTime start = DateTime.Now;
        K_Common.getdata price = Getdata.search("23336", "パソコン", max, min, "1", "", "");
        // The call takes at least a second, matching the interval of "1" in the reply.
        Assert.True((DateTime.Now - start).TotalSeconds >= 1);
        Assert.Equal(new[] { "200", "1", "last", "2" }, new[] { price.status, price.interval, price.paging, price.hit });
        Assert.Matches("^[0-9]+$", price.ctime);
        // Each result line holds an id, an end time, a price and a title, separated by tabs.
        Assert.Equal("a9000001\t2026-11-02 21:00\t15000\tノートパソコン 14インチ\na9000002\t2026-11-10 22:30\t9800\tノートパソコン 13インチ\n", price.result);
    }

    [Fact]
    public void Search_warns_when_the_server_does_not_answer()
    {
        TextBox box = new TextBox();
        K_Common.getdata price = new K_Common.getdata();
        // Nothing answers on port 1, so search shows a dialog captioned ダウンエラーメッセージ and leaves
        // status, hit and result empty.
        Through(1, () => Assert.Equal("ダウンエラーメッセージ", LibraryTests.Answer(DialogResult.OK,
            () => price = Getdata.search("0", "本", box, box, "1", "", ""))));
        Assert.Equal(new[] { "", "", "" }, new[] { price.status, price.hit, price.result });
    }

    [Fact]
    public void Notice_is_read_with_its_tags_removed_or_empty()
    {
        Assert.Equal("unko\n年末年始の検索について\r\n12月30日から1月3日まで、落札相場の検索が混み合います。\r\n時間をおいてお試しください。\n\n", Getdata.Zalbenex_yori());
        Through(1, () => Assert.Equal("", Getdata.Zalbenex_yori()));

        // A second stand-in whose notice page lacks the marker.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        Process server = Process.Start("python3", "\"" + Path.Combine(LibraryTests.Here, "../../../../stubs/standin.py") + "\" " + port + " \"" + Path.Combine(LibraryTests.Here, "item.htm") + "\"");
        try
        {
            bool up = false;
            // Connection attempts for up to five seconds, until the server accepts.
            for (int i = 0; i < 50 && !up; i++)
            {
                try { new TcpClient("127.0.0.1", port).Close(); up = true; }
                catch (SocketException) { System.Threading.Thread.Sleep(100); }
            }
            Assert.True(up);
            // The notice page from this server lacks the marker, so the notice comes back empty.
            Through(port, () => Assert.Equal("", Getdata.Zalbenex_yori()));
        }
        finally { server.Kill(); }
    }
}
