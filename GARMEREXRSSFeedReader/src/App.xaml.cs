namespace GARMEREX.RSSFeedReader
{
    public partial class App 
    {
    }
}
