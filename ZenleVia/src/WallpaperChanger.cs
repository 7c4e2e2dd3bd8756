/*
 * Sets the desktop wallpaper by converting an image, either a local file or one downloaded from a
 * URL, to temp.bmp in the startup folder. It then passes that path and the AppWork placement
 * value, cast to int, to the native Util_SetWallpaper function. Both setters overwrite the same
 * file, which the search form later reads back to save the current wallpaper.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
 
namespace ZenleVia
{
	public class WallpaperChanger
	{
        [DllImport("util.dll", EntryPoint = "Util_SetWallpaper")]
        private static extern int Util_SetWallpaper([MarshalAs(UnmanagedType.LPStr)] string bmPath, int style);

		const int SPI_SETDESKWALLPAPER = 20 ;//壁紙をセット
		const int SPIF_UPDATEINIFILE = 1 ; //イニシャライズ 
		const int SPIF_SENDWININICHANGE = 2 ;//変更

		/// <summary>
		/// 壁紙セットメソッド
		/// </summary>
		/// <param name="bitmapFile">bmpファイルのパス</param>
		/// <param name="style">壁紙の貼り付け方</param>
		public static void SetWallpaper(string bitmapFile, AppWork.WallpaperLocation style)
		{
			System.Console.WriteLine(bitmapFile);
			using (System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(bitmapFile))
			{
			string PATH = Path.Combine(System.Windows.Forms.Application.StartupPath, "temp.bmp");
			System.Console.WriteLine(PATH);
			bmp.Save(PATH,System.Drawing.Imaging.ImageFormat.Bmp);
            Util_SetWallpaper(PATH, (int)style);
			}
		}
		
		/// <summary>
		/// WEBの壁紙セットメソッド
		/// </summary>
		/// <param name="url">画像のURL</param>
		/// <param name="style">壁紙の貼り付け方</param>
		public static bool SetWebWallpaper(string url, AppWork.WallpaperLocation style)
		{
			System.Console.WriteLine("WEB壁紙設定["+url+"]");
			try
			{
			
            // 画像はストリームから読み続けるので, 保存し終わるまでストリームを閉じない
            using (System.Net.WebClient wClient_BG = new System.Net.WebClient())
            using (Stream strm_BG = wClient_BG.OpenRead(url))
            using (System.Drawing.Bitmap bmp_BG = new System.Drawing.Bitmap(strm_BG))
            {
            string PATH = Path.Combine(System.Windows.Forms.Application.StartupPath, "temp.bmp");
            // Re-encoding as BMP means the native call receives the same format whatever type of
            // image was downloaded.
            bmp_BG.Save(PATH, System.Drawing.Imaging.ImageFormat.Bmp);

            Util_SetWallpaper(PATH, (int)style);
            }
			return true;
			}
			catch(Exception e)
			{
				Console.WriteLine(e.GetType().FullName + "の例外が発生しました。");
				Console.WriteLine("エラーが発生しました\r\n\r\n"+e.ToString());
				// Download and decode failures become false instead of an exception, which lets
				// the caller move on to the next result.
				return false;
			}
		}


		public static void RemoveWallpaper()
		{
            Util_SetWallpaper("\x0000", 0);
		}
	}
}
