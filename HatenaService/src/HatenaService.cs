/*
 * Searches a photo site for images matching a text query. GetImageList encodes the query and
 * fetches the site's HTML search page through HttpGet, only to read the total hit count for the
 * chosen target (tags or keyword). It then reads an RSS feed starting at the stored start index
 * through ReadXML, which fills result_list with image URLs and titles. The search target is kept
 * in m_SerchTargetType and copied to and from the OptionTab form by SetDialogOption_FromPligin and
 * SetPluginOption_FromDialog. GetResultNum reports the count from the last GetImageList call,
 * which is set to 0 when the page fetch fails or the feed yields no items.
 */
using System;
using System.Net;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Web;
using System.Xml;
using WebImageSearch;

namespace ZenleVia
{
	/// <summary>
	/// Chooses which results heading of the HTML search page GetImageList parses for the total
	/// count; KEY is 0, so an unset field means keyword search.
	/// </summary>
	public enum SerchTargetType{
		SERCHTARGET_KEY    = 0,
		SERCHTARGET_TAGS   = 1
	}

	/// <summary>
	/// HatenaService の概要の説明です。
	/// </summary>
	public class HatenaService : IWebImageSearch{
		//--------  メソッド  --------
		// Constructor
		public HatenaService(){
			// The form must exist before SetDialogOption_FromPligin writes into its radio buttons;
			// m_SerchTargetType is still its default KEY here, so the keyword button starts
			// checked.
			m_OptionTabPage = new OptionTab( this );
			SetDialogOption_FromPligin();
		}

		// 名前
		public string Name{
			get{ return "はてなフォトライフ"; }
		}

		// オプションページ
		public System.Windows.Forms.Form OptionTabProperty{
			get{ return m_OptionTabPage; }
		}


		// ページ最大数
		public int GetResultMax(){
			return 50;
		}


		// ページ開始位置
		public int GetSerchStartIndex(){
			return m_SerchStartIndex;
		}

		/// <summary>
		/// The value is sent as the feed's "of" query parameter, e.g. 50 gives "&amp;of=50".
		/// </summary>
		public void SetSerchStartIndex(int index){
			m_SerchStartIndex = index;
		}

		// 検索結果件数
		public int GetResultNum(){
			return m_ResultNum;
		}

		// XML解析
		private int ReadXML(string url,SerchResult[] result_list ){
			int count = 0;
			XmlTextReader reader = null;
			
			try{
				//XMLファイルを読み込む
				reader = new XmlTextReader(url);
				// Any DOCTYPE in the feed is skipped instead of processed.
				reader.DtdProcessing = DtdProcessing.Ignore;
				bool get_url   = false;
				bool get_title = false;

				while (reader.Read()){
					switch ( reader.NodeType ){ 
			        	case XmlNodeType.Element:
							if("hatena:imageurl"   == reader.Name){get_url   = true;}
							if("title"             == reader.Name){get_title = true;}
							break;

						case XmlNodeType.Text:
							if(get_url){
								result_list[count].url = reader.Value;
								Console.WriteLine("*"+reader.Value);
							}
							if(get_title){
								result_list[count].title = reader.Value;
								Console.WriteLine("*"+reader.Value);
							}
							break;

						case XmlNodeType.EndElement:
							if("item" == reader.Name){count++;}
							if("hatena:imageurl"   == reader.Name){get_url   = false;}
							if("title"             == reader.Name){get_title = false;}
							break;

						case XmlNodeType.Attribute:
							break;
					}
				}
			}catch(XmlException e){
				Console.WriteLine(e.GetType().FullName + "の例外が発生しました。");
				Console.WriteLine("XML解析エラー");
			}catch(Exception e){
				Console.WriteLine(e.GetType().FullName + "の例外が発生しました。");
			}finally{
				// 例外で抜けても接続を返す
				if(reader != null){reader.Close();}
			}

			return count;
		}





