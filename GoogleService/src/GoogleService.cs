/*
 * Builds a Google image-search request from the current options, fetches the results page over
 * HTTP and scrapes up to 20 image URLs, titles and pixel sizes into an array the caller supplies.
 * The options live in fields on this class. Two copy methods mirror them to and from an OptionTab
 * form, so edits made in the tab reach a search only after SetPluginOption_FromDialog runs.
 * GetImageList also stores the total hit count, which GetResultNum returns later. HttpGet does the
 * download and returns null when the request fails with a WebException.
 */
using System;
using System.Net;
using System.Text;
using System.IO;
using System.Web;
using System.Windows.Forms;

namespace ZenleVia
{
	public class GoogleService : WebImageSearch.IWebImageSearch
	{
		public const string REQUEST_URL = "http://images.google.com/images";
		// デフォルト値
		public WebImageSearch.SerchKeyOption		m_SerchKeyOption;
		public WebImageSearch.SerchFormatOption		m_SerchFormatOption;
		public WebImageSearch.SerchColorOption		m_SerchColorOption;
		public bool									m_SerchAdultOption;
		public bool									m_SerchSizeEnable;
		public int									m_SerchSizeW;
		public int									m_SerchSizeH;
		private int									m_SerchStartIndex;
		/// <summary>
		/// Total hit count parsed by the last GetImageList call, capped at 1000 and reset to 0 when
		/// the page is null or lacks the result marker.
		/// </summary>
		int						m_ResultNum;
		OptionTab				m_OptionTabPage;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public GoogleService()
		{
			m_OptionTabPage = new OptionTab( this );
			m_ResultNum = 0;
			// オプションの設定
			SetKeyOption( WebImageSearch.SerchKeyOption.KEY_AND );
			SetFormatOption( WebImageSearch.SerchFormatOption.IMAGE_ALL );
			SetColorOption( WebImageSearch.SerchColorOption.COLOR_ALL );
			SetAdultOption( false );
			SetSerchSizeOptionW( 640 );
			SetSerchSizeOptionH( 480 );
			SetSerchStartIndex( 0 );

			// Runs after the defaults above so the tab starts out showing them; the size filter
			// flag is never set here and so starts false.
			SetDialogOption_FromPligin();
		}

		public Form OptionTabProperty
		{
			get{ return m_OptionTabPage; }
		}

		public string Name
		{
			get { return "Google"; }
		}

		/// <summary>
		/// 取得結果の個数
		/// max20個
		/// </summary>
		/// <returns></returns>
		public int GetResultMax()
		{
			// Matches the 5 rows by 4 columns that GetImageList reads, so result_list must hold at
			// least 20 entries.
			return 20;
		}

