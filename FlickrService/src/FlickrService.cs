/*
 * Searches Flickr photos through its REST API and fills caller-supplied result slots with a title,
 * an image URL and a size. GetImageList builds a flickr.photos.search URL from the query text and
 * the order, license and target settings, and ReadXML streams that response. ReadXML keeps the
 * reported total and, for each photo element, calls ReadXML_PhotoInfo, which makes a
 * flickr.photos.getSizes request and picks the size labelled Original, or else the last size
 * listed. The settings are fields shared with an OptionTab form: SetDialogOption_FromPligin pushes
 * them into the form and SetPluginOption_FromDialog pulls them back, so the pull must run before a
 * search for dialog changes to count. Errors are written to the console and do not propagate.
 */
using System;

using System.Windows.Forms;
using System.Xml;
using System.Web;
using System.Runtime.Serialization.Formatters.Binary;

namespace ZenleVia
{
	/// <summary>
	/// 表示順
	/// </summary>
	public enum OrderType
	{
		/// <summary>
		/// The ordinal indexes sort_mode in GetImageList: 0 sends date-posted-desc and 1 sends
		/// interestingness-desc.
		/// </summary>
		ORDER_DATE,
		ORDER_FAVORITE
	}
  
	/// <summary>
	/// 著作権タイプ
	/// http://www.flickr.com/services/api/flickr.photos.search.html
	/// 4: creative commons attribution(cc by)
	/// 5: creative commons attribution-sharealike(cc by-sa)
	/// 6: creative commons attribution-noderivitivs(cc by-nd)
	/// 2: creative commons attribution-noncommercial(cc by-nc)
	/// 1: creative commons attribution-noncommercial-sharealike(cc by-nc-sa)
	/// 3: creative commons attribution-noncommerciall-noderivitives(cc by-nc-nd)
	/// </summary>
	public enum CopyrightType
	{
		//cc ALL
		COPYRIGHT_ALL,
		//CC by
		COPYRIGHT_ATTRIBUTION,
		//CC by-sa
		COPYRIGHT_SHARE,
		//CC by-nd
		COPYRIGHT_NODERIVATIVE,
		//CC by-nc
		COPYRIGHT_NONCOMMERCIAL_ATTRIBUTION,
		//CC by-nc-sa
		COPYRIGHT_NONCOMMERCIAL_SHARE,
		//CC by-nc-nd
		COPYRIGHT_NONCOMMERCIAL_NODERIVATIVE
	}

	/// <summary>
	/// 検索ターゲット
	/// </summary>
	public enum SerchTargetType
	{
		/// <summary>
		/// ALL sends the query as the text parameter, and TAGS sends it as a comma-separated tags
		/// parameter.
		/// </summary>
		SERCHTARGET_ALL,
	  SERCHTARGET_TAGS,
	}


	public class FlickrService : WebImageSearch.IWebImageSearch
	{
		public const string REQUEST_URL = "http://www.flickr.com/services/rest/";
		/// <summary>
		/// Sent as api_key on every request, and each logged URL has this text replaced with ***
		/// before printing.
		/// </summary>
		public const string API_KEY = "YOUR_FLICKR_API_KEY";

		//検索結果数
		private int m_ResultNum;
		//表示順
		public OrderType m_OrderType;
		//著作権
		public CopyrightType m_CopyrightType;
		//検索対象
		public SerchTargetType m_SerchTargetType;
		//検索開始位置
		private int m_SerchStartIndex;

		//オプション画面
		private OptionTab m_OptionTabPage;
		public Form OptionTabProperty
		{
			get
			{
				// The same non-top-level form instance is created in the constructor and returned
				// for the service's whole lifetime.
				return this.m_OptionTabPage;
			}
		}

