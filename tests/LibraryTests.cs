/*
 * Checks the library's offline behaviour: category lookup, parsing of a saved item page, text
 * matchers, end-time arithmetic, DataSet XML files, the settings file, input filters, sleeping,
 * and the hand-off of seller names to HANTEI.exe. Item pages come from item.htm in the output
 * folder, loaded through AxWebBrowser and Common.Web_html just as the example loads live pages.
 * Answer closes the message boxes that the library raises and reports their caption, so a test can
 * check which dialog appeared, or that none did. Tests that change the working directory put it
 * back in a finally block.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using Xunit;
using kensau;

// Dialogs are answered by a timer that looks at every open form, and the working directory is
// changed: no two tests may run at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class LibraryTests
{
    /// <summary>
    /// Output folder of the test run, where item.htm is read from; WebTests uses it as well.
    /// </summary>
    internal static readonly string Here = AppDomain.CurrentDomain.BaseDirectory;

    /// <summary>Runs call, answering each dialog it shows; returns the caption of the last one, or null.</summary>
    internal static string Answer(DialogResult answer, Action call)
    {
        string caption = null;
        // A Windows Forms timer ticks only while a message loop runs. A modal message box runs
        // one, so the tick fires while the dialog waits, and never once call has returned.
        Timer timer = new Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            // Setting DialogResult closes a modal form and removes it from OpenForms, so the loop
            // walks a copy of the list.
            foreach (Form f in new ArrayList(Application.OpenForms))
            {
                // Overwritten on every form found, so the last dialog answered is the one
                // reported.
                caption = f.Text;
                f.DialogResult = answer;
            }
        };
        timer.Start();
        try { call(); }
        finally { timer.Dispose(); }
        return caption;
    }

    static string ItemPage()
    {
        AxSHDocVw.AxWebBrowser browser = new AxSHDocVw.AxWebBrowser();
        // A file: URI goes through the same WebRequest path as a web address.
        browser.Navigate(new Uri(Path.Combine(Here, "item.htm")).AbsoluteUri);
        return Common.Web_html(browser);
    }

    [Fact]
    public void KenData_gives_host_and_category_of_a_label()
    {
        Assert.Equal("http://search.auctions.yahoo.co.jp", Getdata.KenData("すべてのオークション").S_URL_next);
        Assert.Equal(23632, Getdata.KenData("家電、AV、カメラ").S_NO);
        Assert.Equal("http://search5.auctions.yahoo.co.jp", Getdata.KenData("チケット、金券").S_URL_next);
        Assert.Equal(2084043920, Getdata.KenData("チケット、金券").S_NO);
        // Separated by ASCII commas instead of the ideographic ones in the known label, so the
        // lookup fails: the host comes back empty and the category number 0, the case the example
        // treats as unknown.
        K_Common.kendata unknown = Getdata.KenData("家電,AV,カメラ");
        Assert.Equal("", unknown.S_URL_next);
        Assert.Equal(0, unknown.S_NO);
    }

    [Fact]
    public void Y_data_reads_an_item_page_from_the_browser()
    {
        string html = ItemPage();
        Assert.DoesNotContain("\r\n", html);
        // The second argument is 0 here and waru comes out 0; WebTests passes 1 on a live page and
        // gets 3.
        K_Common.Y_getdata d = Getdata.Y_data(html, 0);
        Assert.Equal("  ノートパソコン 15インチ", d.name);
        Assert.Equal("tanaka01", d.hito);
        Assert.Equal(152, d.yoi);
        Assert.Equal(0, d.waru);
        Assert.Equal("　12月20日 21時00分", d.date);
        // Prices and counts stay strings, each with a trailing space except the quantity.
        Assert.Equal(new[] { "12000 ", "20000 ", "8000 ", "3 ", "1" }, new[] { d.pri, d.soku, d.kaisi, d.ken, d.kazu });
        Assert.Equal(1.5, d.hi);
        Assert.Equal(new[] { "東京都", "b1000001", "http://www.example.jp/tanaka/shop.html" }, new[] { d.tiki, d.id, d.mail });
        Assert.Equal(16, d.lng);
        // Five flags joined in the order entyo, saira, sou, esu, hiki, each ○ or ×.
        Assert.Equal("○×××○", d.entyo + d.saira + d.sou + d.esu + d.hiki);
    }

    [Fact]
    public void Y_data_rules_for_missing_and_other_fields()
    {
        string html = ItemPage();
        // Each Replace hides or changes one marker on the page: a new seller reads as 0 good
        // ratings, a missing buyout price as "0", a hidden region as "-", and the flags become
        // ×○○○×.
        K_Common.Y_getdata d = Getdata.Y_data(html.Replace(">152<", ">新規<").Replace("希望落札価格", "").Replace("東京都", "公開されていません")
            .Replace(">あり<", ">自動延長はありません<").Replace("開始価格", "<TD>最低落札価格</TD>開始価格").Replace("落札者が", "出品者が")
            .Replace("出品者はエスクロー", "").Replace("商品代引", ""), 0);
        Assert.Equal(0, d.yoi);
        Assert.Equal("0", d.soku);
        Assert.Equal("-", d.tiki);
        Assert.Equal("×○○○×", d.entyo + d.saira + d.sou + d.esu + d.hiki);
        d = Getdata.Y_data(html.Replace("現在の価格", ""), 0);
        Assert.Equal("", d.pri);
        Assert.Equal(0, d.hi);
    }

    [Fact]
    public void Ken_soufu_and_Ken_harai_give_the_first_method_in_their_order()
    {
        // The first method in the order the function tests them, not the order in the text: the
        // input names ヤマト before 定形外, yet 定形外郵便 wins. Text with no known method gives "".
        Assert.Equal("定形外郵便", Common.Ken_soufu("発送：ヤマト、定形外"));
        Assert.Equal("黒猫ヤマト宅急便", Common.Ken_soufu("発送：黒猫、普通郵便"));
        Assert.Equal("", Common.Ken_soufu("発送：手渡し"));
        Assert.Equal("ゆうパック", Common.Ken_soufu("ゆうパック（着払い）"));
        Assert.Equal("郵便振替", Common.Ken_harai("郵便振替のみ"));
        Assert.Equal("1", Common.Ken_harai("支払：銀行振込、イーバンク銀行"));
        Assert.Equal("金券", Common.Ken_harai("支払：商品券"));
        Assert.Equal("", Common.Ken_harai("支払：相談"));
    }

    [Fact]
    public void HI_henkan_and_HI_kankaku_read_end_times()
    {
        // HI_henkan takes the year from today, and a second argument of 1 moves it to the next
        // year. Text that is not a date gives 1 January 2004.
        int year = DateTime.Today.Year;
        Assert.Equal(new DateTime(year, 12, 31, 23, 59, 0), Getdata.HI_henkan("　12月31日 23時59分", 0));
        Assert.Equal(new DateTime(year + 1, 1, 2, 3, 4, 0), Getdata.HI_henkan("1月2日 3時4分", 1));
        Assert.Equal(new DateTime(2004, 1, 1), Getdata.HI_henkan("終了", 0));
        // From 1月1日 10:30 to 1月3日 12:00 is 49.5 hours, reported as 49. The next case crosses the
        // year end: 12月31日 22:00 to 1月1日 2:00 is 4 hours.
        Assert.Equal(49, Getdata.HI_kankaku("1月3日 12時00分", "1月1日 10時30分"));
        Assert.Equal(4, Getdata.HI_kankaku("1月1日 2時00分", "12月31日 22時00分"));
    }

    [Fact]
    public void Seiki_Nuku_gives_the_first_match_or_empty()
    {
        Assert.Equal("b123", Common.Seiki_Nuku("ID b123 b456", @"b\d+"));
        Assert.Equal("", Common.Seiki_Nuku("ID なし", @"b\d+"));
    }

    [Fact]
    public void X_save_and_X_load_keep_a_DataSet_as_indented_UTF8_XML()
    {
        string file = Path.GetTempFileName();
        DataSet set = new DataSet("list");
        set.Tables.Add("item").Columns.Add("title");
        set.Tables[0].Rows.Add("ノートパソコン");
        set.Tables[0].Rows.Add("文庫本");
        // Getdata and Common each have X_save and X_load, and the test mixes them to show that
        // either can read the other's file.
        Getdata.X_save(set, file);
        set.Tables[0].Rows.RemoveAt(1);
        // Writing the one-row set after the two-row one must replace the whole file: only one row
        // comes back.
        Common.X_save(set, file);
        // The root element is named after the DataSet and each nesting level is indented by two
        // spaces.
        Assert.StartsWith("<list>" + Environment.NewLine + "  <item>" + Environment.NewLine + "    <title>ノートパソコン<", File.ReadAllText(file));
        DataSet back = new DataSet();
        Getdata.X_load(back, file);
        Assert.Equal(new object[] { "ノートパソコン" }, back.Tables["item"].Rows[0].ItemArray);
        Assert.Single(back.Tables["item"].Rows);
        Getdata.X_save(back, file);
        DataSet again = new DataSet();
        Common.X_load(again, file);
        Assert.Equal("ノートパソコン", again.Tables["item"].Rows[0]["title"]);
        File.Delete(file);
    }

    [Fact]
    public void Save_settei_writes_config_m_xml_and_shows_only_a_message_given()
    {
        string before = Directory.GetCurrentDirectory();
        // Save_settei writes config_m.xml to the current directory, so the test works in the temp
        // folder.
        Directory.SetCurrentDirectory(Path.GetTempPath());
        try
        {
            Common.SysOption option = new Common.SysOption { u_name = "山田商店" };
            option.m_hina[0] = "ご落札ありがとうございます";
            // With an empty message no dialog appears, so Answer returns null.
            Assert.Null(Answer(DialogResult.OK, () => new Common().Save_settei(option, "")));
            Common.SysOption read;
            using (StreamReader r = new StreamReader("config_m.xml"))
            {
                read = (Common.SysOption)new XmlSerializer(typeof(Common.SysOption)).Deserialize(r);
            }
            Assert.Equal("山田商店", read.u_name);
            Assert.Equal("ご落札ありがとうございます", read.m_hina[0]);
            Assert.Equal("設定", Answer(DialogResult.OK, () => new Common().Save_settei(option, "保存しました")));
        }
        finally { Directory.SetCurrentDirectory(before); }
    }

    [Fact]
    public void Conf_is_true_only_for_Yes()
    {
        // Each starts at the opposite of the expected answer, so the assertions prove that Conf
        // returned a value.
        bool yes = false, no = true;
        Assert.Equal("ＯＫ？", Answer(DialogResult.Yes, () => yes = new Common().Conf()));
        Answer(DialogResult.No, () => no = new Common().Conf());
        Assert.True(yes);
        Assert.False(no);
    }

    [Fact]
    public void Key_Dame_and_Suzi_nomi_refuse_a_non_digit_with_a_warning()
    {
        KeyPressEventArgs letter = new KeyPressEventArgs('a'), digit = new KeyPressEventArgs('7');
        // Key_Dame warns with the caption 例外 and sets Handled for a letter; a digit passes with no
        // dialog.
        Assert.Equal("例外", Answer(DialogResult.OK, () => Common.Key_Dame(letter)));
        Assert.Null(Answer(DialogResult.OK, () => Common.Key_Dame(digit)));
        Assert.True(letter.Handled);
        Assert.False(digit.Handled);
        // Suzi_nomi refuses even backspace.
        letter = new KeyPressEventArgs('\b');
        Assert.Equal("数字のみ", Answer(DialogResult.OK, () => K_Common.Suzi_nomi(letter)));
        Assert.Null(Answer(DialogResult.OK, () => K_Common.Suzi_nomi(digit)));
        Assert.True(letter.Handled);
        Assert.False(digit.Handled);
    }

    [Fact]
    public void Sleep_waits_while_the_message_loop_runs()
    {
        foreach (Action<int> sleep in new Action<int>[] { Common.sleep, K_Common.sleep })
        {
            int ticks = 0;
            using (Timer timer = new Timer { Interval = 100 })
            {
                timer.Tick += (s, e) => ticks++;
                timer.Start();
                DateTime start = DateTime.Now;
                sleep(1);
                // sleep(1) must take between one and two seconds.
                Assert.InRange((DateTime.Now - start).TotalSeconds, 1, 2);
            }
            // A 100 ms timer ticking more than three times during the wait shows that messages
            // kept being handled.
            Assert.True(ticks > 3);
        }
    }

    [Fact]
    public void No_sagi_writes_Shift_JIS_and_starts_HANTEI()
    {
        string before = Directory.GetCurrentDirectory(), dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(dir);
        // HANTEI.exe is copied into a fresh folder so that sagi_adr.dat and HANTEI.log from an
        // earlier run cannot be read.
        File.Copy(Path.Combine(Here, "../../../../stubs/HANTEI.exe"), Path.Combine(dir, "HANTEI.exe"));
        Directory.SetCurrentDirectory(dir);
        try
        {
            new Oth().No_sagi("tanaka01\r\n山田");
            // The names must be written byte for byte in Shift_JIS, keeping the CRLF between them.
            Assert.Equal(Encoding.GetEncoding("Shift_JIS").GetBytes("tanaka01\r\n山田"), File.ReadAllBytes("sagi_adr.dat"));
            string log = "";
            // No_sagi does not wait for HANTEI.exe to finish, so the log is polled for up to 50 ×
            // 100 ms, until it ends with the last name.
            for (int i = 0; i < 50 && !log.EndsWith("山田"); i++)
            {
                System.Threading.Thread.Sleep(100);
                log = File.Exists("HANTEI.log") ? File.ReadAllText("HANTEI.log") : "";
            }
            Assert.Equal("HANTEI.exe received:\ntanaka01\r\n山田", log);
        }
        finally { Directory.SetCurrentDirectory(before); }
    }
}
