/*
 * Prints each ad from AddClass.PopulateAds with its id, link, image path and size.
 */
using System;
using WebsiteSubmitter;

class Program
{
    static void Main()
    {
        foreach (var ad in new AddClass().PopulateAds())
            Console.WriteLine("{0} {1} {2} {3}x{4}", ad.Id, ad.Link, ad.ImageLocation, ad.Image.Width, ad.Image.Height);
    }
}
