/*
 * Downloads a company logo from a URL and caches its bytes in the local database, one row per
 * company code. The image is fetched with a short-lived HttpClient, and a non-empty result either
 * updates the row found for companyCode or inserts a new one. Any exception is logged and
 * swallowed, so the returned task completes normally even when nothing was saved.
 */
using Evsavik.Common.ApiWrappers;
using Evsavik.Dal;
using Evsavik.Dal.Entities;
using Evsavik.Interfaces;
using Newtonsoft.Json;
using System.Net.Http;
using Xamarin.Forms;
using System;
using System.Linq;
using System.Threading.Tasks;
using Evsavik.Controls;
using Evsavik.Helpers;

namespace Evsavik.Services
{
    public class ImageService
    {


        public async Task LoadImageUrlToByteArrayAndSaveToLocal(string companyCode, string imageUrl)
        {
            try
            {
                // Nothing is done for a blank URL, for the literal "evsavik.png", or with no
                // network. In those cases any logo already cached stays as it is.
                if (!string.IsNullOrWhiteSpace(imageUrl) && imageUrl != "evsavik.png" && NetworkConnectionIdentifier.NetworkConnectionStatus())
                {
                    using (HttpClient webClient = new HttpClient())
                    {
                        byte[] imageBytes = await webClient.GetByteArrayAsync(imageUrl);

                        // A null or empty download skips saving, because the lifted comparison
                        // null > 0 is false, so an existing logo is never replaced by nothing.
                        if (imageBytes?.Length > 0)
                        {
                            // Looking up the code first lets a repeat download update the row in
                            // place. If several rows share the code, FirstOrDefaultAsync takes the
                            // first match.
                            var obj = await LocalDatabaseService.Instance.CompanyLogosTable.Where(x => x.CompanyCode == companyCode).FirstOrDefaultAsync();

                            if (obj == null)
                            {
                                var row = new CompanyLogoEntity()
                                {
                                    CompanyCode = companyCode,
                                    ImageBytes = imageBytes
                                };

                                await LocalDatabaseService.Instance.InsertOrReplaceAsync(row);
                            }
                            else
                            {
                                obj.ImageBytes = imageBytes;
                                await LocalDatabaseService.Instance.UpdateAsync(obj);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LoggingManager.Error(ex);
            }
        }


        public static readonly ImageService Instance = new ImageService();
    }
}
