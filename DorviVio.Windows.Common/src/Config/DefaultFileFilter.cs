using System.Xml.Serialization;

namespace DorviVio.Windows.Common.Config
{
    /// <summary>
    /// One entry of the user's file filters: the category (Path) whose files it covers.
    /// </summary>
    public class DefaultFileFilter
    {
        /// <summary>
        /// Category of the files the preview can show.
        /// </summary>
        public const string FILTER_CATEGORY_PREVIEW = "Preview";

        [XmlAttribute]
        public string Path { get; set; }

        public static DefaultFileFilter CreatePreview()
        {
            return new DefaultFileFilter { Path = FILTER_CATEGORY_PREVIEW };
        }
    }
}