		// 取得リスト
		public int GetImageList(string text,SerchResult[] result_list ){
			Console.WriteLine("---"+this.Name+"で検索---");
			//検索語はUTF-8で処理する
			//全角スペースを半角スペースへ変換する
			string text_EncodeSpace = text.Replace("　"," ");
			string encodedString = HttpUtility.UrlEncode(text_EncodeSpace);

			//「+」を半角にもどす  // スペース含む場合のみ
			text_EncodeSpace = encodedString.Replace("+"," ");
			encodedString = text_EncodeSpace;


			CookieContainer cc = new CookieContainer();
			string url_getRequestUrl = @"http://f.hatena.ne.jp/search?word=";
			url_getRequestUrl  += encodedString;
			// HttpGet returns null on a WebException; the search then finds nothing.
			string result = HttpGet(url_getRequestUrl, cc);
			if(result == null){
				m_ResultNum = 0;
				return 0;
				}

			//取得した件数取得  ///
			int resultIndexStart       = 0;
			int resultIndexStart_Start = 0;
			int resultIndexStart_End   = 0;
			string value;
			m_ResultNum = 0;
//  タグから検索した場合  ///
			if(GetSerchTargetType() == SerchTargetType.SERCHTARGET_TAGS){  // OptionTabで「タグから検索」
				// Finds the tag-results heading, moves to its last character, then moves
				// resultIndexStart to the '(' of the next "</a> (" and resultIndexStart_End to the
				// next ")</li>". For "</a> (1,234)</li>" the substring is "1,234", which gives
				// 1234 once the comma is removed.
				resultIndexStart_Start = result.IndexOf("<h2>タグ名からの検索結果</h2>",resultIndexStart);
				if(resultIndexStart_Start >= 0){
					resultIndexStart_Start = resultIndexStart_Start + "<h2>タグ名からの検索結果</h2>".Length-1;
					resultIndexStart       = result.IndexOf("</a> (",resultIndexStart_Start + 1)+ "</a> (".Length-1;
					resultIndexStart_End   = result.IndexOf(")</li>", resultIndexStart + 1);
					value = result.Substring(resultIndexStart + 1, resultIndexStart_End - resultIndexStart - 1);
					value = value.Replace(",","");					//コンマは除去して下さいね

					//結果は  Indexで指定の場所の１ページですね。
					m_ResultNum = Int32.Parse(value);
					}
				else{
					m_ResultNum = 0;
					}
				Console.WriteLine(m_ResultNum+"件の画像が見つかりました");
				}
//  キーワードから検索した場合
			else{  // OptionTabで「キーワードから検索」
				resultIndexStart       = 0;
				// Same parse as the tag branch, under the keyword-results heading.
				resultIndexStart_Start = result.IndexOf("<h2>キーワード名からの検索結果</h2>",resultIndexStart);
				if(resultIndexStart_Start >= 0){
					resultIndexStart_Start = resultIndexStart_Start + "<h2>キーワード名からの検索結果</h2>".Length-1;
					resultIndexStart       = result.IndexOf("</a> (",resultIndexStart_Start + 1)+ "</a> (".Length-1;
					resultIndexStart_End   = result.IndexOf(")</li>", resultIndexStart + 1);
					value = result.Substring(resultIndexStart + 1, resultIndexStart_End - resultIndexStart - 1);
					value = value.Replace(",","");					//コンマは除去して下さいね

					//結果は  Indexで指定の場所の１ページですね。
					m_ResultNum = Int32.Parse(value);
					}
				else{
					m_ResultNum = 0;
					}
				Console.WriteLine(m_ResultNum+"件の画像が見つかりました");
				}
			Console.WriteLine("検索テキスト["+text+"]");
			Console.WriteLine("検索開始位置["+GetSerchStartIndex()+"]");
			Console.WriteLine("encodedString["+encodedString+"]");

			//取得
			//  http://f.hatena.ne.jp/keyword/どん兵衛?mode=rss 
			//http://f.hatena.ne.jp/keyword/%E3%81%BE%E3%81%B7%E3%81%97%E3%82%83%E3%81%84%E3%81%8D+ru?mode=rss&of=5000
			string url_XML = REQUEST_URL;
			url_XML += encodedString;
			url_XML +="?mode=rss";
			url_XML += "&of=" + GetSerchStartIndex();
			Console.WriteLine("検索コマンド["+url_XML+"]");
			int count = ReadXML(url_XML,result_list);
			Console.WriteLine(count + "件の画像が見つかりました");

			// An empty feed overrides any count parsed from the HTML page.
			if(count == 0){
				m_ResultNum = 0;
				}
			return count;
		}

		// 指定されたURIのリソースをGET
		private static string HttpGet(string url, CookieContainer cc){
			string contents = null;
			WebResponse response = null;

			try{
				string charset = "SHIFT-JIS";
				Encoding encoding;
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
				request.CookieContainer = cc;						// 一連のリクエスト中でクッキーを使いまわす
				response = request.GetResponse();
				//以下メイン処理
				// HTTP レスポンスからレスポンスのエンコーディングを取得し
				String contentType = response.ContentType;
				int index= contentType.IndexOf("charset=");
				if(index >=0 ){	// 未指定時は-1
					charset = contentType.Substring(index+8, contentType.Length - index - 8);
					}
				// An unknown charset name throws here; that is not a WebException, so it leaves
				// the method, and the finally block still closes the response.
				encoding = System.Text.Encoding.GetEncoding(charset);

				// HTTP レスポンスからストリームを取り出して・・・
				Stream st = response.GetResponseStream();

				// エンコーディングを指定してストリームを開く
				StreamReader sr = new StreamReader(st, encoding);

				// HTML を読んで
				contents = sr.ReadToEnd();

				// 後始末を行い
				sr.Close();
				st.Close();
				}
			catch (System.Net.WebException e){
				Console.WriteLine(e);
				}
			finally{
				// 文字コード名が不明などで途中で抜けても接続を返す
				if(response != null){response.Close();}
				}
			return contents;
		}

		// タグから検索したか
		public SerchTargetType GetSerchTargetType(){
			return m_SerchTargetType;
			}
		public void SetSerchTargetType(SerchTargetType type){
			m_SerchTargetType = type;
			}

		// オプション  データ更新 for OPTION  DIALOG
		public void SetPluginOption_FromDialog(){
			// Copies the radio-button choice from the form into the plugin, after the user edits
			// the options.
			SetSerchTargetType(m_OptionTabPage.GetSerchTargetType());
		}

		// オプション  データ更新 for PLIGIN
		public void SetDialogOption_FromPligin(){
			// Copies the plugin's target into the form, so the dialog shows the current value.
			m_OptionTabPage.SetSerchTargetType( GetSerchTargetType() );
		}

		//--------  変数  --------
		int m_SerchStartIndex;

		//検索先
		public SerchTargetType m_SerchTargetType;

		/// <summary>
		/// Total hit count from the last GetImageList call.
		/// </summary>
		private int m_ResultNum;
		OptionTab m_OptionTabPage;

		//REQUEST URL  //http://www.hatena.ne.jp/profile/api.html
		private const string REQUEST_URL = "http://f.hatena.ne.jp/keyword/";
	}
}
