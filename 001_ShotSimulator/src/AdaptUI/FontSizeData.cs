namespace AdaptUI
{
    /// <summary>
    /// A font size for one device type (UIFontSizeAdapter).
    /// </summary>
    [System.Serializable]
    public struct FontSizeData
    {
        public int fontSize;

        public FontSizeData(int fontSize)
        {
            this.fontSize = fontSize;
        }
    }
}
