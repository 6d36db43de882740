namespace Prinera.Utilities.WebBrowser
{
    /// <summary>
    /// Only these three; WebBrowser maps every other browser to CHROME.
    /// </summary>
    public enum WebBrowserType
    {
        IE,
        FIREFOX,
        CHROME
    }
}