		//サービス名称
		public string Name
		{
			get
			{
				return "flickr";
			}
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public FlickrService()
		{
			// The form must exist before SetDialogOption_FromPligin dereferences it. The enum
			// fields still hold their zero defaults at that point, so the form starts on date
			// order, all licenses and full-text search.
			this.SetSerchStartIndex(0);
			this.m_OptionTabPage = new OptionTab(this);

			this.SetDialogOption_FromPligin();
		}

		/// <summary>
		/// Sent as per_page and used as the page size in the page computation. ReadXML writes one
		/// result_list slot per returned photo.
		/// </summary>
		public int GetResultMax()
		{
			//50が最大
			return 50;
		}
		public int GetResultNum()
		{
			// This is the total hit count from the last response's photos element, not the number
			// of entries written to result_list.
			return m_ResultNum;
		}

		/// <summary>
		/// Entries are filled from index 0 in document order, and ReadXML_PhotoInfo writes into
		/// result_list[receiveNum], so those slots must already hold objects. An exception ends the
		/// read, but the slots filled before it are kept.
		/// </summary>
		int ReadXML(string url, WebImageSearch.SerchResult[] result_list)
		{
			int receiveNum = 0;
			System.Xml.XmlTextReader reader = null;
			// XmlTextReaderを使ってファイルを開く
			try
			{
				reader = new System.Xml.XmlTextReader(url);
				reader.DtdProcessing = System.Xml.DtdProcessing.Ignore;

				//一時情報
				int tmp_ID = 0;
				// These are declared outside the loop, so a photo element without an id or title
				// attribute keeps the previous photo's value.
				String tmp_TITLE = "";

				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case System.Xml.XmlNodeType.Element:
						{
							//検索結果数を保存しておく
							if (reader.Name == "photos")
							{
								// Only total is kept; the page and per-page attributes are skipped.
								while (reader.MoveToNextAttribute())
								{
									if (reader.Name == "total")
									{
										// A non-numeric total throws here. The photos element
										// precedes its photo children, so the catch then leaves
										// zero entries filled.
										m_ResultNum = Int32.Parse(reader.Value);
									}
								}
							}
							if (reader.Name == "photo")
							{
								while (reader.MoveToNextAttribute())
								{
									//保存されたファイル情報を表示
									if (reader.Name == "id")
									{
										tmp_ID = Int32.Parse(reader.Value);
									}
									if (reader.Name == "title")
									{
										tmp_TITLE = reader.Value;
									}
								}
								//ファイル情報取得
								ReadXML_PhotoInfo(tmp_ID, result_list[receiveNum]);
								// The call above makes one getSizes request per photo, so a full
								// page of 50 photos costs 51 HTTP requests in all.
								result_list[receiveNum].title = tmp_TITLE;
								receiveNum++;
							}
							break;
						}
						case System.Xml.XmlNodeType.Attribute:
							break;
						case System.Xml.XmlNodeType.Text:
							break;
						case System.Xml.XmlNodeType.EndElement:
							break;
					}
				}
			}
			catch (System.Xml.XmlException e)
			{
				System.Console.WriteLine(e.GetType().FullName + "の例外が発生しました。");
				System.Console.WriteLine("XML解析エラー");
			}

			//その他の例外が発生した場合
			catch (System.Exception e)
			{
				System.Console.WriteLine(e.GetType().FullName + "の例外が発生しました。");
			}
			finally
			{
				// 例外で抜けても接続を返す
				if (reader != null)
				{
					reader.Close();
				}
			}
			// On an exception, this is the number of slots filled before the failure.
			return receiveNum;
		}

		/// <summary>
		/// Example: sizes Square, Medium and Large with no Original store Large's source, width and
		/// height. A response with no size element leaves url empty and w and h at 0. A parse error
		/// leaves whatever was already stored.
		/// </summary>
		void ReadXML_PhotoInfo(int photo_id, WebImageSearch.SerchResult result)
		{
			String url = FlickrService.REQUEST_URL;
			url += "?api_key=" + FlickrService.API_KEY;
			url += "&method=" + "flickr.photos.getSizes";
			url += "&photo_id=" + photo_id;

			System.Console.WriteLine("画像情報取得コマンド[" + url.Replace(FlickrService.API_KEY, "***") + "]");

			System.Xml.XmlTextReader reader = null;
			// XmlTextReaderを使ってファイルを開く
			try
			{
				reader = new System.Xml.XmlTextReader(url);
				reader.DtdProcessing = System.Xml.DtdProcessing.Ignore;

				//一時情報
				bool is_Original = false;
				// This stays true once any Original entry is seen, so the fallback after the loop
				// cannot overwrite it.
				bool is_GetOriginal = false;//オリジナルのデータを拾ったか

				int tmp_w = 0;
				int tmp_h = 0;
				String tmp_url = "";

				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case System.Xml.XmlNodeType.Element:
							if (reader.Name == "size")
							{
								//取得初期化
								is_Original = false;//コレを初期化しないと必ずオリジナルサイズになる確率が高い

								// 要素が<size>のとき属性を列挙する
								while (reader.MoveToNextAttribute())
								{
									if (reader.Name == "label")
									{
										if (reader.Value == "Original")
										{
											is_Original = true;
											is_GetOriginal = true;
										}
									}
									if (reader.Name == "width")
									{
										tmp_w = Int32.Parse(reader.Value);
									}
									if (reader.Name == "height")
									{
										tmp_h = Int32.Parse(reader.Value);
									}
									if (reader.Name == "source")
									{
										tmp_url = reader.Value;
									}
								}
								// All attributes of this size element have been read by now, so
								// attribute order within the element does not matter.
								if (is_Original)
								{
									System.Console.WriteLine("url[" + tmp_url + "] w["
									 + tmp_w + "] h[" + tmp_h + "]");
									result.url = tmp_url;
									result.w = tmp_w;
									result.h = tmp_h;
								}
							}
							break;
						case System.Xml.XmlNodeType.Attribute:
							break;
						case System.Xml.XmlNodeType.Text:
							break;
						case System.Xml.XmlNodeType.EndElement:
							break;
					}
				}

