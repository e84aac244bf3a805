/*
 * Helpers for a Windows Forms tool. They save a settings object to a fixed XML file, and write and
 * read DataSets as XML files. They read the page HTML from an embedded browser control and pull
 * text from it with a regular expression. They map free text to fixed labels by keyword, and show
 * confirmation and warning dialogs. The static helpers share no state, so they can be called in
 * any order. Only Save_settei and Conf need a Common instance.
 */
using System;
using System.Text;
using System.IO;

using System.Windows.Forms;
using System.Text.RegularExpressions;

using System.Xml;
using System.Xml.Serialization;

using mshtml;
using System.Data;

namespace kensau
{
    public class Common
    {
        /// <summary>
        /// As a struct, assigning or passing a value copies every field. The string fields start as
        /// null, not empty, until they are set.
        /// </summary>
        public struct data
        {
            public int kakaku;
            public int souryo;
            public int kazu;

            public string id;
            public string s_name;
            public string s_hou;
            public string harai_hou;
            public string hn_name;
            public string hon_name;
            public string mail;
            public string bikou1;
            public string bikou2;
            public string au_id;

            public bool zei;
            public bool riyou;
            public bool sin1;
            public bool sin2;
            public bool sin3;
            public bool sin4;
            public bool sin5;
            public bool sin6;
            public bool sin7;
        }


        /// <summary>
        /// XmlSerializer writes these public fields, and the array lengths set here are the sizes a
        /// fresh instance starts with.
        /// </summary>
        public class SysOption
        {
            public string u_okuru = "";
            public string s_koumoku = "";
            public string kaneharai = "";
            public string hyouka = "";
            public string u_adres = "";
            public string u_soukin = "";
            public string u_aite = "";
            public string u_sv = "";
            public string u_mail = "";
            public string u_hn = "";
            public string u_name = ""; //　店名宛名

            public string u_soukin2 = "";
            public string u_soukin3 = "";

            public string fn = "";

            public string[] m_hina = new string[12];  //メール見本

            public string[] h_hina = new string[6];  //ハガキ定型文

            public string[] sinkou = new string[12];  //進行状況

            public string psw="";
            public string rock="";

            //使・不使1 使・不使2 使・不使3
            public bool[] set_ch = new bool[10];

            public int count = 0; //入替開始月
            public int top = 0; //フォームの座標
            public int width = 800;
            public int height = 580;
            public int left = 0;

            public int kaisi = 0; //準備中の初期値
            public int df_t = 0; //ドラッグ力の有効値
            public string[] ginkou_no = new string[6];
            public string[] ginkou_id = new string[6];
            public string[] ginkou_psw = new string[6];
            public string[] yah_id = new string[6]; //ヤフーID
            public string[] yah_psw = new string[6];

        }
        /// <summary>
        /// Each Common instance gets its own SysOption holding these defaults. Save_settei
        /// serializes whatever object is passed to it, not this field.
        /// </summary>
        SysOption settei = new SysOption();