		public int GetImageList( String text, WebImageSearch.SerchResult[] result_list )
		{
			// Each option enum's integer value indexes these arrays, so the enum order must match
			// the entries; format values 0 and 1 both send an empty filetype.
			string[] KeyOption = { "as_oq", "as_q", "as_epq", "as_eq" };
			string[] FormatOption = { "", "", "jpeg", "gif", "png" };
			string[] ColorOption = { "", "color", "mono" };
			
			Console.WriteLine( "---" + Name + "で検索---" );

            text = text.Replace( "　", " " );
			string serch = HttpUtility.UrlEncode( text );
			
			text = serch.Replace( "+", " " );
			serch = text;

			// 検索コマンドの作成
			string command;
			command = REQUEST_URL;
			command += "?svnum=20&hl=ja&output=images&sa=N&ndsp=20";
			command += "&"+KeyOption[(int)GetKeyOption()]+"="+serch;
			command += "&as_filetype="+FormatOption[(int)GetFormatOption()];
			command += "&imgc="+ColorOption[(int)GetColorOption()];
			
			// 属性考慮して全年齢選択時のみ
			if( GetAdultOption() ){
				command += "&safe=off";
			}else{
				command += "&safe=on";
			}
			
			// Set through SetSerchStartIndex for paging; 0 asks for the first page of results.
			command += "&start="+GetSerchStartIndex();

			Console.WriteLine( "検索コマンド["+command+"]" );

			int index = 0;
			// 検索処理
			CookieContainer cc = new CookieContainer();
			string html = HttpGet( command, cc );
			
			// 解析処理
			int i;
			int i_temp;
			// 検索結果が無い場合は終了
			i = 0;
			i_temp = 0;
			if( html == null ){
				m_ResultNum = 0;
				return 0;
			}
			// The hit count is the text between the " <b>" after this marker and the following
			// "</b> 件中". For example, "1,234" loses its comma and parses to 1234, while 25000 is
			// capped to 1000.
			i = html.IndexOf( "の検索結果", 0 );
			if( i < 0 ){
				m_ResultNum = 0;
				return 0;
			}
			i += "の検索結果".Length - 1;
			i = html.IndexOf( " <b>", i + 1 );
			i += " <b>".Length - 1;
			i_temp = html.IndexOf( "</b> 件中", i + 1 );
			serch = html.Substring( i + 1, i_temp - i - 1 );
			// 検索ヒット数がカンマ付きなので、それを削除
			serch = serch.Replace( ",", "" );
			m_ResultNum = int.Parse( serch );
			// 1000以上の場合は1000にする
			if( m_ResultNum > 1000 ){
				m_ResultNum = 1000;
			}
			
			Console.WriteLine( m_ResultNum+"件の画像が見つかりました" );
				
			i_temp = 0;
			int k;
			// 5行処理
			for( k = 0; k < 5; k++ ){
				int j;
				// div 1列処理
				for( j = 0; j < 4; j++ ){
					// 画素URLの取得( a hrefで判別 )
					i = html.IndexOf( "<a href=/imgres?imgurl=", i_temp + 1 );
					// IndexOf returns -1 when no link is left, so i drops below i_temp and the row
					// ends. Otherwise i lands on the marker's last character and the URL starts at
					// i + 1.
					i += "<a href=/imgres?imgurl=".Length - 1;
					if( i < i_temp ){
						break;
					}
					i_temp = html.IndexOf( "&imgrefurl=", i + 1 );
					// URLs fill index..index+3 while the caption loop below advances index, so
					// each caption pairs with the link in the same column.
					result_list[index+j].url = html.Substring( i + 1, i_temp - i - 1 );
				}
				int m;
				// div 1列処理
				for( m = 0; m < 4; m++ ){
					// 題名
					i = html.IndexOf( "<font face=arial,sans-serif size=-1>", i_temp + 1 );
					i += "<font face=arial,sans-serif size=-1>".Length - 1;
					if( i < i_temp ){
						break;
					}
					i_temp = html.IndexOf( "<br>", i + 1 );
					// The caption holds the title up to "<br>", then "W x H" up to " ピクセル";
					// int.Parse throws if either piece is not a plain number.
					result_list[index].title = html.Substring( i + 1, i_temp - i - 1 );
					i = i_temp + "<br>".Length - 1;
					i_temp = html.IndexOf( " x ", i + 1 );
					serch = html.Substring( i + 1, i_temp - i - 1 );
					result_list[index].w = int.Parse( serch );
					
					i = i_temp + " x ".Length - 1;
					i_temp = html.IndexOf( " ピクセル", i + 1 );
					serch = html.Substring( i + 1, i_temp - i - 1 );
					result_list[index].h = int.Parse( serch );
					
					Console.WriteLine( "URL["+result_list[index].url+"]" );
					Console.WriteLine( "TITLE["+result_list[index].title+"]" );
					Console.WriteLine( "W["+result_list[index].w+"]" );
					Console.WriteLine( "H["+result_list[index].h+"]" );
					
					// サイズ情報がうまく取れないので、
					if( IsSerchSizeOption() ){
						if( m_SerchSizeW > result_list[index].w ){
							Console.WriteLine( "サイズチェックで無効" );
							result_list[index].url = "";
						}
						if( m_SerchSizeH > result_list[index].h ){
							Console.WriteLine( "サイズチェックで無効" );
							result_list[index].url = "";
						}
					}
					index++;
				}
			}
			// This is the number of entries filled, not the total hit count.
			return index;
		}
		
		public int GetResultNum()
		{
			return m_ResultNum;
		}

		/// <summary>
		/// 検索の開始地点を設定
		/// </summary>
		/// <param name="index"></param>
		public void SetSerchStartIndex( int index )
		{
			m_SerchStartIndex = index;
		}
		/// <summary>
		/// 検索の開始地点を取得
		/// </summary>
		public int GetSerchStartIndex()
		{
			return m_SerchStartIndex;
		}

