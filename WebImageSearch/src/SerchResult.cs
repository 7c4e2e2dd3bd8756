namespace WebImageSearch
{
	/// <summary>
	/// 検索結果クラス
	/// </summary>
	public class SerchResult
	{
		/// <summary>
		/// 画像URL
		/// </summary>
		public string url;
		/// <summary>
		/// 画像タイトル
		/// </summary>
		public string title;
		/// <summary>
		/// 画像幅
		/// </summary>
		public int w;
		/// <summary>
		/// 画像高さ
		/// </summary>
		public int h;
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SerchResult()
		{
			// Fields start empty or zero rather than null, so an unfilled entry compares cleanly
			// in IsEnable.
			url = "";
			title = "";
			w = 0;
			h = 0;
		}
		
		/// <summary>
		/// 有効かどうか
		/// </summary>
		public bool IsEnable()
		{
			// Validity depends only on url; a result with title and size but an empty url counts
			// as unused.
			if( this.url == "")
			{
				return false;
			}
			return true;
		}
	}
}
