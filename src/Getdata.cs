/*
 * Scrapes auction search pages, item pages, seller rating pages and a market-price API over HTTP,
 * and turns each response into one of the K_Common structs by regex matching and string stripping.
 * HI_kankaku builds on HI_henkan to turn two month-day-hour-minute texts into a whole-hour gap,
 * moving to the next year when the gap would be negative. Y_data pulls item fields from a page the
 * caller has already fetched and, when asked, calls GET_warui to get a count from a second page.
 * GET_kensaku flattens one results page into tab-separated rows plus a next-page link. search
 * waits for the server-given interval before returning, and X_save and X_load store a DataSet as
 * an XML file.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Net;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Data;

namespace kensau
{
    /// <summary>
    /// Declared as a struct but used only through its static methods, so no instance is ever
    /// created.
    /// </summary>
    struct Getdata
    {
        //開始時間終了時間のテキストから終了時間のデータを出す関数
        internal static DateTime HI_henkan(string moto, int x)
        {
            // Each regex takes the digits just before the first 月, 日, 時 and 分 in the text, so
            // "12月31日23時59分" gives month 12, day 31, hour 23 and minute 59. When x is 0 the
            // current year is used, and any other x uses the next year.
            DateTime dt;
            try
            {
                Regex r_g = new Regex(@"[0-9]*月");
                Regex r_h = new Regex(@"[0-9]*日");
                Regex r_y = new Regex(@"[0-9]*時");
                Regex r_f = new Regex(@"[0-9]*分");

                Match m = r_g.Match(moto);
                Match h = r_h.Match(moto);

                Match y = r_y.Match(moto);
                Match f = r_f.Match(moto);

                if (x == 0)
                {
                    dt = new DateTime(DateTime.Today.Year, Convert.ToInt32(m.Value.Replace("月", "")),
                       Convert.ToInt32(h.Value.Replace("日", "")),
                       Convert.ToInt32(y.Value.Replace("時", "")),
                       Convert.ToInt32(f.Value.Replace("分", "")), 0);
                }
                else
                {
                    dt = new DateTime(DateTime.Today.Year + 1, Convert.ToInt32(m.Value.Replace("月", "")),
                      Convert.ToInt32(h.Value.Replace("日", "")),
                      Convert.ToInt32(y.Value.Replace("時", "")),
                      Convert.ToInt32(f.Value.Replace("分", "")), 0);
                }
            }
            catch
            {
                // A missing unit leaves an empty match value, which Convert.ToInt32 rejects. That,
                // or an impossible date such as day 31 in a 30-day month, lands here and yields
                // midnight on 1 January 2004.
                dt = new DateTime(2004, 1, 1, 0, 0, 0);
            }
            return dt;
        }

        //開始時間終了時間のテキストから残り時間を出力する関数
        //戻り値は残り時間（時間）
        internal static double HI_kankaku(string kara, string korewo)
        {
            double S;

            DateTime dt = Getdata.HI_henkan(korewo, 0);

            DateTime Dsoto = Getdata.HI_henkan(kara, 0);

            // kara is the later time and korewo the earlier one, both first placed in the current
            // year.
            TimeSpan ts = Dsoto - dt;

            // Minutes are dropped. Example: kara 3月2日10時30分 minus korewo 3月1日8時45分 is 1 day 1 hour
            // 45 minutes, so S = 25.
            S = ts.Days * 24 + ts.Hours;
            // A negative gap means kara falls after the new year. Example: korewo 12月31日20時0分 and
            // kara 1月1日2時0分 give a negative S, so kara is moved to next year, giving 6.
            if (S < 0)
            {
                dt = Getdata.HI_henkan(korewo, 0);
                Dsoto = Getdata.HI_henkan(kara, 1);

                ts = Dsoto - dt;

                S = ts.Days * 24 + ts.Hours;
            }

            return S;
        }

        //検索URLを検索カテゴリーによって引っ張ってくる関数
        internal static K_Common.kendata KenData(string str_in)
        {
            K_Common.kendata l_kendata;
            // Maps a category label to a search host and a category number. Every branch sets both
            // fields because the struct must be fully assigned before it is returned.
            if (str_in == "すべてのオークション")
            {
                l_kendata.S_URL_next = "http://search.auctions.yahoo.co.jp";
                l_kendata.S_NO = 0;
            }
            else if (str_in == "コンピュータ")
            {
                l_kendata.S_URL_next = "http://search3.auctions.yahoo.co.jp";
                l_kendata.S_NO = 23336;
            }
            else if (str_in == "家電、AV、カメラ")
            {
                l_kendata.S_URL_next = "http://search3.auctions.yahoo.co.jp";
                l_kendata.S_NO = 23632;
            }
            else if (str_in == "音楽")
            {
                l_kendata.S_URL_next = "http://search3.auctions.yahoo.co.jp";
                l_kendata.S_NO = 22152;
            }
            else if (str_in == "本、雑誌")
            {
                l_kendata.S_URL_next = "http://search4.auctions.yahoo.co.jp";
                l_kendata.S_NO = 21600;
            }
            else if (str_in == "映画、ビデオ")
            {
                l_kendata.S_URL_next = "http://search4.auctions.yahoo.co.jp";
                l_kendata.S_NO = 21964;
            }
            else if (str_in == "おもちゃ、ゲーム")
            {
                l_kendata.S_URL_next = "http://search4.auctions.yahoo.co.jp";
                l_kendata.S_NO = 25464;
            }
            else if (str_in == "ホビー、カルチャー")
            {
                l_kendata.S_URL_next = "http://search5.auctions.yahoo.co.jp";
                l_kendata.S_NO = 24242;
            }
            else if (str_in == "アンティーク、コレクション")
            {
                l_kendata.S_URL_next = "http://search5.auctions.yahoo.co.jp";
                l_kendata.S_NO = 20000;
            }
            else if (str_in == "スポーツ、レジャー")
            {
                l_kendata.S_URL_next = "http://search4.auctions.yahoo.co.jp";
                l_kendata.S_NO = 24698;
            }
            else if (str_in == "自動車")
            {
                l_kendata.S_URL_next = "http://search1.auctions.yahoo.co.jp";
                l_kendata.S_NO = 26318;
            }
            else if (str_in == "ファッション")
            {
                l_kendata.S_URL_next = "http://search2.auctions.yahoo.co.jp";
                l_kendata.S_NO = 23000;
            }
            else if (str_in == "アクセサリー、時計")
            {
                l_kendata.S_URL_next = "http://search5.auctions.yahoo.co.jp";
                l_kendata.S_NO = 23140;
            }
            else if (str_in == "美容、健康")
            {
                l_kendata.S_URL_next = "http://search3.auctions.yahoo.co.jp";
                l_kendata.S_NO = 42177;
            }
            else if (str_in == "食品、飲料")
            {
                l_kendata.S_URL_next = "http://search4.auctions.yahoo.co.jp";
                l_kendata.S_NO = 23976;
            }
            else if (str_in == "住まい、インテリア")
            {
                l_kendata.S_URL_next = "http://search5.auctions.yahoo.co.jp";
                l_kendata.S_NO = 24198;
            }
            else if (str_in == "事務、店舗用品")
            {
                l_kendata.S_URL_next = "http://search5.auctions.yahoo.co.jp";
                l_kendata.S_NO = 22896;
            }
            else if (str_in == "花、園芸")
            {
                l_kendata.S_URL_next = "http://search5.auctions.yahoo.co.jp";
                l_kendata.S_NO = 26086;
            }
            else if (str_in == "チケット、金券")
            {
                l_kendata.S_URL_next = "http://search5.auctions.yahoo.co.jp";
                l_kendata.S_NO = 2084043920;
            }
            else if (str_in == "ベビー用品")
            {
                l_kendata.S_URL_next = "http://search4.auctions.yahoo.co.jp";
                l_kendata.S_NO = 24202;
            }
            else if (str_in == "タレントグッズ")
            {
                l_kendata.S_URL_next = "http://search3.auctions.yahoo.co.jp";
                l_kendata.S_NO = 2084032594;
            }
            else if (str_in == "コミック、アニメグッズ")
            {
                l_kendata.S_URL_next = "http://search5.auctions.yahoo.co.jp";
                l_kendata.S_NO = 20060;
            }
            else if (str_in == "その他")
            {
                l_kendata.S_URL_next = "http://search3.auctions.yahoo.co.jp";
                l_kendata.S_NO = 26084;
            }
            else
            {
                // An unrecognised label gives an empty host and number 0.
                l_kendata.S_NO = 0;
                l_kendata.S_URL_next = "";
            }
            return l_kendata;
        }

        //DATASETをXMLにセーブする基本的なファイルIO
        internal static void X_save(DataSet dset, string fn)
        {
            // FileMode.Create replaces any existing file at fn.
            FileStream fsobj = new FileStream(fn, FileMode.Create);
            XmlTextWriter xwobj = new XmlTextWriter(fsobj, Encoding.UTF8);
            xwobj.Formatting = Formatting.Indented;
            try
            {
                // The DataSet's data is written without an inline schema. Closing the writer in
                // finally also closes the FileStream under it.
                dset.WriteXml(xwobj);
            }
            finally
            {
                xwobj.Close();
            }
        }

        //XMLを変数にロードするための基本的なファイルIO
        internal static void X_load(DataSet l_dset, string fn)
        {
            // FileMode.Open throws if fn does not exist.
            FileStream fsobj = new FileStream(fn, FileMode.Open);
            XmlTextReader trobj = new XmlTextReader(fsobj);
            try
            {
                // Rows are read into the DataSet the caller passed in, so the result comes back
                // through that argument rather than a return value.
                l_dset.ReadXml(trobj);
            }
            finally
            {
                trobj.Close();
            }
        }

        /// <summary>
        /// Fetches one fixed page decoded as Shift_JIS. Its text is returned only when it contains
        /// a marker substring; otherwise, or on any exception, the result is an empty string.
        /// </summary>
        internal static string Zalbenex_yori()
        {
            try
            {
                //webデータを持ってきて返す関数
                string data;
                string webdata = "";
                HttpWebRequest Web = WebRequest.Create("http://home.example/auct/Zalbenex_yori.htm") as HttpWebRequest;
                HttpWebResponse WebResponse = Web.GetResponse() as HttpWebResponse;
                StreamReader sr = new StreamReader(WebResponse.GetResponseStream(), Encoding.GetEncoding("Shift_JIS"));
                data = sr.ReadToEnd();
                sr.Close();
                if (data.IndexOf("unko") >= 0)
                {
                    // The string is a regex alternation, so each listed tag or word is removed
                    // wherever it appears. Matching is case-sensitive, so lowercase tags are kept.
                    string a = "<HEAD>|RALSARIA|<TITLE>|</TITLE>|</HEAD>|<BODY>|</BODY>|</HTML>|<HTML>";
                    data = Regex.Replace(data, a, "");
                    // Each <BR> becomes a CRLF line break for display.
                    data = Regex.Replace(data, "<BR>", "\r\n");
                    webdata = data;
                }

                return webdata;
            }
            catch
            {
                return "";
            }
        }


        //出品者の悪い評価の数を取ってくる関数
        internal static string GET_warui(string url)
        {
            //url = http://rating.auctions.yahoo.co.jp/jp/show/rating?userID="id"1日評価の悪い数を取る
            string a = "0";
            // Network or decoding exceptions are not caught here, so they reach the caller.
            WebClient client = new WebClient();
            Stream stream = client.OpenRead(url);
            StreamReader streamReader = new StreamReader(stream, Encoding.GetEncoding("EUC-JP"));
            // Newlines are removed so that the pattern can match across what were separate lines
            // of the page.
            string b = streamReader.ReadToEnd().Replace("\n", "");
            streamReader.Close();
            stream.Close();

            // The + is escaped in the pattern but written literally in the replacement string,
            // which is why the two texts differ.
            Regex r = new Regex(@"center><font size=""\+2"">[0-9]+");
            Match m = r.Match(b);
            // If the pattern finds nothing, m.Value is empty, so the result is "" rather than the
            // starting "0". Y_data treats "" as zero.
            a = m.Value.Replace(@"center><font size=""+2"">", "");

            return a;
        }

        /// <summary>
        /// Casting a to double makes the division floating-point, so b = 0 gives Infinity, or NaN
        /// when a is also 0, instead of an exception.
        /// </summary>
        internal static double suu(int a, int b)
        {
            // The ratio a / b. Example: a = 7, b = 2 gives 3.5.
            return (double)a / b;
        }

        //商品データを取ってくる関数
        internal static K_Common.Y_getdata Y_data(string c, int waruyo)
        {
            K_Common.Y_getdata old;

            // Every field starts as "" or 0, so anything the page lacks comes back empty rather
            // than unassigned.
            old.date = ""; old.entyo = ""; old.kazu = ""; old.ken = "";
            old.pri = ""; old.saira = ""; old.soku = ""; old.sou = "";
            old.waru = 0; old.name = "";
            old.yoi = 0;
            old.hito = ""; old.lng = 0; old.kikan = ""; old.esu = "";
            old.hiki = ""; old.tiki = ""; old.mail = ""; old.id = "";
            old.kaisi = ""; old.hi = 0;

            // Only CRLF pairs are removed. Because . does not match a newline, the later .*
            // patterns can then run across what were separate lines.
            c = c.Replace("\r\n", "");

            //商品名の部分（のみ）をスクレイピングする
            Regex r_name = new Regex(@"<TITLE>.*</TITLE>");
            Match c_naiyou = r_name.Match(c);

            //評価値の部分をスクレイピングする
            Regex r_hyouka = new Regex(@"([0-9]+</A>\） )|(新規)|(利用制限中)");
            Match hyouka = r_hyouka.Match(c);

            //出品者の部分をスクレイピングする
            Regex r_id = new Regex(@"user/[a-z0-9A-Z_]+");
            Match id = r_id.Match(c);

            //日付をスカレイピングする
            Regex r_tou = new Regex(@"終了日時：</TD><TD>.{0,100}分");
            // The greedy .{0,100} runs to the last 分 within 100 characters of the label.
            Match tou = r_tou.Match(c);

            //現在の価格をスカレイピングする
            Regex r_pri = new Regex(@"現在の価格：</TD><TD><B>[0-9,]+ 円");
            Match pri = r_pri.Match(c);


            //希望落札価格をスカレイピングする
            Regex r_soku = new Regex(@"希望落札価格：</B></TD>.*? 円</B>");
            // The lazy .*? stops at the first " 円</B>" after the label, so the match stays inside
            // the price cell.
            Match soku = r_soku.Match(c);

            //当初の値段をスカレイピングする
            Regex r_kaisi = new Regex(@"開始価格：</TD><TD>[0-9,]+ 円");
            Match kaisi = r_kaisi.Match(c);


            //入札件数のすべてをスカレイピングする。
            Regex r_ken = new Regex(@"入札件数：</TD><TD>[0-9]+ <SMALL>（");
            Match ken = r_ken.Match(c);

            //数量のすべてをスカレイピングする。
            Regex r_num = new Regex(@"数量：</TD><TD>[0-9]+</TD></TR><TR><TD>入札件数");
            // The quantity counts only when its cell is directly followed by the bid-count row.
            Match num = r_num.Match(c);

            //メールアドレスをスクレイピング
            Regex r_mail = new Regex(@"[!-;A-~]+@[!-;A-~]+\.[!-;A-~]+");
            Match mail = r_mail.Match(c);

            Regex r_tiki = new Regex(@"(出品地域：</TD><TD noWrap>)[^<]+<");
            Match tiki = r_tiki.Match(c);
            // Keeps the text between the region label and the next tag.
            old.tiki = tiki.Value.Replace("出品地域：</TD><TD noWrap>", "").Replace("<", "");

            Regex r_op_id = new Regex(@"オークションID：</TD><TD>[0-9a-zA-Z]+");
            Match op_id_w = r_op_id.Match(c);
            old.id = op_id_w.Value.Replace(@"オークションID：</TD><TD>", "");

            // A region shown as not public is stored as "-".
            if (old.tiki == "公開されていません")
            {
                old.tiki = "-";
            }
            


            //出品者情報をスクレイピング
            Regex r_zyouhou = new Regex(@"(<TABLE cellSpacing=0 cellPadding=4 width=""100%"" border=0>).* </TD>");
            // The greedy .* runs from the table start to the last " </TD>" anywhere after it in
            // the page.
            Match zyouhou = r_zyouhou.Match(c);

            //出品者情報
            Regex r_ki = new Regex(@"[!-~]+");

            // lng counts the characters left after removing every run of printable ASCII, the
            // three phone labels, and half-width and full-width spaces. Example: "<TD>東京
            // 市外局番03</TD>" becomes "東京 市外局番", then "東京 ", then "東京", so lng = 2.
            old.lng = r_ki.Replace(zyouhou.Value, "").Replace("市外局番", "").Replace("市内局番", "").Replace("電話番号", "").Replace(" ", "").Replace("　", "").Length;

            //メールアドレス
            Regex r_a_mail = new Regex(@"http:\/\/[a-z]+[.]+[a-z./0-9]+(pdf|htm)[l]?");
            // Despite the field name, this takes the first http link in the seller block that ends
            // in pdf, htm or html.
            Match a_mail = r_a_mail.Match(zyouhou.Value);
            old.mail = a_mail.Value.Replace(@"""\>", "");

            //延長はあるかないか
            if (c.IndexOf(@"自動延長はありません") > 0)
            {
                old.entyo = "×";
            }
            else
            {
                old.entyo = "○";
            }

            //最低落札価格があるかどうか
            if (c.IndexOf(@"最低落札価格<") > 0)
            {
                old.saira = "○";
            }
            else
            {
                old.saira = "×";
            }


            //送料出品者負担か
            if (c.IndexOf(@"落札者が送料を負担") > 0)
            {
                old.sou = "×";
            }
            else
            {
                old.sou = "○";
            }
            //エスクローかどうか
            if (c.IndexOf(@"出品者はエスクローサービスの利用を選択していません") > 0)
            {
                old.esu = "×";
            }
            else
            {
                old.esu = "○";
            }
            //商品代引かどうか
            if (c.IndexOf("商品代引") > 0)
            {
                old.hiki = "○";
            }
            else
            {
                old.hiki = "×";
            }
            // Only the label text is stripped, so values such as the prices keep a trailing space.
            // Convert.ToInt32 accepts that space.
            old.kazu = num.Value.Replace(@"数量：</TD><TD>", "").Replace(@"</TD></TR><TR><TD>入札件数", "");
            old.ken = ken.Value.Replace(@"入札件数：</TD><TD>", "").Replace(@"<SMALL>（", "");
            old.soku = (soku.Value).Replace(@"希望落札価格：</B></TD><TD bgColor=#ffffcc><B>", "").Replace(@"円</B>", "").Replace(",", "");
            old.pri = (pri.Value).Replace(@"現在の価格：</TD><TD><B>", "").Replace(@"円", "").Replace(",", "");
            old.kaisi = (kaisi.Value).Replace(@"開始価格：</TD><TD>", "").Replace(@"円", "").Replace(",", "");
            // hi stays 0 when the current price or start price was not found.
            if (old.pri != "" && old.kaisi != "")
            {
                // Example: "1,500 円" and "1,000 円" become "1500 " and "1000 ", so hi = 1.5.
                old.hi = Getdata.suu(Convert.ToInt32(old.pri), Convert.ToInt32(old.kaisi));
            }
            if (old.soku == "")
            {
                old.soku = "0";
            }
            // The end time gets a full-width space in front and keeps any markup between the label
            // and 分.
            old.date = "　" + (tou.Value).Replace(@"終了日時：</TD><TD>", "");
            old.hito = (id.Value).Replace(@"user/", "");

            // A status word or no match at all gives 0 for yoi. Otherwise only the digits are left
            // to parse.
            if (hyouka.Value.Replace(@"</A>） ", "") == "新規" || hyouka.Value.Replace(@"</A>） ", "") == "利用制限中" || hyouka.Value.Replace(@"</A>） ", "") == "")
            {
                old.yoi = 0;
            }
            else
            {
                old.yoi = Convert.ToInt32(hyouka.Value.Replace(@"</A>） ", ""));
            }
            // The title loses its site prefix and gets two leading spaces.
            old.name = "  " + c_naiyou.Value.Replace(@"<TITLE>Yahoo!オークション - ", "").Replace(@"</TITLE>", "");
            Regex HA = new Regex("http://rating.auctions.yahoo.co.jp/jp/show/rating\\?userID=[0-9a-zA-Z]+");
            Match H_waru = HA.Match(c);
            string a = "";
            // Any waruyo other than 1 skips the extra page fetch and leaves waru at 0.
            if (waruyo == 1)
            {
                a = GET_warui(H_waru.Value);
            }
            if (a == "")
            {
                old.waru = 0;
            }
            else
            {
                old.waru = Convert.ToInt32(a);
            }
            return old;
        }

        //ＵＲＬを取得して該当部分の元表示データを作る
        internal static K_Common.Ydata GET_kensaku(string k_url)
        {
            K_Common.Ydata Y_data;
            // fl stays true unless no next-page link is found.
            Y_data.total = ""; Y_data.url = ""; Y_data.fl = true;
            string zero_days = "0日";
            string zero_hours = "00時間";
            string zero_minutes = "00分";


            string gazou = "";
            string kakaku = "";
            string genka = "";
            string hito = "";
            string plus = "";
            string time_left = "";
            // A row with no title link gets an empty ID and title.
            string[] csstr;

            WebClient client = new WebClient();
            Stream stream = client.OpenRead(k_url);
            StreamReader streamReader = new StreamReader(stream, Encoding.GetEncoding("EUC-JP"));
            // Newlines are removed so that each row pattern can span the row's markup.
            string s = streamReader.ReadToEnd().Replace("\n", "");
            streamReader.Close();
            stream.Close();

            // A row ends at the farthest "</td></tr>" within 700 characters of its start.
            Regex r = new Regex(@"(<tr BGCOLOR=""#ffffff"">|<tr BGCOLOR=""#ffff99"">).{0,700}</td></tr>");
            // The link match is a word character and digits, then ">", the title and "</a>".
            // Splitting 'x123">Lamp</a>' on '>' gives 'x123"', "Lamp</a" and "", which the next
            // lines clean up to "x123" and "Lamp".
            Regex r_link = new Regex(@"\w\d+"">.{0,85}</a>");
            Regex r_next = new Regex(@"<a href=[!-z]+次");
            Regex r_kazu = new Regex(@"[,\d\s]* 円");
            Regex r_bids = new Regex(@"[0-9]+</A></b></td>");
            Regex r_page = new Regex(@"<b>[\d]+</b>ページ中<b>[\d]+</b>ページ目を表示（合計：[\d]+点）");
            Regex r_left = new Regex(@"(nowrap>|nowrap><FONT COLOR=RED>|nowrap><FONT COLOR=RED><B>)[\d\s]+(分|時間|日)");


            MatchCollection mc = r.Matches(s);

            foreach (Match m in mc)
            {
                plus = m.Value;

                Match a = r_link.Match(plus);

                if (plus.IndexOf("画像あり") > 0)
                {
                    // gazou is "1" when the row mentions an image, and "" otherwise.
                    gazou = "1";
                }
                else
                {
                    gazou = "";
                }
                csstr = a.Success ? a.Value.Split('>') : new string[] { "", "" };
                csstr[0] = csstr[0].Replace("\"", "");
                csstr[1] = csstr[1].Replace("</a", "");

                Match kazu = r_kazu.Match(plus);
                kakaku = kazu.Value.Replace(@"<b>", "");

                // genka keeps the digits and any whitespace, with commas and 円 removed.
                genka = kakaku.Replace(",", "").Replace(@"円", "");

                Match bids = r_bids.Match(plus);
                hito = bids.Value.Replace(@"</A></b></td>", "");
                // A row with no bid count shows 0 bids.
                if (hito == "")
                {
                    hito = "0";
                }

                // The time cell may start with red font tags. If none of the three units is
                // present, time_left stays "".
                Match left = r_left.Match(plus);
                time_left = left.Value;
                //以下整形した後
                time_left = time_left.Replace("<small>", "");
                time_left = time_left.Replace("<b>", "");
                time_left = time_left.Replace("<B>", "");
                time_left = time_left.Replace("<FONT COLOR=RED>", "");
                time_left = time_left.Replace("nowrap>", "");
                
                // The remaining time is padded into a fixed "D日HH時間MM分" shape. Example: "5時間"
                // becomes "0日05時間00分", and "3分" becomes "0日00時間03分".
                if (time_left.IndexOf("日") > 0)
                {
                    // A day count shows only days, so hours and minutes are filled with zeros:
                    // "2日" becomes "2日00時間00分".
                    time_left = time_left + zero_hours + zero_minutes;
                }
                else if (time_left.IndexOf("時間") > 0)
                {
                    // Single-digit values get a leading zero: "12時間" becomes "0日12時間00分".
                    if (Convert.ToInt32(time_left.Replace("時間", "")) >= 10)
                    {
                        time_left = zero_days + time_left + zero_minutes;
                    }
                    else
                    {
                        time_left = zero_days + "0" + time_left + zero_minutes;
                    }
                }
                else if (time_left.IndexOf("分") > 0)
                {
                    if (Convert.ToInt32(time_left.Replace("分", "")) >= 10)
                    {
                        time_left = zero_days + zero_hours + time_left;
                    }
                    else
                    {
                        time_left = zero_days + zero_hours + "0" + time_left;
                    }
                }

                // Each row is put in front of the earlier ones, so rows end up in reverse page
                // order. The fields are bids, price, time left, ID, title and image flag.
                Y_data.total = hito + "\t" + genka + "\t" + time_left + "\t" + csstr[0] + "\t" + csstr[1] + "\t" + gazou + "\t\n" + Y_data.total;
            }
            Match kazua = r_page.Match(s);
            // Removing the bold tags leaves the page summary as plain text, for example
            // "3ページ中1ページ目を表示（合計：120点）".
            string kazu_t = kazua.Value.Replace("<b>", "").Replace("</b>", "");

            Match url1 = r_next.Match(s);
            string url_n = url1.Value;
            // The href prefix and the '">次' suffix are stripped, leaving just the link to the next
            // page.
            url_n = url_n.Replace("<a href=\"", "");
            url_n = url_n.Replace("\">次", "");

            if (url_n == "")
            {
                Y_data.fl = false;
            }
            // The page summary line and a blank line go before all the rows.
            Y_data.total = kazu_t +"\n"+ "\n" + Y_data.total;
            Y_data.url = url_n;

            return Y_data;
        }

        //落札相場のデータをwebから取ってくる関数
        internal static K_Common.getdata search(string c, string key, TextBox max, TextBox min, string pag, string ct, string id)
        {
            K_Common.getdata s_Ydata;
            // The keyword is URL-encoded as EUC-JP. The price bounds are taken from the text boxes
            // as typed.
            string URL = "http://www.aucfan.com/search_api?c=" + c + "&q=" + System.Web.HttpUtility.UrlEncode(key, System.Text.Encoding.GetEncoding("EUC-JP")) + "&l=" + min.Text + "&u=" + max.Text + "&p=" + pag + "&ctime=" + ct + "&i=" + id;
            HttpWebRequest Web = WebRequest.Create(URL) as HttpWebRequest;
            // Timeout is in milliseconds, so the request waits 10 seconds.
            Web.Timeout = 10000;
            Web.UserAgent = @"ZALBENEX/kensaku/1.1(zalbenex@mail.example)";
            HttpWebResponse WebResponse = null;
            try
            {
                WebResponse = Web.GetResponse() as HttpWebResponse;
            }
            catch
            {
                // After the warning, every field comes back empty.
                System.Windows.Forms.MessageBox.Show("指定した Web ページが応答していません！\nこの原因は回線が混雑しているかデーター供給元のサーバーがダウンしているかです。しばらく経ってからアクセスしてみてください。なお、本ソフトはデーター供給元のデーターを使用しております。ヘルプにも記載しているとおり、サービスに永続性が保証されているわけではないことから、サーバーが復旧しない限り本ソフトの落札相場検索はできません。\n\n本ソフトは現状での利用をしていただいている関係上、復旧がなされない限り、この件については対応が困難であることをご了承ください。", "ダウンエラーメッセージ", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                s_Ydata.result = ""; s_Ydata.status = ""; s_Ydata.ctime = "";
                s_Ydata.interval = ""; s_Ydata.paging = ""; s_Ydata.hit = "";
                return s_Ydata;
            }
            StreamReader sr = new StreamReader(WebResponse.GetResponseStream(), Encoding.GetEncoding("EUC-JP"));

            // The reply is split at blank lines. Header lines come before the first one, and only
            // the part between the first and second becomes result.
            string[] returnStr = new Regex("\n\n").Split(sr.ReadToEnd());

            sr.Close();

            // Each header line has the form "Name: value", and each regex takes the first
            // occurrence of its name.
            Regex r1 = new Regex(@"Status: [0-9]+");
            Match m1 = r1.Match(returnStr[0]);
            Regex r2 = new Regex(@"CTime: [0-9]+");
            Match m2 = r2.Match(returnStr[0]);
            Regex r3 = new Regex(@"Interval: [0-9]+");
            Match m3 = r3.Match(returnStr[0]);
            Regex r4 = new Regex(@"Paging: [a-z]+");
            Match m4 = r4.Match(returnStr[0]);
            Regex r5 = new Regex(@"Hit: [0-9]+");
            Match m5 = r5.Match(returnStr[0]);

            s_Ydata.result = returnStr[1];
            s_Ydata.status = m1.Value.Replace("Status: ", "");
            s_Ydata.ctime = m2.Value.Replace("CTime: ", "");
            s_Ydata.interval = m3.Value.Replace("Interval: ", "");
            s_Ydata.paging = m4.Value.Replace("Paging: ", "");
            s_Ydata.hit = m5.Value.Replace("Hit: ", "");

            // Waits the server-given Interval in seconds before returning. A missing Interval
            // leaves "", which Convert.ToInt32 rejects with a FormatException.
            K_Common.sleep(Convert.ToInt32(s_Ydata.interval));
            return s_Ydata;
        }
    }
}
