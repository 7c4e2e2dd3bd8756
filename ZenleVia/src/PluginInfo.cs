/*
 * Finds search plugin classes in the DLLs of a folder and keeps, for each one, its file path, full
 * class name and type. FindPlugins builds these records. CreateInstance loads the file again to
 * create an object. LoadIniFile reads a saved object from an XML file named after the class, or
 * creates a new one if reading fails, and stores it in PluginInstance. SaveIniFile writes that
 * stored object back, so it needs LoadIniFile or a set PluginInstance first.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Xml.Serialization;
using WebImageSearch;

namespace ZenleVia
{
	public class PluginInfo
	{
		private string _location;
		private string _className;
		private Type _classType;
		private WebImageSearch.IWebImageSearch _plugin;

		// コンストラクタ
		// 外部からはFindPluginsメソッドを通してオブジェクトを作る。
		private PluginInfo(string path, string cls)
		{
			_location = path;
			_className = cls;
		}

		// プロパティ
		public string Location
		{ get { return _location; } }

		public string ClassName
		{ get { return _className; } }

		public System.Type ClassType
		{ get { return _classType; } set{ _classType = value;} }

		public WebImageSearch.IWebImageSearch PluginInstance
		{ get { return _plugin; } set{ _plugin = value; } }

		/// <summary>
		/// プラグイン情報の配列を返す。
		/// </summary>
		/// <param name="pluginDir"></param>
		/// <returns></returns>
		public static PluginInfo[] FindPlugins(string pluginDir)
		{
			// ArrayListの使うのは気が引けるけれど
			// プラグインの数なんて数えられないので。。
			ArrayList plArray = new ArrayList();

			// インタフェースの名前を示す文字列
			string interfaceName = typeof(WebImageSearch.IWebImageSearch).FullName;

			// プラグインのフォルダが無かったら
			// 例外を投げる。
			if (!Directory.Exists(pluginDir))
			{
				// A missing folder throws, while a folder with no DLLs returns an empty array.
				throw
					new ApplicationException(
					"プラグインフォルダ\""
					+ pluginDir
					+ "\"が見つかりませんでした。");
			}

			// プラグインフォルダ内のdllをすべて取得
			string[] plugins = Directory.GetFiles(pluginDir, "*.dll");

			// One DLL can add several records, one for each matching class.
			foreach (string plugin in plugins)
			{
				// Any failure while loading a file or reading its types skips that whole file, and
				// the scan goes on with the next one.
				try
				{
					// アセンブリをロードする
					Assembly assembly = Assembly.LoadFrom(plugin);

					// アセンブリに含まれる全クラス情報について
					foreach (Type cls in assembly.GetTypes())
					{
						// クラスならば

						// publicならば
						// かつ
						// 抽象クラスではなければ
						// かつ
						// IWebImageSearchインターフェイスが継承されていれば
						if (
							cls.IsClass &&
							cls.IsPublic &&
							!cls.IsAbstract &&
							cls.GetInterface(interfaceName) != null)
						{
							// プラグイン情報の作成
							PluginInfo plInfo
								= new PluginInfo(plugin, cls.FullName);

							// プラグイン情報のクラスタイプを入れる
							plInfo.ClassType = cls;

							// プラグイン情報を配列に加える
							plArray.Add(plInfo);
						}
					}
				}
					// ファイルロード時の例外
					// (COMのDLLなど)
				catch
				{
				}
			}

			// プラグイン情報の配列を返す
			return (PluginInfo[])plArray.ToArray(typeof(PluginInfo));
		}

		/// <summary>
		/// プラグインのインスタンスを生成する
		/// </summary>
		/// <returns></returns>
		public WebImageSearch.IWebImageSearch CreateInstance()
		{
			// Any failure, such as a file that will not load or a wrong cast, gives null instead
			// of an exception.
			try
			{
				// アセンブリをロード
				Assembly a = 
					Assembly.LoadFrom(this.Location);

				// インスタンスの作成
				WebImageSearch.IWebImageSearch o = 
					(WebImageSearch.IWebImageSearch)a.CreateInstance(ClassName);

				// 作成したインスタンスを返す
				return o;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Iniファイルを保存する
		/// </summary>
		public void SaveIniFile()
		{
			// The path is relative, so the file goes in the process's current directory and is
			// named after the full class name.
			String xmlFile = ClassName + ".xml";

			// XMLファイルへ書き出すシリアライザ☆
			XmlSerializer ser = new XmlSerializer(ClassType);

			// XMLファイルへ書き出し☆
			using (FileStream fs = new FileStream(xmlFile, FileMode.Create))
			{
				// The serializer is built for ClassType, so PluginInstance must be an object of
				// that class.
				ser.Serialize(fs, PluginInstance);
			}
		}

		/// <summary>
		/// Iniファイルを読み込む
		/// </summary>
		public IWebImageSearch LoadIniFile()
		{
			IWebImageSearch o;

			String xmlFile = ClassName + ".xml";

			// XMLファイルから読み込むシリアライザ☆
			XmlSerializer ser = new XmlSerializer(ClassType);

			try
			{
				// XMLファイルから読み込み☆
				using (FileStream fs = new FileStream(xmlFile, FileMode.Open))
				{
					// A missing file, bad XML or a failed cast all fall through to the catch.
					o = (IWebImageSearch)ser.Deserialize(fs);
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("ロード失敗[{0}]", e.Message);
				// The fallback can itself return null, and that null is then stored and returned.
				o = CreateInstance();
			}

			// インスタンスを設定
			PluginInstance = o;

			// オブジェクトを返す
			return o;
		}

	}
}