				//オリジナルをとれなかった場合はここで格納
				if (!is_GetOriginal)
				{
					// tmp_url, tmp_w and tmp_h still hold the last size element's values, so the
					// final listed size is the one used.
					System.Console.WriteLine("オリジナルが見つからなかった");
					System.Console.WriteLine("url[" + tmp_url + "] w["
									 + tmp_w + "] h[" + tmp_h + "]");
					result.url = tmp_url;
					result.w = tmp_w;
					result.h = tmp_h;
				}
				
			}
			catch (System.Xml.XmlException e)
			{
				System.Console.WriteLine(e.GetType().FullName + "の例外が発生しました。");
				System.Console.WriteLine("XML解析エラー");
			}

			//その他の例外が発生した場合
			catch (System.Exception e)
			{
				System.Console.WriteLine(e.GetType().FullName + "の例外が発生しました。");
			}
			finally
			{
				// 例外で抜けても接続を返す
				if (reader != null)
				{
					reader.Close();
				}
			}
			return;
		}

		/// <summary>
		/// Returns the number of slots ReadXML filled. The page number comes from the start index.
		/// Example: a start index of 120 gives 120 / 50 = 2, plus 1, which is page 3, covering
		/// items 101 to 150.
		/// </summary>
		public int GetImageList(string text, WebImageSearch.SerchResult[] result_list)
		{
			//検索条件
			String[] sort_mode = { "date-posted-desc","interestingness-desc" };
			String[] license_mode = { 
				""					//検索条件なし
				,"&license=4"		/* 4: creative commons attribution(cc by) */
				,"&license=5"		/* 5: creative commons attribution-sharealike(cc by-sa) */
				,"&license=6"		/* 6: creative commons attribution-noderivitivs(cc by-nd) */
				,"&license=2"		/* 2: creative commons attribution-noncommercial(cc by-nc) */
				,"&license=1"		/* 1: creative commons attribution-noncommercial-sharealike(cc by-nc-sa) */
				,"&license=3"		/* 3: creative commons attribution-noncommerciall-noderivitives(cc by-nc-nd) */
			};

			// 検索結果取得
			string searchItem;
			string encodedString;
			string url;
			int receiveNum = 0;
			// メッセージ表示
			System.Console.WriteLine("---"+this.Name+"で検索---");
			// 検索条件をseachItemに格納
			searchItem = text;
			// Replaces each full-width space with an ASCII space so that words typed with either
			// kind of space split the same way.
			searchItem = searchItem.Replace("　", " ");
			// URLエンコードを行う
			encodedString = HttpUtility.UrlEncode(searchItem);
			// UrlEncode turns spaces into +, and this turns them back into spaces. Example: "red
			// car" becomes "red+car", then "red car", and in tag mode "red,car". A + typed by the
			// user is encoded as %2b, so it is not affected.
			encodedString = encodedString.Replace("+", " ");
			// URLエンコードされた格納先をseachItemに格納
			searchItem = encodedString;

			// ステータスバーに検索条件を表示
			System.Console.WriteLine("検索テキスト[" + text + "]");
			System.Console.WriteLine("表示順[" + this.GetOrderType() + "]");
			System.Console.WriteLine("コピーライト[" + this.GetCopyrightType() + "]");
			System.Console.WriteLine("検索開始位置[" + this.GetSerchStartIndex() + "]");
			System.Console.WriteLine("encodedString[" + searchItem + "]");

			// 検索コマンドを作る
			url = FlickrService.REQUEST_URL;
			url += "?api_key=" + FlickrService.API_KEY;
			url += "&method=" + "flickr.photos.search";
			url += "&per_page=" + this.GetResultMax();
			// Integer division rounds down, so any start index inside a page selects that page.
			url += "&page=" + (this.GetSerchStartIndex() / this.GetResultMax() + 1);
			url += "&sort=" + sort_mode[(int)this.GetOrderType()];
			url += license_mode[(int)this.GetCopyrightType()];
			if (SerchTargetType.SERCHTARGET_TAGS == this.GetSerchTargetType())
			{
				//tagsで検索するときは区切り文字は+ではなく、ホントはコンマ
				searchItem = searchItem.Replace(" ", ",");
				url += "&tags=" + searchItem;
			}
			else
			{
				url += "&text=" + searchItem;
			}

			// 検索結果のURLを表示
			System.Console.WriteLine("検索コマンド[" + url.Replace(FlickrService.API_KEY, "***") + "]");

			//検索条件を指定して検索開始
			receiveNum = ReadXML(url, result_list);

			System.Console.WriteLine(receiveNum + "件の画像が見つかりました");

			return receiveNum;// 戻り値は見つけた画像の件数
		}

		/// <summary>
		/// 検索ターゲットを取得
		/// </summary>
		/// <returns></returns>
		public SerchTargetType GetSerchTargetType()
		{
			return this.m_SerchTargetType;
		}
		/// <summary>
		/// 検索ターゲットを設定
		/// </summary>
		/// <param name="type"></param>
		public void SetSerchTargetType(SerchTargetType type)
		{
			this.m_SerchTargetType = type;
		}

		/// <summary>
		/// 検索開始位置を取得
		/// </summary>
		/// <returns></returns>
		public int GetSerchStartIndex()
		{
			return this.m_SerchStartIndex;
		}


		/// <summary>
		/// 検索開始位置を設定
		/// </summary>
		/// <param name="index"></param>
		public void SetSerchStartIndex(int index)
		{
			// No range check is made here. GetImageList uses the value only to choose the page.
			this.m_SerchStartIndex = index;
		}


		/// <summary>
		/// 著作権を設定
		/// </summary>
		/// <param name="type"></param>
		public void SetCopyrightType(CopyrightType type)
		{
			this.m_CopyrightType = type;
		}

		/// <summary>
		/// 順番を設定
		/// </summary>
		/// <param name="type"></param>
		public void SetOrderType(OrderType type)
		{
			this.m_OrderType = type;
		}

		/// <summary>
		/// 著作権を取得
		/// </summary>
		/// <returns></returns>
		public CopyrightType GetCopyrightType()
		{
			return this.m_CopyrightType;
		}

		/// <summary>
		/// 順番を取得
		/// </summary>
		/// <returns></returns>
		public OrderType GetOrderType()
		{
			return this.m_OrderType;
		}
		
		/// <summary>
		/// オプション画面から設定を情報を取得
		/// </summary>
		public void SetPluginOption_FromDialog()
		{
			// GetImageList reads only these fields, so selections made in the dialog take effect
			// only after this runs. The start index is not part of the dialog.
			this.SetSerchTargetType(this.m_OptionTabPage.GetSerchTargetType());
			this.SetCopyrightType(this.m_OptionTabPage.GetCopyrightType());
			this.SetOrderType(this.m_OptionTabPage.GetOrderType());
		}

		/// <summary>
		/// オプション画面に設定を情報を渡す
		/// </summary>
		public void SetDialogOption_FromPligin()
		{
			// The reverse copy: the form's controls are set from the current fields.
			this.m_OptionTabPage.SetSerchTargetType(GetSerchTargetType());
			this.m_OptionTabPage.SetCopyrightType(GetCopyrightType());
			this.m_OptionTabPage.SetOrderType(GetOrderType());
		}

	


	}


}
