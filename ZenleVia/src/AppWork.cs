/*
 * Holds the application's settings and the state of the current image search, with the selected
 * search plugin. Fields without XmlIgnore (search text, wallpaper options, window size, proxy
 * settings and the selected engine index) are the ones an XmlSerializer writes and reads; the rest
 * exist only at run time. SetProxy applies the proxy fields to all web requests in the process.
 * The accessors at the end read the plugin arrays at m_SelectEngineIndex, so the arrays must be
 * loaded and the index set before they are called.
 */
using System.Xml.Serialization;

namespace ZenleVia
{
	/// <summary>
	/// AppWork の概要の説明です。
	/// </summary>
	public class AppWork
	{
		/// <summary>
		/// Values are fixed at 0 to 2, so a number stored for m_WallLocate maps to the same mode.
		/// </summary>
		public enum WallpaperLocation
		{
			Center	= 0,		//!< 壁紙が中央に表示される
			Fill	= 1,		//!< 壁紙が並べて表示される
			Stretch	= 2,		//!< 壁紙を引き伸ばして表示される
		};

		/// <summary>
		/// Size of m_ResultList, so at most this many search results can be kept at once.
		/// </summary>
		public const int	URL_RESULT_MAX = 1000;
		public string		m_SerchText;		// 最後に検索した検索ワード
		/// <summary>
		/// Run-time search counters are not serialized, so they start again from the constructor's
		/// values on each load.
		/// </summary>
		[XmlIgnore]
		public int			m_ResultNum;		// 検索数
		[XmlIgnore]
		public int			m_WallIndex;		// 壁紙のｲﾝﾃﾞｯｸｽ
		[XmlIgnore]
		public int			m_StartIndex;		// 検索開始ｲﾝﾃﾞｯｸｽ
		[XmlIgnore]
		public int			m_UrlIndex;			// 検索結果のうちどこまで壁紙として登録したか

		[XmlIgnore]
		public int			m_UrlIndexMax;		// 1回の検索数をどれだけしたか
		public bool			m_WallChangeAuto;	// 壁紙自動変更フラグ
		public int 			m_WallChangeTime;	// 壁紙自動変更時間 
		public bool 		m_AdultOk;			// Adult検索
		public bool 		m_AutoChange;		// 自動変更
		public WallpaperLocation m_WallLocate;	// 壁紙の変更方法
		public int			m_SerchWindowX;		// 検索ウィンドウのサイズｘ
		public int			m_SerchWindowY;		// 検索ウィンドウのサイズｙ

		public bool			m_ProxyUse;			// プロキシ利用フラグ
		public string		m_ProxyAddress;		// プロキシのアドレス
		public int			m_ProxyPort;		// プロキシのポート
		[XmlIgnore]
		public WebImageSearch.SerchResult[] m_ResultList = new WebImageSearch.SerchResult[URL_RESULT_MAX];	// 返ってきた検索結果の配列 	

		// 検索用プラグイン格納先
		[XmlIgnore]
		public WebImageSearch.IWebImageSearch[] m_WebImageSearch;			// ロードしたプラグイン
		[XmlIgnore]
		public PluginInfo[] m_PluginInfo;									// ロードしたプラグイン情報

		// 選択された検索プラグインへのポインタ
		public int			m_SelectEngineIndex;							// 使用プラグインのインデックス

		///-------------------------------------------
		/// コンストラクタ
		///-------------------------------------------
		public AppWork()
		{
			// 壁紙変更、検索関連
			m_StartIndex			= 0;							// スタートインデックスはからはじめる
			// The search and wallpaper counters start at the first result.
			m_WallIndex				= 0;							// 壁紙のインデックス
			m_UrlIndex				= 0;
			m_AdultOk				= false;
			m_WallChangeAuto		= false;
			m_WallLocate			= WallpaperLocation.Center;
			m_WallChangeTime		= 3600;							// 1時間に1回壁紙変更
			m_AutoChange			= true;							// 壁紙は自動変更
			// プロキシ関連
			m_ProxyUse				= false;
			// 検索結果を記憶するメモリを確保する
			for( int i = 0; i < URL_RESULT_MAX; i ++ ) {
				m_ResultList[i]	= new WebImageSearch.SerchResult();
			}
			// 検索ポップアップの大きさ
			m_SerchWindowX			= 100;
			m_SerchWindowY			= 100;
			// -1 means no engine is chosen yet. Indexing with it makes GetResultMax, GetWebService
			// and GePluginInfo throw until a valid index is set.
			m_SelectEngineIndex		= -1;
		}

		///-------------------------------------------
		/// プロキシをセットする
		///-------------------------------------------
		public void SetProxy(bool use,string address,int port)
		{
			// The fields are stored first because the overload below reads only the fields.
			m_ProxyUse		= use;
			m_ProxyAddress	= address;
			m_ProxyPort		= port;
			SetProxy();
		}

		///-------------------------------------------
		public void SetProxy()
		{
			if( m_ProxyUse ) {
				// The proxy URI is built as address:port, so address "host" with port 8080 gives
				// "host:8080".
				System.Net.WebProxy WP = new System.Net.WebProxy(m_ProxyAddress + ":" + m_ProxyPort);
				System.Net.GlobalProxySelection.Select = WP;
			}
			else {
				// The empty proxy makes requests go directly, with no proxy.
				System.Net.GlobalProxySelection.Select = System.Net.GlobalProxySelection.GetEmptyWebProxy();
			}
		}

		///-------------------------------------------
		/// 一度の検索で取得できる最大数を求める
		///-------------------------------------------
		public int GetResultMax()
		{
			// Each plugin reports its own limit for one search.
			return m_WebImageSearch[m_SelectEngineIndex].GetResultMax();
		}

		///-------------------------------------------
		/// 現在選択されているWEBサービスへのポインタを返す
		///-------------------------------------------
		public WebImageSearch.IWebImageSearch GetWebService() { return m_WebImageSearch[m_SelectEngineIndex]; }
		public PluginInfo GePluginInfo() { return m_PluginInfo[m_SelectEngineIndex]; }
	}
}
