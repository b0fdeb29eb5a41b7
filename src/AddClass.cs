/*
 * Fetches the banner list for the configured program as XML from a fixed web service, downloads
 * each banner image into a per-user application-data folder, and returns them as ImageClass
 * entries. PopulateAds prepares the folder, then LoadAdsFromService requests and deserializes the list
 * into AdRotator items. Each item's file name is checked by ResolveImagePath before its image is
 * downloaded and loaded. A failing banner is skipped without stopping the others.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Net;
using System.Text;
using System.Xml.Serialization;

namespace WebsiteSubmitter
{
    /// <summary>
    /// One banner handed to callers, with Image loaded from the file at ImageLocation.
    /// </summary>
    public class ImageClass
    {
        public int      Id { get; set; }
        public string   Link { get; set; }
        public string   ImageLocation { get; set; }
        public Image    Image { get; set; }
    }

    public class AddClass
    {
        public List<ImageClass> Images { get; set; }

        /// <summary>
        /// Always returns a new list. A failure of the list request itself propagates to the
        /// caller, while failures for single banners are dropped, so an empty result can also mean
        /// that every download failed.
        /// </summary>
        public List<ImageClass> PopulateAds()
        {
            var appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var imageDirectory = Path.Combine(appData, "PriroTro", "Images");

            if (!Directory.Exists(imageDirectory))
                Directory.CreateDirectory(imageDirectory);

            var allImages = new List<ImageClass>();

            LoadAdsFromService(imageDirectory, allImages);

            return allImages;
        }

        private static void LoadAdsFromService(string imageDirectory, List<ImageClass> allImages)
        {
            // A missing ProgramId setting gives 0, and a non-numeric one throws FormatException.
            var applicationId = Convert.ToInt32(ConfigurationManager.AppSettings["ProgramId"]);
            var request = (HttpWebRequest)WebRequest.Create(string.Format("http://ads.example/API/softwareapi/Ads?ProgramId={0}", applicationId));
            request.Headers.Add("Accept-Language", "de-DE");
            request.Method = "GET";
            request.ContentType = "application/xml";
            request.Accept = "application/xml";
            request.KeepAlive = false;
            request.ProtocolVersion = HttpVersion.Version10;
            var allAds = new List<AdRotator>();

            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                using (StreamReader sr = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    var xmlSerializer = new XmlSerializer(typeof(List<AdRotator>));
                    // The whole body is read as text and then deserialized as a list of AdRotator
                    // elements.
                    allAds = (List<AdRotator>)xmlSerializer.Deserialize(new StringReader(sr.ReadToEnd()));
                }
            }

            foreach (var item in allAds)
            {
                try
                {
                    // A FileName that resolves outside the image folder yields null, so that
                    // banner is never downloaded.
                    var imagePath = ResolveImagePath(imageDirectory, item.FileName);
                    if (imagePath == null)
                        continue;

                    using (WebClient client = new WebClient())
                    {
                        client.DownloadFile(new Uri(item.ImageUrl), imagePath);
                    }

                    // Image.FromFile keeps the file open until the Image is disposed, so the
                    // caller owns disposing it.
                    allImages.Add(new ImageClass() { ImageLocation = imagePath, Id = item.Id, Link = item.Link, Image = Image.FromFile(imagePath) });
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Returns the full path only if it stays under the folder: "a.png" resolves inside it,
        /// while "..\a.png" resolves to the parent and gives null.
        /// </summary>
        private static string ResolveImagePath(string imageDirectory, string fileName)
        {
            // The trailing separator keeps a sibling folder whose name only starts with the same
            // text from passing the prefix check.
            var basePath = Path.GetFullPath(imageDirectory).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            var fullPath = Path.GetFullPath(Path.Combine(basePath, fileName));
            return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) ? fullPath : null;
        }
    }

    /// <summary>
    /// One element of the service's XML list. ProgramId is deserialized but not read here.
    /// </summary>
    public class AdRotator
    {
        public int Id { get; set; }
        public string ImageUrl { get; set; }
        public string Link { get; set; }
        public string FileName { get; set; }
        public int ProgramId { get; set; }
    }
}