        /// <summary>
        /// 値を、XMLファイルに保存する
        /// </summary>
        public void Save_settei(SysOption x, string s)
        {
            //シリアライザ。XmlSerializerクラスのインスタンスを作成
            //その際に、保存するクラスの型をtypeofで渡す
            XmlSerializer serializer = new XmlSerializer(typeof(SysOption));

            // The relative path resolves against the current working directory, and StreamWriter
            // replaces any existing file there.
            TextWriter writer = new StreamWriter(@"./config_m.xml");  //保存場所

            try
            {
                serializer.Serialize(writer, x);  //xの値をXMLシリアライズ
            }
            finally
            {
                // Closing in finally releases the file even if Serialize throws, but the file may
                // then be left partial or empty.
                writer.Close();
            }

            // An empty string saves silently. Any other text is shown in an information box after
            // the save.
            if (s != "")
            {
                MessageBox.Show(s, "設定", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        internal static string Web_html(AxSHDocVw.AxWebBrowser b)
        {
            IHTMLDocument3 html_doc = b.Document as IHTMLDocument3;
            string html = html_doc.documentElement.outerHTML;
            // Only CR LF pairs are removed, and lone LF characters stay. For example,
            // "<p>\r\na</p>" becomes "<p>a</p>", so a pattern given to Seiki_Nuku can match text
            // that used to span lines.
            return html.Replace("\r\n", "");
        }

        internal static string Seiki_Nuku(string nakami, string seiki)
        {
            Regex r = new Regex(seiki);
            Match m = r.Match(nakami);
            // Only the first match is returned, and an empty string when nothing matches. For
            // example, "abc123def" with pattern [0-9]+ gives "123".
            return m.Value;
        }

        public bool Conf()
        {
            DialogResult res;
            res = MessageBox.Show("表記のとおり設定してよろしいですか。",
            "ＯＫ？",
            MessageBoxButtons.YesNo,
            MessageBoxIcon.Question);
            // Closing the dialog any other way than Yes returns false.
            if (res == DialogResult.Yes)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        internal static void Key_Dame(KeyPressEventArgs e)
        {
            // Every character other than 0 to 9 matches, including Backspace. Backspace is
            // therefore blocked too, which is why the message points to the right mouse button for
            // editing.
            Regex r = new Regex("[^0-9]");
            if (r.IsMatch(e.KeyChar.ToString()))
            {
                MessageBox.Show("数字以外は入力できません。\n削除・訂正はマウスの右ボタンで行ってください。",
    "例外",
    MessageBoxButtons.OK,
    MessageBoxIcon.Exclamation);
                // Setting Handled stops the control from inserting the rejected character.
                e.Handled = true;
            }
        }

        internal static string Ken_soufu(string h)
        {
            // Checks run from top to bottom and the first hit wins. Text containing both 定形外 and
            // 書留 returns 定形外郵便. Text matching no keyword returns an empty string.
            if (h.IndexOf("定形外") >= 0)
            {
                return "定形外郵便";
            }
            if (h.IndexOf("ヤマト") >= 0 || h.IndexOf("黒猫") >= 0)
            {
                return "黒猫ヤマト宅急便";
            }
            if (h.IndexOf("ゆうパック") >= 0 || h.IndexOf("ゆうパック") >= 0 || h.IndexOf("ゆうぱっく") >= 0)
            {
                return "ゆうパック";
            }
            if (h.IndexOf("ペリカン") >= 0 || h.IndexOf("日通") >= 0)
            {
                return "日通ペリカン便";
            }
            if (h.IndexOf("佐川急便") >= 0)
            {
                return "佐川急便";
            }
            if (h.IndexOf("冊子小包") >= 0)
            {
                return "冊子小包";
            }

            if (h.IndexOf("書留") >= 0)
            {
                return "書留郵便";
            }
            if (h.IndexOf("普通郵便") >= 0)
            {
                return "普通郵便";
            }
            return "";
        }

        internal static string Ken_harai(string h)
        {
            // Order matters here too. Text listing both 銀行振込 and 郵便振替 returns 銀行振込, because that
            // check comes first.
            if (h.IndexOf("Yahoo!ペイメント") >= 0)
            {
                return "Yahoo!ペイメント";
            }
            if (h.IndexOf("ジャパンネットバンク") >= 0)
            {
                return "ジャパンネットバンク";
            }

            if (h.IndexOf("イーバンク銀行") >= 0)
            {
                return "1";
            }

            if (h.IndexOf("銀行振込") >= 0)
            {
                return "銀行振込";
            }

            if (h.IndexOf("郵便振替") >= 0)
            {
                return "郵便振替";
            }

            if (h.IndexOf("現金書留") >= 0)
            {
                return "現金書留";
            }
            if (h.IndexOf("商品代引") >= 0)
            {
                return "商品代引";
            }
            if (h.IndexOf("商品券") >= 0 || h.IndexOf("金券") >= 0)
            {
                return "金券";
            }
            return "";
        }

        internal static void X_save(DataSet dset, string fn)
        {
            // FileMode.Create truncates an existing file or creates a new one.
            FileStream fs = new FileStream(fn, FileMode.Create);
            XmlTextWriter sw = new XmlTextWriter(fs, Encoding.UTF8);
            sw.Formatting = Formatting.Indented;
            try
            {
                dset.WriteXml(sw);
            }
            finally
            {
                // Closing the XmlTextWriter also closes the FileStream beneath it.
                sw.Close();
            }
        }

        internal static void X_load(DataSet l_dset, string fn)
        {
            // FileMode.Open throws if the file does not exist.
            FileStream fs = new FileStream(fn, FileMode.Open);
            XmlTextReader sr = new XmlTextReader(fs);
            // With no resolver, external DTDs or entities named in the file are not fetched.
            sr.XmlResolver = null;
            try
            {
                // ReadXml adds rows to whatever the DataSet already holds, so callers needing a
                // fresh load must clear it first.
                l_dset.ReadXml(sr);
            }
            finally
            {
                sr.Close();
            }
        }

        /// <summary>
        /// Busy-waits while pumping the message loop so the form keeps repainting and handling
        /// input until t seconds have passed.
        /// </summary>
        internal static void sleep(int t)
        {
            DateTime st = System.DateTime.Now;
            TimeSpan ts;
            // Because this is a do-while loop, DoEvents runs at least once even when t is zero or
            // negative.
            do
            {
                // Elapsed time comes from the wall clock, so changing the system clock during the
                // wait shortens or lengthens it.
                ts = System.DateTime.Now.Subtract(st);
                System.Windows.Forms.Application.DoEvents();
            } while (ts.TotalSeconds < t);
        }

    }
}
