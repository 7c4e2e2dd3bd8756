/*
 * Queries an image search web API over HTTP and fills a caller-supplied array of SerchResult
 * entries from the XML it returns. GetImageList turns the stored options into query parameters,
 * and ReadXML streams the response, filling one array entry per Result element and recording the
 * overall hit count in m_ResultNum. The option fields are shared with an OptionTab form. The
 * constructor sets defaults before creating the tab and then pushes them into it, and
 * SetPluginOption_FromDialog pulls the user's edits back. The start index is not part of the tab;
 * callers set it directly for paging.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.Web;
using WebImageSearch;

namespace ZenleVia
{
	public class YahooService : WebImageSearch.IWebImageSearch
	{
		public const string REQUEST_URL = @"http://api.search.yahoo.co.jp/ImageSearchService/V1/imageSearch";
		public const string APPLICATION_ID = "YOUR_APPLICATION_ID";

		/// <summary>
		/// Total hits the server reports in the ResultSet attribute, not the number of entries
		/// stored; it keeps its previous value if a response lacks that attribute.
		/// </summary>
		private int m_ResultNum;

		public SerchKeyOption m_SerchKeyOption;
		public SerchFormatOption m_SerchFormatOption;
		public SerchColorOption m_SerchColorOption;
		public bool m_SerchAdultOption;

		/// <summary>
		/// The constructor never sets this, so size filtering starts off (false) until the tab or a
		/// caller enables it.
		/// </summary>
		public bool m_SerchSizeEnable;
		public int m_SerchSizeW;
		public int m_SerchSizeH;
		/// <summary>
		/// Zero-based offset; GetImageList sends it plus one.
		/// </summary>
		private int m_SerchStartIndex;

		private OptionTab m_OptionTabPage = null;
		public Form OptionTabProperty
		{
			get
			{
				return m_OptionTabPage;
			}
		}

		public string Name
		{
			get
			{
				return "Yahoo";
			}
		}

		//コンストラクタ
		public YahooService()
		{
			//
			//	パネル初期化
			//
			// オプション
			SetKeyOption( SerchKeyOption.KEY_AND );
			SetFormatOption( SerchFormatOption.IMAGE_ALL );
			SetColorOption( SerchColorOption.COLOR_ALL );
			SetAdultOption( false );
			SetSerchSizeOptionW( 640 );
			SetSerchSizeOptionH( 480 );
			SetSerchStartIndex( 0 );

			// Created only after the defaults above are set, because the next call copies those
			// values into this tab and needs it to exist.
			m_OptionTabPage = new OptionTab( this );

		//　プラグイン設定情報でオプションパネル設定値上書き
			SetDialogOption_FromPligin();
		}
		/// <summary>
		/// 検索結果件数の最大値確認
		/// </summary>
		/// <returns>検索結果最大件数</returns>
		public int GetResultMax()
		{
			// Also sent as results= in the request; callers should size result_list to at least
			// this.
			return 50;
		}

		/// <summary>
		/// 検索結果件数
		/// </summary>
		/// <returns>検索結果件数</returns>
		public int GetResultNum()
		{
			return m_ResultNum;
		}

		/// <summary>
		/// Reads the XML at url with a forward-only reader and returns how many Result elements
		/// closed, which is also the next free slot in result_list. Each flag is raised on a start
		/// tag and lowered on the matching end tag, so a text node is routed by whichever tags
		/// enclose it. Any exception is caught and logged, and the count reached so far is
		/// returned, so a failed request yields 0 or a partial list.
		/// </summary>
		private int ReadXML( string url, SerchResult[] result_list )
		{
			int index = 0;
			XmlTextReader reader = null;
			try{
				reader = new XmlTextReader( url );
				reader.DtdProcessing = DtdProcessing.Ignore;
				bool flag_getUrlTag = false;
				bool flag_getThumbnailTag = false;
				bool flag_TitleTag = false;
				bool flag_WidthTag = false;
				bool flag_HeightTag = false;

				while (reader.Read()){
					switch (reader.NodeType){
						case XmlNodeType.Element: // The node is an element
							if( "Thumbnail" == reader.Name ){
								flag_getThumbnailTag = true;
							}
							if( "Url" == reader.Name ){
								flag_getUrlTag = true;
							}
							if( "Title" == reader.Name ){
								flag_TitleTag = true;
							}
							if( "Width" == reader.Name ){
								flag_WidthTag = true;
							}
							if( "Height" == reader.Name ){
								flag_HeightTag = true;
							}
							if( "ResultSet" == reader.Name ){
								while (reader.MoveToNextAttribute()) // Read the attributes.
								{
									if( "totalResultsAvailable" == reader.Name ){
										m_ResultNum = int.Parse( reader.Value ); // 検索結果全体の件数
										Console.WriteLine( reader.Value + "件の画像が見つかりました" );
									}
								}
							}
							break;
						case XmlNodeType.Text: //Display the text in each element.
							// Thumbnail has its own Url child; while inside it, text is skipped so
							// the thumbnail's values do not overwrite the full image's.
							if( !flag_getThumbnailTag ){
								if( flag_getUrlTag ){
									result_list[index].url = reader.Value;
									Console.WriteLine( "*" + reader.Value );
								}
								if( flag_TitleTag ){
									result_list[index].title = reader.Value;
								}
								if( flag_WidthTag ){
									result_list[index].w = int.Parse( reader.Value );
								}
								if( flag_HeightTag ){
									result_list[index].h = int.Parse( reader.Value );
								}
							}
						break;
						case XmlNodeType.EndElement: //Display the end of the element.
							// A closing Result finishes one entry. With filtering on and a 640x480
							// minimum, an 800x400 image fails the height test and its url is
							// emptied, but index still advances, so the slot is kept and counted.
							if( "Result" == reader.Name ){
								// サイズチェック
								if( IsSerchSizeOption() ){
									if( m_SerchSizeW > result_list[index].w ){
										Console.WriteLine("サイズチェックで無効");
										result_list[index].url = "";
									}
									if( m_SerchSizeH > result_list[index].h ){
										Console.WriteLine("サイズチェックで無効");
										result_list[index].url = "";
									}
								}
								index++;
							}
							if( "Url" == reader.Name ){
							 	flag_getUrlTag = false;
							}
							if( "Thumbnail" == reader.Name ){
								flag_getThumbnailTag = false;
							}
							if( "Title" == reader.Name ){
								flag_TitleTag = false;
							}
							if( "Width" == reader.Name ){
								flag_WidthTag = false;
							}
							if( "Height" == reader.Name ){
								flag_HeightTag = false;
							}
						break;
					} //end switch
				}
			}catch( XmlException e )
			{
				Console.WriteLine( e.GetType().FullName + "の例外が発生しました。");
				Console.WriteLine( "XML解析エラー" );
			}
			catch( Exception e )
			{
				Console.WriteLine( e.GetType().FullName + "の例外が発生しました。");
			}
			finally
			{
				// 例外で抜けても接続を返す
				if( reader != null ){
					reader.Close();
				}
			}
			return index;
		}



		/// <summary>
		/// 画像URLを取得して配列に格納
		/// </summary>
		/// <param name="text">検索キーワード</param>
		/// <param name="result_list"></param>
		/// <returns>検索結果件数</returns>
		public int GetImageList( string text, SerchResult[] result_list )
		{
			// Each array needs an entry for every value of its enum, in declaration order, because
			// the enum getters are cast to int and used as indexes.
			string[]  type_val   = {"any", "all", "phrase" };
			string[]  color_val  = {"any", "color", "bw" };
			string[]  format_val = {"any", "bmp", "jpeg", "gif", "png" };

			Console.WriteLine( "---" + this.Name + "で検索---" );

			// 全角を半角に
			string replacedString = text.Replace( "　", " " );
			replacedString = HttpUtility.UrlEncode(replacedString);
			// UrlEncode writes spaces as '+'; this turns them back into literal spaces, while
			// non-ASCII characters stay percent-encoded.
			replacedString = replacedString.Replace( "+"," " );
			string encodedString = replacedString;

			Console.WriteLine( "検索テキスト[" + text + "]" );
			Console.WriteLine( "アダルトサイト[" + GetAdultOption() + "]" );
			Console.WriteLine( "検索開始位置[" + GetSerchStartIndex() + "]" );
			Console.WriteLine( "encodedString[" + encodedString + "]" );

			int adult_val = 0;
			if( GetAdultOption() == true ){
				// The request sends adult_ok as 1 or 0 rather than true or false.
				adult_val = 1;
			}
			string url;

			// YahooAPIに送信するURL生成
			url = REQUEST_URL;
			url += "?appid=" + APPLICATION_ID;
			url += "&query=" + encodedString;
			// Array indexes follow the enum order, e.g. KEY_AND is index 1 and sends "all".
			url += "&type=" + type_val[(int)GetKeyOption()];
			url += "&format=" + format_val[(int)GetFormatOption()];
			url += "&coloration=" + color_val[(int)GetColorOption()];
			url += "&adult_ok=" + adult_val;
			// results= equals GetResultMax, so one call can return up to 50 Result elements.
			url += "&language=ja" + "&results=" + GetResultMax();
			// The request's start is one-based: index 0 sends start=1, and index 50 sends start=51
			// for the second page of 50.
			url += "&start=" + (GetSerchStartIndex()+1);

			Console.WriteLine( "検索コマンド[" + url + "]" );

			// XMLを取得して結果を格納
			int index = ReadXML( url, result_list );

			Console.WriteLine( index + "件の画像が見つかりました" );

			// This count includes entries whose url was emptied by the size check.
			return index;
		}
		public int GetSerchStartIndex()
		{
			return m_SerchStartIndex;
		}
		public void SetSerchStartIndex( int index )
		{
			m_SerchStartIndex = index;	// スタートインデックス（指定件数分飛ばして引っ張ってくる）
		}



		// IF実装
		// パネル用
		public void SetKeyOption( SerchKeyOption type )
		{
			m_SerchKeyOption = type;
		}
		public void SetFormatOption( SerchFormatOption type )
		{
			m_SerchFormatOption = type;
		}
		public void SetColorOption( SerchColorOption type )
		{
			m_SerchColorOption = type;
		}
		public void SetAdultOption( bool type )
		{
			m_SerchAdultOption = type;
		}

		public SerchKeyOption GetKeyOption( )
		{
			return m_SerchKeyOption;
		}
		public SerchFormatOption GetFormatOption( )
		{
			return m_SerchFormatOption;
		}
		public SerchColorOption GetColorOption( )
		{
			return m_SerchColorOption;
		}
		public bool GetAdultOption( )
		{
			return m_SerchAdultOption;
		}

		// サイズ
		public bool IsSerchSizeOption( )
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

		// オプションタブとの授受
		public void SetPluginOption_FromDialog()
		{
			// Copies every tab setting into this object; the start index is not part of the tab
			// and is left unchanged.
			SetKeyOption( m_OptionTabPage.GetKeyOption() );
			SetFormatOption( m_OptionTabPage.GetFormatOption() );
			SetColorOption( m_OptionTabPage.GetColorOption() );
			SetAdultOption( m_OptionTabPage.GetAdultOption() );
			SetSerchSizeEnable( m_OptionTabPage.IsSerchSizeOption() );
			SetSerchSizeOptionW( m_OptionTabPage.GetSerchSizeOptionW() );
			SetSerchSizeOptionH( m_OptionTabPage.GetSerchSizeOptionH() );
		}
		public void SetDialogOption_FromPligin()
		{
			// The reverse of SetPluginOption_FromDialog. The constructor calls it so the tab first
			// shows the defaults.
			m_OptionTabPage.SetKeyOption( GetKeyOption() );
			m_OptionTabPage.SetFormatOption( GetFormatOption() );
			m_OptionTabPage.SetColorOption( GetColorOption() );
			m_OptionTabPage.SetAdultOption( GetAdultOption() );
			m_OptionTabPage.SetSerchSizeEnable( IsSerchSizeOption() );
			m_OptionTabPage.SetSerchSizeOptionW( GetSerchSizeOptionW() );
			m_OptionTabPage.SetSerchSizeOptionH( GetSerchSizeOptionH() );
		}
	}
}
