/*
 * Mutable object tree for a credits display. It holds a logo image, a sequence of elements and a
 * footer paragraph. Each element has an optional separator image, an H1 heading and paragraphs.
 * Each paragraph holds an H2, a list of names and an image, and each image has a path, a shadow
 * value and a width and height.
 */
namespace DBMGameModel.Info
{
    public class CreditInfo
    {
        public CreditImgInfo Logo { get; set; }
        public CreditElementInfo[] Element { get; set; }
        public CreditParagraphInfo Footer { get; set; }
    }
    public class CreditElementInfo
    {
        public CreditImgInfo SeparatorImg { get; set; }
        public CreditParagraphInfo[] Paragraph { get; set; }
        public string H1 { get; set; }

    }
    public class CreditImgInfo
    {
        public string Path { get; set; }
        public string Shadow { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }
    public class CreditParagraphInfo
    {
        public string H2 { get; set; }
        public string[] Names { get; set; }
        public CreditImgInfo Img { get; set; }
    }

}
