namespace Ocr
{
    public partial class PageImage
    {
        /// <summary>
        /// Settles the page's rotation before the search. The rotation the caller gave (the
        /// camera's, from 004's OcrHelper) is taken as it is.
        /// </summary>
        private void Orient()
        {
        }
    }
}
