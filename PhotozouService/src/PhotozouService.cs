namespace ZenleVia
{
    using System;
    using System.Web;
    using System.Windows.Forms;
    using System.Xml;
    using WebImageSearch;

    public class PhotozouService : IWebImageSearch
    {
        public const string REQUEST_URL = "http://api.photozou.jp/rest/search_public";
        /// <summary>
        /// Count of photos parsed by the most recent ReadXML call, including a run that stopped on
        /// an exception.
        /// </summary>
        private int m_ResultNum;
        public OrderType m_OrderType;
        public CopyrightType m_CopyrightType;
        private int m_SerchStartIndex;
        private OptionTab m_OptionTabPage;

        public PhotozouService()
        {
            this.SetSerchStartIndex(0);
            this.m_OptionTabPage = new OptionTab(this);
            this.SetDialogOption_FromPligin();
        }

        public int GetResultMax()
        {
            // Sent as the limit query parameter, so a single request asks for at most this many
            // photos.
            return 1000;
        }

        public int GetResultNum()
        {
            return this.m_ResultNum;
        }

        /// <summary>
        /// Returns how many photo elements were closed. The index into result_list is not checked,
        /// so the caller's array needs a slot for every photo in the reply.
        /// </summary>
        private int ReadXML(string url, SerchResult[] result_list)
        {
            int index = 0;
            XmlTextReader reader = null;
            try
            {
                // Constructing the reader from a URL makes it fetch the response itself over the
                // network.
                reader = new XmlTextReader(url);
                reader.DtdProcessing = DtdProcessing.Ignore;
                bool inImageUrl = false;
                bool inTitle = false;
                while (reader.Read())
                {
                    switch (reader.NodeType)
                    {
                        case XmlNodeType.Element:
                        {
                            // An empty element such as <photo_title/> has no end tag, so it
                            // sets no flag.
                            if ("original_image_url" == reader.Name)
                            {
                                inImageUrl = !reader.IsEmptyElement;
                            }
                            if ("photo_title" == reader.Name)
                            {
                                inTitle = !reader.IsEmptyElement;
                            }
                            continue;
                        }
                        // Text is kept only while inside an open original_image_url or photo_title
                        // element. It goes to the slot of the photo currently being read.
                        case XmlNodeType.Text:
                        {
                            if (inImageUrl)
                            {
                                result_list[index].url = reader.Value;
                                Console.WriteLine("*" + reader.Value);
                            }
                            if (!inTitle)
                            {
                                continue;
                            }
                            result_list[index].title = reader.Value;
                            Console.WriteLine("*" + reader.Value);
                            continue;
                        }
                        case XmlNodeType.EndElement:
                        {
                            if ("photo" == reader.Name)
                            {
                                // Each closing photo tag moves later URL and title text to the
                                // next array slot.
                                index++;
                            }
                            if ("original_image_url" == reader.Name)
                            {
                                inImageUrl = false;
                            }
                            if ("photo_title" == reader.Name)
                            {
                                inTitle = false;
                            }
                            continue;
                        }
                    }
                }
            }
            catch (XmlException e)
            {
                // Parse errors are only logged. The photos completed before the error are still
                // counted and returned.
                Console.WriteLine(e.GetType().FullName + "の例外が発生しました。");
                Console.WriteLine("XML解析エラー");
            }
            catch (Exception e)
            {
                Console.WriteLine(e.GetType().FullName + "の例外が発生しました。");
            }
            finally
            {
                // 例外で抜けても接続を返す
                if (reader != null)
                {
                    reader.Close();
                }
            }
            this.m_ResultNum = index;
            return index;
        }

        public int GetImageList(string text, SerchResult[] result_list)
        {
            string[] orderTypeParams = new string[] { "date", "favorite" };
            string[] copyrightParams = new string[] { "copyright=all", "copyright=creativecommons&copyright_commercial=yes&copyright_modifications=yes", "copyright=creativecommons&copyright_commercial=yes&copyright_modifications=share", "copyright=creativecommons&copyright_commercial=yes&copyright_modifications=no", "copyright=creativecommons&copyright_commercial=no&copyright_modifications=yes", "copyright=creativecommons&copyright_commercial=no&copyright_modifications=share", "copyright=creativecommons&copyright_commercial=no&copyright_modifications=no" };
            Console.WriteLine("---" + this.Name + "で検索---");
            string encodedText = text.Replace("　", " ");
            string keyword = HttpUtility.UrlEncode(encodedText);
            encodedText = keyword.Replace("+", " ");
            keyword = encodedText;
            Console.WriteLine("検索テキスト[" + text + "]");
            Console.WriteLine("表示順[" + this.GetOrderType() + "]");
            Console.WriteLine("コピーライト[" + this.GetCopyrightType() + "]");
            Console.WriteLine("検索開始位置[" + this.GetSerchStartIndex() + "]");
            Console.WriteLine("encodedString[" + encodedText + "]");
            string requestUri = REQUEST_URL;
            requestUri = requestUri + "?limit=" + this.GetResultMax();
            requestUri = requestUri + "&keyword=" + keyword;
            // The enum value is used as an array index, so the order of OrderType members must
            // match this array. ORDER_FAVORITE (1) selects "favorite".
            requestUri = requestUri + "&order_type=" + orderTypeParams[(int) this.GetOrderType()];
            requestUri = requestUri + "&" + copyrightParams[(int) this.GetCopyrightType()];
            requestUri = requestUri + "&offset=" + this.GetSerchStartIndex();
            Console.WriteLine("検索コマンド[" + requestUri + "]");
            int count = this.ReadXML(requestUri, result_list);
            Console.WriteLine(count + "件の画像が見つかりました");
            return count;
        }

        public int GetSerchStartIndex()
        {
            return this.m_SerchStartIndex;
        }

        public void SetSerchStartIndex(int index)
        {
            this.m_SerchStartIndex = index;
        }

        public void SetCopyrightType(CopyrightType type)
        {
            this.m_CopyrightType = type;
        }

        public void SetOrderType(OrderType type)
        {
            this.m_OrderType = type;
        }

        public CopyrightType GetCopyrightType()
        {
            return this.m_CopyrightType;
        }

        public OrderType GetOrderType()
        {
            return this.m_OrderType;
        }

        /// <summary>
        /// Copies the choices made in the dialog into this object, so the next GetImageList uses
        /// them.
        /// </summary>
        public void SetPluginOption_FromDialog()
        {
            this.SetCopyrightType(this.m_OptionTabPage.GetCopyrightType());
            this.SetOrderType(this.m_OptionTabPage.GetOrderType());
        }

        /// <summary>
        /// Copies the opposite way, from this object into the dialog, so the dialog shows the
        /// current settings.
        /// </summary>
        public void SetDialogOption_FromPligin()
        {
            this.m_OptionTabPage.SetCopyrightType(this.GetCopyrightType());
            this.m_OptionTabPage.SetOrderType(this.GetOrderType());
        }

        public Form OptionTabProperty
        {
            get
            {
                return this.m_OptionTabPage;
            }
        }

        public string Name
        {
            get
            {
                // Display name, also printed at the start of each search log.
                return "フォト蔵";
            }
        }
    }

    public enum CopyrightType
    {
        COPYRIGHT_ALL,
        COPYRIGHT_ATTRIBUTION,
        COPYRIGHT_SHARE,
        COPYRIGHT_NODERIVATIVE,
        COPYRIGHT_NONCOMMERCIAL_ATTRIBUTION,
        COPYRIGHT_NONCOMMERCIAL_SHARE,
        COPYRIGHT_NONCOMMERCIAL_NODERIVATIVE
    }

    /// <summary>
    /// Member positions index orderTypeParams, so 0 sends "date" and 1 sends "favorite".
    /// </summary>
    public enum OrderType
    {
        ORDER_DATE,
        ORDER_FAVORITE
    }
}
