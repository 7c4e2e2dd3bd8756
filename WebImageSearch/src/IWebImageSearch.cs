using System.Windows.Forms;

namespace WebImageSearch
{
	/// <summary>
	/// GetImageList fills at most result_list.Length slots and returns how many it filled; slots
	/// past that count keep their previous contents.
	/// </summary>
	public interface IWebImageSearch
	{
		/// <summary>
		/// タブにダイアログを追加するときのstyle
		/// </summary>
		System.Windows.Forms.Form OptionTabProperty
		{
			get;
		}
		
		/// <summary>
		/// 名前を返す
		/// </summary>
		string Name
		{
			get;
		}
		
		/// <summary>
		/// １検索あたりの最大取得数を返す
		/// </summary>
		int GetResultMax();
		
		
		/// <summary>
		/// 今までに取得した数を返す
		/// </summary>
		int GetResultNum();
		
		/// <summary>
		/// 検索して最大result_list.Length分の数を結果に入れ、実際に何個入れたか個数を返す
		/// </summary>
		int GetImageList(string text,SerchResult[] result_list);

		/// <summary>
		/// 検索開始のインデックス位置を設定する
		/// </summary>
		void SetSerchStartIndex(int index);
		
		/// <summary>
		/// 検索開始のインデックス位置を返す
		/// </summary>
		int GetSerchStartIndex();
		
		
		/// <summary>
		/// 色と型とキーワードタブから現在設定されている設定を取得してプラグインの設定に反映させる
		/// </summary>
		void SetPluginOption_FromDialog();
		
		/// <summary>
		/// プラグインの設定が変わったときに色と型とキーワードタブの設定も変更する
		/// </summary>
		void SetDialogOption_FromPligin();
		
	}

	/// <summary>
	/// Explicit values let each option map to a stored integer or dialog index; reordering members
	/// would change those numbers.
	/// </summary>
	public enum SerchColorOption
	{
		COLOR_ALL=0,
		COLOR_COL=1,
		COLOR_BW=2,
	}
	
	public enum SerchFormatOption
	{
		IMAGE_ALL=0,
		IMAGE_BMP=1,
		IMAGE_JPEG=2,
		IMAGE_GIF=3,
		IMAGE_PNG=4
	}
	
	public enum SerchKeyOption
	{
		KEY_OR=0,
		KEY_AND=1,
		KEY_EQUAL=2,
		KEY_NOT=3,
	}
}