		// ここからサービスの設定
		public  void SetKeyOption( WebImageSearch.SerchKeyOption type )
		{
			m_SerchKeyOption = type;
		}
		public void SetFormatOption( WebImageSearch.SerchFormatOption type )
		{
			m_SerchFormatOption = type;
		}
		public void SetColorOption( WebImageSearch.SerchColorOption type )
		{
			m_SerchColorOption = type;
		}
		public void SetAdultOption( bool type )
		{
			m_SerchAdultOption = type;
		}
		// ここからサービスの取得
		public WebImageSearch.SerchKeyOption GetKeyOption()
		{
			return m_SerchKeyOption;
		}
		public WebImageSearch.SerchFormatOption GetFormatOption()
		{
			return m_SerchFormatOption;
		}
		public WebImageSearch.SerchColorOption GetColorOption()
		{
			return m_SerchColorOption;
		}
		public bool GetAdultOption()
		{
			return m_SerchAdultOption;
		}
		public bool IsSerchSizeOption()
		{
			return m_SerchSizeEnable;
		}
		public void SetSerchSizeEnable( bool state )
		{
			m_SerchSizeEnable = state;
		}
		public int GetSerchSizeOptionW()
		{
			return m_SerchSizeW;
		}
		public int GetSerchSizeOptionH()
		{
			return m_SerchSizeH;
		}
		public void SetSerchSizeOptionW( int w )
		{
			m_SerchSizeW = w;
		}
		public void SetSerchSizeOptionH( int h )
		{
			m_SerchSizeH = h;
		}
		/// <summary>
		/// ダイアログ描画情報をプラグイン価に設定
		/// </summary>
		public void SetPluginOption_FromDialog()
		{
			// Options edited in the tab reach GetImageList only after this copies them into the
			// fields.
			SetKeyOption( m_OptionTabPage.GetKeyOption() );
			SetFormatOption( m_OptionTabPage.GetFormatOption() );
			SetColorOption( m_OptionTabPage.GetColorOption() );
			SetAdultOption( m_OptionTabPage.GetAdultOption() );
			SetSerchSizeEnable( m_OptionTabPage.IsSerchSizeOption() );
			SetSerchSizeOptionW( m_OptionTabPage.GetSerchSizeOptionW() );
			SetSerchSizeOptionH( m_OptionTabPage.GetSerchSizeOptionH() );
		}

		/// <summary>
		/// プラグイン情報をダイアログ描画に設定
		/// </summary>
		public void SetDialogOption_FromPligin()
		{
			m_OptionTabPage.SetKeyOption( GetKeyOption() );
			m_OptionTabPage.SetFormatOption( GetFormatOption() );
			m_OptionTabPage.SetColorOption( GetColorOption() );
			m_OptionTabPage.SetAdultOption( GetAdultOption() );
			m_OptionTabPage.SetSerchSizeEnable( IsSerchSizeOption() );
			m_OptionTabPage.SetSerchSizeOptionW( GetSerchSizeOptionW() );
			m_OptionTabPage.SetSerchSizeOptionH( GetSerchSizeOptionH() );
		}

		/// <summary>
		/// HTTP GETでHTMLを取得する
		/// </summary>
		/// <param name="url"></param>
		/// <param name="cc"></param>
		/// <returns></returns>
		private static string HttpGet( string url, CookieContainer cc )
		{
			string html = null;
			WebResponse		res = null;
			try{
				// Used when the response's Content-Type carries no charset.
				string		charset = "SHIFT-JIS";

				HttpWebRequest	req = (HttpWebRequest)WebRequest.Create( url );
				req.CookieContainer = cc;
				
				res = req.GetResponse();
				string			ct = res.ContentType;
				int				index = ct.IndexOf("charset=");
				
				if( index >= 0 ){
					// Takes everything after "charset=", so "text/html; charset=UTF-8" yields
					// "UTF-8".
					charset = ct.Substring(index + 8, ct.Length - index - 8);
				}
				Encoding		enc = Encoding.GetEncoding( charset );
				
				Stream			strm = res.GetResponseStream();
				StreamReader	sr = new StreamReader(strm, enc );
				
				html = sr.ReadToEnd();
				sr.Close();
				strm.Close();
			} catch ( WebException e ) {
				// Only WebException is caught here, and it leaves html null. An unknown charset
				// name makes GetEncoding throw; the response is still closed in finally and the
				// exception propagates.
				Console.WriteLine( e );
			} finally {
				// 文字コード名が不明などで途中で抜けても接続を返す
				if( res != null ){
					res.Close();
				}
			}
			
			return html;
		}
		
	}
}
