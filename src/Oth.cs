/*
 * Overwrites sagi_adr.dat with the given string in Shift-JIS, then starts HANTEI.exe from the
 * working directory if that file exists.
 */
using System.Diagnostics;
using System.IO;
using System.Web;
using System.Windows.Forms;
using System.Text;

namespace kensau {
    public class Oth {

        /// <summary>
        /// Writing with append set to false replaces the whole file on every call, so only the
        /// latest string remains.
        /// </summary>
        public void No_sagi(string sagi) {
            //ÉtÉ@ÉCÉãÇÃë∂ç›ämîF
            if (!File.Exists("no_sagi.dat")) {

                //ì¸óÕóp@çáäiñ⁄ç◊ÉeÉLÉXÉgÉtÉ@ÉCÉãçÏê¨
                FileStream fs3 = File.Create("sagi_adr.dat");
                fs3.Close();
            }
            
            //StreamWriter é©ìÆÉtÉâÉüÅ[ÉWÉÖ
            StreamWriter sw2 = new StreamWriter("sagi_adr.dat",
                                               false,
                                               System.Text.Encoding.GetEncoding("Shift-JIS"));

            //ìõÇﬂÇ»Ç©Ç¡ÇΩÇÁìõÇﬂÇÈ@ìõÇﬂÇÈÇ»ÇÁè¡Ç∑

            sw2.Write(sagi);
            sw2.Close();

            //åüèÿçƒé¿çsÇÃÇΩÇﬂílà»äOÅi2008/1/10Åj
            //HANTEI.exenaiÇ“Ç©ÇÁè¡ÇµÇƒÇÈ

            if (File.Exists("HANTEI.exe")) {
                // Start does not wait for the program to exit; the writer is already closed, so
                // the text is flushed before it starts.
                Process.Start("HANTEI.exe");
           }
        }
    }
}
