/*
 * Shared helpers and plain data structs: a keypress filter that blocks non-digits, a wait that
 * keeps the window responsive, and the field bundles that Getdata fills from scraped pages and API
 * replies.
 */
using System;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace kensau
{
    struct K_Common
    {
        //数字以外を入力できなくする。
        internal static void Suzi_nomi(KeyPressEventArgs e)
        {
            try
            {
                Regex rin = new Regex(@"[^0-9]");
                // Any key that is not 0–9, including control keys such as Backspace, shows the
                // warning. Setting Handled keeps that character out of the control.
                if (rin.IsMatch(e.KeyChar.ToString()))
                {
                    MessageBox.Show("数字以外は入力できません", "数字のみ", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    e.Handled = true;
                }
            }
            catch
            {
            }
        }

        //sleep_DLL
        internal static void sleep(int t)
        {
            DateTime dtStart = DateTime.Now;
            TimeSpan ts;
            // The do-while loop spins until t seconds have passed, calling DoEvents so that window
            // messages keep being processed. A t of zero or less returns after one pass.
            do
            {
                ts = DateTime.Now.Subtract(dtStart);
                Application.DoEvents();
            }
            while (ts.TotalSeconds < t);
        }

        //商品データ
        internal struct Y_getdata
        {
            public string name;
            public string hito;
            public int yoi;
            public int waru;
            public string date;
            public string pri;
            public string soku;
            public string kazu;
            public string ken;
            /// <summary>
            /// entyo, saira, sou, esu and hiki each hold "○" or "×".
            /// </summary>
            public string entyo;
            public string saira;
            public string sou;
            /// <summary>
            /// hi is the current price over the start price, from Getdata.suu; 0 when either price
            /// was not found.
            /// </summary>
            public double hi;
            /// <summary>
            /// lng is the count of non-ASCII characters left in the seller block.
            /// </summary>
            public int lng;
            public string kikan;
            public string esu;
            public string hiki;
            public string tiki;
            public string mail;
            public string id;
            public string kaisi;
        }

        //検索結果の受け取りデータ
        internal struct Ydata
        {
            /// <summary>
            /// url is the next-page link, total is the page summary followed by the rows, and fl is
            /// false when there is no next page.
            /// </summary>
            public string url;
            public string total;
            public Boolean fl;
        }

        //落札相場取ってくるデータ
        internal struct getdata
        {
            /// <summary>
            /// result is the reply body, and the other fields hold header values as text.
            /// </summary>
            public string result;
            public string status;
            public string ctime;
            public string interval;
            public string paging;
            public string hit;
        }

        //検索カテゴリーのデータの受け取り
        internal struct kendata
        {
            public string S_URL_next;
            public int S_NO;
        }
    }
}
