/*
 * Tests AddClass.PopulateAds. One test clears its application-data folder and checks the returned
 * ads, image paths and sizes. The other sends requests through an unreachable proxy and expects
 * the error to reach the caller.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using WebsiteSubmitter;
using Xunit;

public class AddClassTests
{
    [Fact]
    public void PopulateAdsDownloadsTheGoodBannersOfTheProgram()
    {
        var root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "PriroTro");
        var folder = Path.Combine(root, "Images");
        // Deleting the whole tree first lets the final listing show that only Images was created.
        if (Directory.Exists(root))
            Directory.Delete(root, true);

        // Sorted by Id so the checks don't depend on the returned order.
        var ads = new AddClass().PopulateAds().OrderBy(ad => ad.Id).ToList();

        Assert.Equal(new[] { 1, 2 }, ads.Select(ad => ad.Id));
        Assert.Equal(new[] { "http://ads.example/one", "http://ads.example/über" }, ads.Select(ad => ad.Link));
        Assert.Equal(new[] { Path.Combine(folder, "wide.png"), Path.Combine(folder, "größe.png") }, ads.Select(ad => ad.ImageLocation));
        Assert.Equal(new[] { "468x60", "120x240" }, ads.Select(ad => ad.Image.Width + "x" + ad.Image.Height));
        Assert.Equal(new[] { folder }, Directory.GetFileSystemEntries(root));
    }

    [Fact]
    public void PopulateAdsPassesAFailedListRequestToTheCaller()
    {
        var proxy = WebRequest.DefaultWebProxy;
        // Loopback port 1 makes every request fail; finally restores the shared proxy for other
        // tests.
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
        try
        {
            Assert.Throws<WebException>(() => new AddClass().PopulateAds());
        }
        finally
        {
            WebRequest.DefaultWebProxy = proxy;
        }
    }
}
